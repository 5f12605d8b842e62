/*
 * Hosts one FileManageLayout page in FileManageFrame, created with the control, and forwards
 * writes to the static RefreshUI setter straight to FileManageLayout.RefreshUI.
 */
using System.Windows;
using System.Windows.Controls;
using DPSecureApp.Pages.FileManage;

namespace DPSecureApp
{
    /// <summary>
    /// FileManage.xaml 的互動邏輯
    /// </summary>
    public partial class FileManage : UserControl
    {
        public static bool RefreshUI
        {
            set { FileManageLayout.RefreshUI = value; }
        }

        private FileManageLayout fileManageLayout = new FileManageLayout();

        public FileManage()
        {
            InitializeComponent();
            FileManageFrame.Content = fileManageLayout;
        }
    }
}
