using System.Windows.Controls;

namespace DPSecureApp.Pages.Status
{
    /// <summary>
    /// The steps of using a camera in webcam mode, shown from the card's tutorial button.
    /// </summary>
    public partial class WebcamTutorialDialog : UserControl
    {
        public WebcamTutorialDialog()
        {
            InitializeComponent();
        }
    }
}
