/*
 * A reusable message panel hosted inside dialogs: it holds a status frame, a message frame with a
 * text block and a vector icon, and each public method switches between a warning, waiting, result
 * or pass state by toggling their visibility and setting the icon's shape and colour. Callers
 * create it, set MsgText.Text, then pick a state; the async variants also hold the caller for a
 * delay before returning true. State persists between calls, so the icon shape, fill and size left
 * by one method carry into the next unless overwritten.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DPSecureApp.Pages.NewTools
{
    /// <summary>
    /// MsgDialog.xaml 的互動邏輯
    /// </summary>
    public partial class MsgDialog : UserControl
    {

        public MsgDialog()
        {
            InitializeComponent();
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Hidden;
            // The control always starts in the warning state, so a new panel shows the grey
            // triangle icon until a caller switches it.
            waringButton_Click();
            this.Loaded += OnLoaded;

        }


        /// <summary>
        /// Named constants for the flag passed to setResultIcon, so callers can write
        /// resultStatus.Success instead of a bare true.
        /// </summary>
        public static class resultStatus
        {
            public const Boolean Success = true;
            public const Boolean Fail = false;
        }
        /// <summary>
        /// Changes only the icon's shape and fill, not its visibility; it is paired with
        /// finishButton_Click, which makes the icon visible, as MyDialog does.
        /// </summary>
        public void setResultIcon(bool result)
        {
            if (result == resultStatus.Success)
            {
                MsgIcon.Data = Geometry.Parse(global_var.SuccessData);
                Color color = (Color)(ColorConverter.ConvertFromString("#6cd9a3"));
                MsgIcon.Fill = new SolidColorBrush(color);
            }
            else
            {
                MsgIcon.Data = Geometry.Parse(global_var.CloseIconData);
                MsgIcon.Fill = customBrush.ErrorRedBrush;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Shows the status frame in place of the message frame, waits 10000 ms (10 s) and returns
        /// true without restoring the message frame.
        /// </summary>
        public async Task<bool> OkButton_Click()
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Hidden;
            await Task.Delay(10000);
            return true;
        }

        /// <summary>
        /// Keeps whatever icon data and fill were set last; without a prior setResultIcon call this
        /// is still the warning icon from the constructor.
        /// </summary>
        public void finishButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
        }

        public void passButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            MsgIcon.Data = Geometry.Parse(global_var.OKIconData);
            MsgIcon.Fill = Brushes.Green;
        }

        public void failButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows both frames with the icon hidden, then awaits Task.Delay(delay); a negative delay
        /// other than -1 makes Task.Delay throw, and -1 waits without end.
        /// </summary>
        public async Task<bool> waitingButton_Click(int delay)
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Hidden;
            await Task.Delay(delay);
            return true;
        }

        public void waitingButton_Click()
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Hidden;
        }

        public void waringButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            MsgIcon.Data = Geometry.Parse("M95.49,113.45h-71a6.9,6.9,0,0,1-6.06-3.56,7.17,7.17,0,0,1,0-7.13L53.94,40.11a6.93,6.93,0,0,1,12.12,0l35.49,62.65a7.17,7.17,0,0,1,0,7.13A6.9,6.9,0,0,1,95.49,113.45Zm-70.33-7.52H94.83L60,44.45ZM56.31 65.25 h7.38v23.27h-7.38zM56.31 92.5 h7.38v7.38h-7.38z");
            // Only this method sets a size, and no other state resets it, so the icon stays 150 by
            // 120 after later state changes.
            MsgIcon.Height = 150;
            MsgIcon.Width = 120;
            Color color = (Color)(ColorConverter.ConvertFromString("#ceced2"));
            MsgIcon.Fill = new SolidColorBrush(color);
        }
    }

}
