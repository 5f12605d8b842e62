using System.Windows;
using FirstFloor.ModernUI.Windows.Controls;

namespace DPSecureApp.Pages.FileManage
{
    /// <summary>
    /// The full-size viewer's window; FileManageLayout puts a MediaCabinetContent in it.
    /// </summary>
    public class MediaCabinetModernWindow : ModernWindow
    {
        public MediaCabinetModernWindow()
        {
            WindowState = WindowState.Maximized;
        }
    }
}
