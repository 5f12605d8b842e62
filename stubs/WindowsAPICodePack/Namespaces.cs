// Stand-in for the WindowsAPICodePack namespaces the program only imports (not served): nothing in
// them is called, so each holds an empty internal marker class that makes the namespace exist.
namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.WindowsAPICodePack.ApplicationServices
{
    internal static class NamespaceMarker
    {
    }
}
