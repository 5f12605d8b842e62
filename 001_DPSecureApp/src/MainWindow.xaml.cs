using FirstFloor.ModernUI.Windows.Controls;

namespace DPSecureApp
{
    /// <summary>
    /// The main window: its content is the tab host, Content/LoremIpsumList.
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
