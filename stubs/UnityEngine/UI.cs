// Stands in for Unity's UGUI namespace (UnityEngine.UI): the scripts only import it (their UI is NGUI).
namespace UnityEngine.UI
{
    internal static class NamespacePlaceholder { }
}
