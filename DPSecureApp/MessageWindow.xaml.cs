/*
 * Shows a title, a message and up to two buttons labelled by the caller, and an empty first label
 * hides that button. Both buttons only close the window and leave DialogResult unset, so the
 * outcome records no choice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DPSecureApp
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow(string title, string msg,string btn1,string btn2)
        {
            this.InitializeComponent();
            this.title.Text = title;
            this.message.Text = msg;
            // Only an empty string hides the button. A null label still shows it, with no text.
            if(btn1 == "")
            {
                this.btn1.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.btn1.Content = btn1;
            }
            this.btn2.Content = btn2;
        }

        public Button cancelBtn { get; internal set; }
        public Button okBtn { get; internal set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove lets the user drag the window from any point that a child control does not
            // handle.
            this.DragMove();
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
