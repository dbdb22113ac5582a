/*
 * Message box control. The constructor shows the text and picks the buttons, and a click drops the
 * shared ConfigSetViewModel.ucMsgBox reference held for this box.
 */
using System.Windows;
using System.Windows.Controls;
using AiVideoSystem.ViewModel;

namespace AiVideoSystem.Controller
{
    /// <summary>
    /// ucMessageBox.xaml 的交互逻辑：显示消息，确定或是/否，点击后关闭自身
    /// </summary>
    public partial class ucMessageBox : UserControl
    {
        public ucMessageBox(string messageTip, CustomMessageBoxButton messageBoxButton, MessageEvents eventname, object obj)
        {
            InitializeComponent();
            tbMessage.Text = messageTip;
            // YesNo shows Yes and No and hides OK; every other CustomMessageBoxButton value shows
            // only OK.
            bool yesNo = messageBoxButton == CustomMessageBoxButton.YesNo;
            btOk.Visibility = yesNo ? Visibility.Collapsed : Visibility.Visible;
            btYes.Visibility = yesNo ? Visibility.Visible : Visibility.Collapsed;
            btNo.Visibility = yesNo ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The reference is cleared only while it still points at this box, so a newer box
            // stored there is kept.
            if (ConfigSetViewModel.Instance.ucMsgBox == this)
            {
                ConfigSetViewModel.Instance.ucMsgBox = null;
            }
        }
    }
}
