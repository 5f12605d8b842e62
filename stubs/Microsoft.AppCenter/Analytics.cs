// Stand-in for Microsoft.AppCenter.Analytics (App Center analytics, not served): the program only
// imports the namespace and calls nothing in it, so the class is empty.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}
