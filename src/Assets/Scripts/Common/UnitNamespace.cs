// Keeps the namespace that Dagger, FireJar, IronBall and ContinueThreeLog import (`using GameUnit;`).
namespace GameUnit
{
    /// <summary>
    /// Empty on purpose: without a type the namespace does not exist and those using directives
    /// fail.
    /// </summary>
    internal static class UnitNamespace { }
}
