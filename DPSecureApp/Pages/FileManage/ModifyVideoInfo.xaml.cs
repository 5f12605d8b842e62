using System.Windows.Controls;

namespace DPSecureApp.Pages.FileManage
{
    /// <summary>
    /// Content of the File Manager's edit dialog: the owner and category choices, the notes so far
    /// (read only) and a new note. FileManageLayout fills it and saves it.
    /// </summary>
    public partial class ModifyVideoInfo : UserControl
    {
        public ModifyVideoInfo()
        {
            InitializeComponent();
        }
    }
}
