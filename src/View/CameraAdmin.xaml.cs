/*
 * Drives a camera management page: the dgData grid shows either the general or the belt camera
 * list from the shared ConfigSetViewModel singleton, and lets the user add, edit, delete and pick
 * cameras. Both constructors fetch cameras through AiLogic, style the four action grids, bind the
 * grid and start a background thread that rebinds it whenever the bound list's count changes.
 * Grid_ButtonDown branches on the clicked grid's name. Add and edit only set flags on
 * CurrentCamera and raise IsShow, while delete and return act directly. The selection handlers
 * leave at most one camera checked across both lists and store the pick in CurrentCamera, which
 * the edit action relies on.
 */
using AiVideoSystem.Logic;
using AiVideoSystem.ViewModel;
using Core.IO;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AiVideoSystem.View
{
    /// <summary>
    /// Interaction logic for CameraAdmin.xaml
    /// </summary>
    public partial class CameraAdmin : Page
    {
        /// <summary>
        /// Shared by the constructors and the delete action; GetCameras is called on it before each
        /// binding and again after a successful delete.
        /// </summary>
        private AiLogic logic = new AiLogic();
        /// <summary>
        /// True only when the page was built with the purpose constructor. The delete action reads
        /// it to choose which view model list to rebind.
        /// </summary>
        private bool IsBelt = false;
        public CameraAdmin()
        {
            InitializeComponent();
            this.DataContext = ConfigSetViewModel.Instance;
            logic.GetCameras();
            LoadAllBackground();
            

            dgData.ItemsSource = ConfigSetViewModel.Instance.CameraList;
            // Each camera's player is stopped on its own background thread, so a slow stop does
            // not hold up page construction. An exception from a stop is only logged with its
            // message.
            foreach (var item in ConfigSetViewModel.Instance.CameraList)
            {
                ThreadStart thread = () =>
                {
                    try
                    {
                        item.Player.CameraStop();
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("摄像头管理", "关闭所有摄像头", ex.Message);
                    }
                };
                Thread th = new Thread(thread) { IsBackground = true };
                th.Start();
            }
            // Polls every five seconds and rebinds when the list's count differs from the last one
            // seen. For example, if 3 cameras grow to 4, the grid is rebound and count becomes 4.
            // Only the count is compared, so a list whose contents change but whose size stays the
            // same is not rebound here.
            ThreadStart tCameraOnline = () =>
            {
                var count = ConfigSetViewModel.Instance.CameraList.Count;
                while (true)
                {
                    if (count != ConfigSetViewModel.Instance.CameraList.Count)
                    {
                        // The grid may only be touched on the UI thread, so the rebind goes
                        // through the dispatcher. count is updated inside the queued action, so
                        // until that action runs, later polls may queue the same rebind again.
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, (Action)(() =>
                        {
                            // Clearing to null before assigning the same collection again forces
                            // the grid to drop and re-read its rows.
                            dgData.ItemsSource = null;
                            dgData.ItemsSource = ConfigSetViewModel.Instance.CameraList;
                            count = ConfigSetViewModel.Instance.CameraList.Count;
                        }));


                    }
                    Thread.Sleep(5000);
                }
            };
            // IsBackground lets the process exit even though this loop never ends.
            Thread tOnlineCheck = new Thread(tCameraOnline) { IsBackground = true };
            tOnlineCheck.Start();
        }
        /// <summary>
        /// Works like the default constructor but binds BeltCameraLists, does not stop the players
        /// and sets IsBelt.
        /// </summary>
        public CameraAdmin(string purpose)
        {
            InitializeComponent();
            this.DataContext = ConfigSetViewModel.Instance;
            logic.GetCameras();
            LoadAllBackground();
            dgData.ItemsSource = ConfigSetViewModel.Instance.BeltCameraLists;
            IsBelt = true;
            ThreadStart tCameraOnline = () =>
            {
                var count = ConfigSetViewModel.Instance.BeltCameraLists.Count;
                while (true)
                {
                    if (count != ConfigSetViewModel.Instance.BeltCameraLists.Count)
                    {
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, (Action)(() =>
                        {
                            dgData.ItemsSource = null;
                            dgData.ItemsSource = ConfigSetViewModel.Instance.BeltCameraLists;
                            count = ConfigSetViewModel.Instance.BeltCameraLists.Count;
                        }));


                    }
                    Thread.Sleep(5000);
                }
            };
            Thread tOnlineCheck = new Thread(tCameraOnline) { IsBackground = true };
            tOnlineCheck.Start();
        }
        private void Grid_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid)
            {
                Grid grid = sender as Grid;
                Frame frame = null;
                // Taken before the switch; only the return case walks up from it.
                var obj = VisualTreeHelper.GetParent(this);
                switch (grid.Name)
                {
                    case "gridInsert"://增加
                        ConfigSetViewModel.Instance.CurrentCamera = new Camera();
                        // The new code is one more than the largest numeric Code in either list,
                        // with an empty list counting as 0. A general max of 7 and a belt max of
                        // 12 gives "13", and two empty lists give "1". Convert.ToInt64 throws if
                        // any code is not a whole number.
                        ConfigSetViewModel.Instance.CurrentCamera.Code = (Math.Max(ConfigSetViewModel.Instance.CameraList.Count == 0 ? 0 : ConfigSetViewModel.Instance.CameraList.Max(x => { return Convert.ToInt64(x.Code); }), ConfigSetViewModel.Instance.BeltCameraLists.Count == 0 ? 0 : ConfigSetViewModel.Instance.BeltCameraLists.Max(x => { return Convert.ToInt64(x.Code); })) + 1).ToString();
                        // Every camera added here gets Purpose "Belt", whichever list the page
                        // shows.
                        ConfigSetViewModel.Instance.CurrentCamera.Purpose = "Belt";
                        // Nothing is saved here; the page only sets the view model flags that mark
                        // the camera as being added and show the editor state.
                        ConfigSetViewModel.Instance.IsShow = true;
                        ConfigSetViewModel.Instance.CurrentCamera.IsAdd = true;
                        ConfigSetViewModel.Instance.CurrentCamera.IsUpdate = false;
                        break;
                    case "gridUpdate"://修改
                        // CurrentCamera is set by the selection handlers, so editing needs a prior
                        // click on a row.
                        if (ConfigSetViewModel.Instance.CurrentCamera == null)
                        {
                            MessageBox.Show("未选择摄像头！", "提示", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                        }
                        else
                        {
                            ConfigSetViewModel.Instance.IsShow = true;
                            ConfigSetViewModel.Instance.CurrentCamera.IsAdd = false;
                            ConfigSetViewModel.Instance.CurrentCamera.IsUpdate = true;
                        }
                        break;
                    case "gridDelete"://删除
                        // Delete uses the grid's selected row, not CurrentCamera.
                        var cam = (Camera)dgData.SelectedItem;
                        if (cam == null)
                        {
                            MessageBox.Show("未选择摄像头！", "提示", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                        }
                        else
                        {
                            if (MessageBox.Show("确认删除？", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.OK)
                            {
                                bool sucess = logic.DeleteCamera(cam.Id);
                                if (sucess)
                                {
                                    MessageBox.Show("摄像头删除成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                                    // After a successful delete, the cameras are fetched again and
                                    // the grid is rebound to the list this page shows, chosen by
                                    // IsBelt.
                                    logic.GetCameras();
                                    dgData.ItemsSource = null;
                                    if (IsBelt)
                                    {
                                        dgData.ItemsSource = ConfigSetViewModel.Instance.BeltCameraLists;
                                    }
                                    else
                                    {
                                        dgData.ItemsSource = ConfigSetViewModel.Instance.CameraList;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("摄像头删除失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                                }
                            }

                        }
                        break;
                    case "gridReturn":
                        // Walks up the visual tree until a hosting Frame is found. If none is
                        // found, nothing happens; otherwise the frame navigates to the relative
                        // Menu path held by the view model.
                        while (obj != null && frame == null)
                        {
                            frame = obj as Frame;
                            obj = VisualTreeHelper.GetParent(obj);
                        }
                        if (frame != null)
                        {
                            frame.Source = new Uri(ConfigSetViewModel.Instance.Menu, UriKind.Relative);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// One brush is shared by all four action grids; the hover handlers later replace it grid
        /// by grid.
        /// </summary>
        private void LoadAllBackground()//加载系统窗口背景图
        {
            #region 按钮背景
            ImageBrush button1 = new ImageBrush();
            button1.ImageSource = new BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
            button1.Stretch = Stretch.Fill;

            this.gridInsert.Background = button1;
            this.gridUpdate.Background = button1;
            this.gridDelete.Background = button1;
            this.gridReturn.Background = button1;
            #endregion
        }
        /// <summary>
        /// Hovering swaps the grid to the button2 image with a new brush, and Button_MouseLeave
        /// restores button1 the same way.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid != null)
            {
                ImageBrush button2 = new ImageBrush();
                button2.ImageSource = new BitmapImage(new Uri("config/button2.jpg", UriKind.Relative));
                button2.Stretch = Stretch.Fill;
                grid.Background = button2;
            }
        }
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid != null)
            {
                ImageBrush button1 = new ImageBrush();
                button1.ImageSource = new BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
                button1.Stretch = Stretch.Fill;
                grid.Background = button1;
            }
        }


        /// <summary>
        /// Toggles the selected row while clearing IsChecked on every camera in both lists, so at
        /// most one stays checked: a checked row ends unchecked, and an unchecked one ends checked.
        /// CurrentCamera takes the selected row either way, even when it ends unchecked. It becomes
        /// null when nothing is selected, which makes the edit action show its message.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cam = (Camera)dgData.SelectedItem;
            if (cam != null)
            {
                // The old state must be read before the clearing loops, which would otherwise
                // reset it to false.
                bool wasChecked = cam.IsChecked == true;
                foreach (Camera o in ConfigSetViewModel.Instance.CameraList)
                {
                    o.IsChecked = false;
                }
                foreach (Camera o in ConfigSetViewModel.Instance.BeltCameraLists)
                {
                    o.IsChecked = false;
                }
                cam.IsChecked = !wasChecked;
            }
            ConfigSetViewModel.Instance.CurrentCamera = cam;
        }

        /// <summary>
        /// Same toggle and CurrentCamera logic as CheckBox_Click, run when the grid itself is
        /// clicked.
        /// </summary>
        private void DataGrid_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            Camera cam = (Camera)dgData.SelectedItem;
            if (cam != null)
            {
                bool wasChecked = cam.IsChecked == true;
                foreach (Camera o in ConfigSetViewModel.Instance.CameraList)
                {
                    o.IsChecked = false;
                }
                foreach (Camera o in ConfigSetViewModel.Instance.BeltCameraLists)
                {
                    o.IsChecked = false;
                }
                cam.IsChecked = !wasChecked;
            }
            ConfigSetViewModel.Instance.CurrentCamera = cam;
        }
    }
}
