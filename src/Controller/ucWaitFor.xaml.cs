/*
 * Code-behind for a waiting indicator control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace AiVideoSystem.Controller
{
    /// <summary>
    /// ucWaitFor.xaml 的交互逻辑
    /// </summary>
    public partial class ucWaitFor : UserControl
    {
        public ucWaitFor()
        {
            InitializeComponent();
        }
    }
}
