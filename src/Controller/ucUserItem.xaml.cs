/*
 * Code-behind for a user list item control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace AiVideoSystem.Controller
{
    /// <summary>
    /// ucUserItem.xaml 的交互逻辑
    /// </summary>
    public partial class ucUserItem : UserControl
    {
        public ucUserItem()
        {
            InitializeComponent();
        }
    }
}
