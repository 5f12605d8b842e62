// Stand-in for the DriveProBody camera library (see DPBClass.cs): the program imports the
// namespace DriveProBody.DPBGlobalVar but uses nothing from it; a namespace needs a type to exist.
namespace DriveProBody.DPBGlobalVar
{
    internal static class NamespaceMarker
    {
    }
}
