/*
 * Highlights the clicked camera in the shared configuration camera list. A mouse press on the grid
 * reads the control's Camera data context. It marks every list entry with the same Name
 * LightYellow and all others DarkBlue.
 */
using AiVideoSystem.ViewModel;
using Core.IO;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AiVideoSystem.Controller
{
    /// <summary>
    /// ucScaleList.xaml 的交互逻辑
    /// </summary>
    public partial class ucScaleList : UserControl
    {
        public ucScaleList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        private void Grid_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid)
            {
                try
                {
                    // A null DataContext gives null and nothing changes. A DataContext of another
                    // type throws, and the catch below logs the error.
                    var camera = (Camera)this.DataContext;
                    if (camera != null)
                    {
                        foreach (var cameraInfo in ConfigSetViewModel.Instance.CameraList)
                        {
                            // Matching is by name only, so cameras with duplicate names are all
                            // highlighted.
                            if (cameraInfo.Name.Equals(camera.Name))
                            {
                                cameraInfo.Rect = "LightYellow";
                            }
                            else
                            {
                                cameraInfo.Rect = "DarkBlue";
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LocalLog.LogError("List操作", "按键事件处理", ex.Message);
                }
            }
        }
    }
}
