// Stands in for Unity's UnityEngine.Rendering namespace: the scripts only import it.
namespace UnityEngine.Rendering
{
    internal static class NamespacePlaceholder { }
}
