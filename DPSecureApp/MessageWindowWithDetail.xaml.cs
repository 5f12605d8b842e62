/*
 * Shows a title, a message and a detail text with up to two buttons labelled by the caller, and
 * hides the first button when its label is empty. The first button closes with DialogResult false
 * and the second with true. The window must therefore be opened with ShowDialog, because WPF
 * throws when DialogResult is set on a window that was not.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DPSecureApp
{
    /// <summary>
    /// MessageWindowWithDetail.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindowWithDetail : Window
    {
        public MessageWindowWithDetail(string title, string msg, string detailMsg,string btn1, string btn2)
        {
            this.InitializeComponent();
            this.title.Text = title;
            this.message.Text = msg;
            this.detailText.Text = detailMsg;
            if (btn1 == "")
            {
                // Hidden keeps the button's layout space, so the second button stays where it is.
                this.btn1.Visibility = System.Windows.Visibility.Hidden;//如果留下的按钮为空，就隐藏那一个按钮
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
            this.DragMove();
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
