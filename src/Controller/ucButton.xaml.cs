/*
 * Code-behind for a button control that only loads its XAML layout.
 */
using AiVideoSystem.ViewModel;
using Core.IO;
using Emgu.CV;
using System.Windows;
using System.Windows.Controls;

namespace AiVideoSystem.Controller
{
    /// <summary>
    /// ucButton.xaml 的交互逻辑
    /// </summary>
    public partial class ucButton : UserControl
    {
        public ucButton()
        {
            InitializeComponent();
        }
    }
}
