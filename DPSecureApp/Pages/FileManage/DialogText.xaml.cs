using System.Windows.Controls;

namespace DPSecureApp.Pages.FileManage
{
  /// <summary>
  /// Interaction logic for DialogText.xaml
  /// </summary>
  public partial class DialogText : UserControl
  {
    /// <summary>
    /// Callers set MsgText directly to show a message.
    /// </summary>
    public DialogText()
    {
      InitializeComponent();
    }
  }
}
