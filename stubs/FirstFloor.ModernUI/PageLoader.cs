// Stand-in for FirstFloor.ModernUI (not served): loads the page a URI names, for ModernFrame
// (and so for ModernTab and ModernWindow.ContentSource).
using System;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.ModernUI.Windows.Navigation
{
    internal static class PageLoader
    {
        // source is a relative pack URI of a compiled XAML file, e.g. "/Pages/Status.xaml".
        // A page that cannot be loaded is shown as the reason, as a browser shows a failed page.
        public static object Load(Uri source)
        {
            try
            {
                return Application.LoadComponent(source);
            }
            catch (Exception e)
            {
                return new TextBlock { Text = source + ": " + e.Message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };
            }
        }
    }
}
