// Stands in for Dark Tonic's Master Audio plug-in: the scripts only import its namespace.
namespace DarkTonic.MasterAudio
{
    internal static class NamespacePlaceholder { }
}
