using System.Windows.Controls;

namespace DPSecureApp.Pages.ReleaseNote
{
    /// <summary>
    /// Interaction logic for ReleaseNoteUnit.xaml
    /// </summary>
    public partial class ReleaseNoteUnit : UserControl
    {
        /// <summary>
        /// A single release-note entry with a version, a date, numbered notes and an optional
        /// divider below.
        /// </summary>
        public ReleaseNoteUnit()
        {
            InitializeComponent();
        }
    }
}
