/*
 * Edits one camera record in a user control and lets the user sketch polygon areas on a canvas.
 * Every named Grid button goes through one mouse handler that switches on the grid's Name. Insert
 * and update first run ItemCheck, then write the camera through AiLogic, reload the camera list
 * and hide the form by clearing IsShow. The drawing side keeps one current Area in a field. Canvas
 * clicks append points to it until the shape closes, and each change calls Canvas_Flush to draw
 * it.
 */
using AiVideoSystem.Logic;
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using Core.IO;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;

namespace AiVideoSystem.Controller
{
    /// <summary>
    /// UI交互逻辑
    /// </summary>
    public partial class ucCameraForm : UserControl
    {
        /// <summary>
        /// Shared by the insert and update paths; after a successful write, GetCameras is called on
        /// this same instance.
        /// </summary>
        AiLogic logic = new AiLogic();
        /// <summary>
        /// The area being drawn. It stays null until the first left click on the canvas or
        /// gridAddArea. The point-editing buttons dereference it, so pressing them while it is null
        /// throws, and Grid_ButtonDown logs the exception.
        /// </summary>
        Area currentArea = null;
        /// <summary>
        /// First point of the current area. A click near it closes the polygon.
        /// </summary>
        Point startPoint;
        Point endPoint;

        public ucCameraForm()
        {
            InitializeComponent();
            cbStatus.ItemsSource = new string[] { "正常", "断线", "检修", "停用" };
            // The DataContext is taken once, here, so the control stays on whichever camera object
            // is current when it is constructed.
            this.DataContext = ConfigSetViewModel.Instance.CurrentCamera;
            cbAiType.ItemsSource = new string[] { "巡检分析", "皮带分析", "煤量分析", "区域入侵", "行为监管", "钻场分析", "距离监测", "超员检测", "环境隐患", "设备隐患" };
            cbStreamType.ItemsSource = new string[] { "SDK", "RTSP", "ONVIF", "RTMP", "HLS", "WebRTC" };
            // Starts the stream type on its first entry, SDK.
            cbStreamType.SelectedIndex = 0;
            cbCameraType.ItemsSource = new string[] { "HIK", "ZA", "IR" };
            popAiConfig.HorizontalAlignment = HorizontalAlignment.Center;
            // Negative vertical offsets lift both popups above their placement point.
            popAiConfig.VerticalOffset = -400;
            popDrawing.HorizontalAlignment = HorizontalAlignment.Center;
            popDrawing.VerticalOffset = -720;
        }

        /// <summary>
        /// One click handler for every named Grid button. Unknown names and non-Grid senders do
        /// nothing, and any exception is logged rather than rethrown.
        /// </summary>
        private void Grid_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is Grid)
                {
                    Grid g = sender as Grid;
                    switch (g.Name)
                    {
                        case "gridReturn":
                            ConfigSetViewModel.Instance.IsShow = false;
                            break;
                        case "gridInsert":
                            // ItemCheck returns true when a field is missing, so the write runs
                            // only when it returns false.
                            if (!ItemCheck())
                            {
                                // Checks the model's Ip in addition to the text box that ItemCheck
                                // tested; break leaves the switch without writing anything.
                                if (ConfigSetViewModel.Instance.CurrentCamera.Ip.Length == 0)
                                {
                                    MessageBox.Show("摄像头的Ip地址为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                                    break;
                                }
                                bool flag = logic.WriteCamera(ConfigSetViewModel.Instance.CurrentCamera);
                                if (flag)
                                {
                                    System.Windows.MessageBox.Show("摄像头新增成功！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                                    // Reloads the camera list after the write has succeeded, then
                                    // hides the form.
                                    logic.GetCameras();
                                    ConfigSetViewModel.Instance.IsShow = false;
                                }
                                else
                                    System.Windows.MessageBox.Show("摄像头新增失败！", "提示", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                            }
                            break;
                        case "gridUpdate":
                            if (!ItemCheck())
                            {
                                // Same flow as insert, but it uses UpdateCamera and skips the
                                // extra Ip check.
                                bool flag = logic.UpdateCamera(ConfigSetViewModel.Instance.CurrentCamera);
                                if (flag)
                                {
                                    System.Windows.MessageBox.Show("摄像头修改成功！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                                    logic.GetCameras();
                                    ConfigSetViewModel.Instance.IsShow = false;
                                }
                                else
                                    System.Windows.MessageBox.Show("用户修改失败！", "提示", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                            }
                            break;
                        case "gridAIConfig":

                            break;
                        case "gridAiReturn":

                            break;
                        case "gridAiGetParam":

                            break;
                        case "gridArea":
                            // Both drawing buttons open the same popup; only the checked radio
                            // button differs.
                            rbDrawArea.IsChecked = true;
                            popDrawing.IsOpen = true;
                            break;
                        case "gridLine":
                            rbDrawLine.IsChecked = true;
                            popDrawing.IsOpen = true;

                            break;
                        case "gridDrawingReturn":
                            popDrawing.IsOpen = false;
                            break;
                        case "gridCancelPoint":
                            // Drops the last clicked point and clears IsEnd, so canvas clicks are
                            // accepted again. With no points, RemoveAt(-1) throws and the catch
                            // below logs it.
                            currentArea.Points.RemoveAt(currentArea.Points.Count - 1);
                            currentArea.IsEnd = false;
                            Canvas_Flush();
                            break;
                        case "gridDropAllPoint":
                            // Empties the point list. The next canvas click becomes the new start
                            // point, because Canvas_MouseDown resets startPoint when the count is
                            // 0.
                            currentArea.Points.Clear();
                            currentArea.IsEnd = false;
                            Canvas_Flush();
                            break;
                        case "gridAddArea":
                            // Replaces the reference with a fresh Area object.
                            currentArea = new Area();
                            Canvas_Flush();
                            break;
                        case "gridDropArea":
                            Canvas_Flush();
                            break;
                        case "gridEnter":
                            Canvas_Flush();
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("摄像头操作", "按键事件处理", ex.Message);
            }
        }

        /// <summary>
        /// Validates the form fields in order, stops at the first empty one and shows its message.
        /// Returns true when a problem was found and false when every check passes. If an exception
        /// occurs, it is logged and the flag as set so far is returned. ONVIF also needs a non-zero
        /// OnvifChn on the model.
        /// </summary>
        private bool ItemCheck()
        {
            bool flag = false;
            try
            {
                string backSring = String.Empty;
                if (this.tbCameraCode.Text == "")
                {
                    flag = true;
                    System.Windows.MessageBox.Show("摄像头编号不允许为空！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
                }
                else if (this.tbCameraName.Text == "")
                {
                    flag = true;
                    System.Windows.MessageBox.Show("摄像头名称不允许为空！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
                }
                else if (this.cbCameraType.Text == "")
                {
                    flag = true;
                    System.Windows.MessageBox.Show("摄像头厂家不允许为空！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
                }
                else if (this.tbCameraLoginName.Text == "")
                {
                    flag = true;
                    System.Windows.MessageBox.Show("登录用户不允许为空！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
                }
                else if (this.tbCameraIP.Text == "")
                {
                    flag = true;
                    System.Windows.MessageBox.Show("摄像头IP不允许为空！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
                }
                else if (this.tbCameraPort.Text == "")
                {
                    flag = true;
                    System.Windows.MessageBox.Show("摄像头端口不允许为空！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
                }
                else if (this.cbStreamType.Text.Equals("ONVIF") && ConfigSetViewModel.Instance.CurrentCamera.OnvifChn == 0)
                {
                    flag = true;
                    System.Windows.MessageBox.Show("请输入ONVIF通道号！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
                }
                return flag;
            }
            catch (Exception ex)
            {
                LocalLog.LogError("摄像头操作", "摄像头修改", ex.Message);
                return flag;
            }
        }


        /// <summary>
        /// Left clicks build the current area point by point; right clicks do nothing. Once IsEnd
        /// is set, further clicks are ignored until a button clears it.
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {

            Canvas c = sender as Canvas;
            System.Windows.Point point = e.GetPosition(c);
            if (e.RightButton == MouseButtonState.Pressed)
            {

            }
            else
            {
                if (currentArea != null && currentArea.IsEnd)
                {
                    return;
                }
                // The first click creates the area with a new PointCollection and records the
                // start point.
                if (currentArea == null)
                {
                    startPoint = point;
                    currentArea = new Area();
                    currentArea.Points = new PointCollection();
                }
                else if (currentArea.Points.Count == 0)
                {
                    startPoint = point;
                }
                // A click within 5 units of the start on both axes closes the shape, but only when
                // more than two points exist. Example: with points (10,10), (100,10) and
                // (100,100), a click at (12,13) differs by 2 and 3. IsEnd is set, and (10,10) is
                // added instead of the click.
                if (currentArea.Points.Count > 2 && Math.Abs(point.X - startPoint.X) < 5 && Math.Abs(point.Y - startPoint.Y) < 5)
                {
                    currentArea.IsEnd = true;
                    point = startPoint;
                }
                // The point is added even when it closes the shape, so a closed list ends with a
                // copy of its first point.
                currentArea.Points.Add(point);

                Canvas_Flush();
            }
        }

        /// <summary>
        /// 更新画布
        /// </summary>
        private void Canvas_Flush()
        {
            // Each call adds one more Polyline over the current point list; Polylines already on
            // cvCanvas stay where they are. Throws if currentArea is null.
            Polyline p = new Polyline();
            p.Points = currentArea.Points;
            p.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
            p.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 0));
            cvCanvas.Children.Add(p);
        }

        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
        }
    }
}
