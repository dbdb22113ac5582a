/*
 * Code-behind for the main shell window. The constructor loads the configuration and binds the
 * window to the shared ConfigSetViewModel singleton. It applies size limits from the WindowState
 * app setting, then starts system initialization and blocks until the view model reports IsRunning
 * before it navigates the frame to the Menu page. Title-bar handlers, named Grid buttons and the
 * login panel all act on the same view model and on the big flag, which tracks whether the window
 * is treated as maximized. Window_Loaded stretches the window to the work area and loads the brand
 * images, and Window_Closing saves the configuration.
 */
using AiVideoSystem.Logic;
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using Core.IO;
using Core.Register;
using System;
using System.Configuration;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace AiVideoSystem
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Records the bounds Window_Loaded captures, after capping width, just before it moves the
        /// window to the top-left and sizes it to the work area.
        /// </summary>
        private Rect rcnormal;    // 用于保存正常状态下窗体的大小
        /// <summary>
        /// Starts true, so the first double-click on the title bar restores to Normal. gridMax and
        /// the double-click handler both update it so the two controls stay in step.
        /// </summary>
        private Boolean big = true;

        public MainWindow()
        {
            InitializeComponent();
            // 配置文件初始化
            SetParam.ConfigSetInit();
            // Set after ConfigSetInit, so XAML bindings read the values that were just loaded.
            this.DataContext = ConfigSetViewModel.Instance;
            //显示分辨率
            String WindowState = ConfigurationManager.AppSettings["WindowState"];
            // If the WindowState setting is absent, this whole block is skipped and ResizeMode and
            // the size limits stay as declared in XAML.
            if (WindowState != null)
            {
                // Applies to every branch; only "auto" switches it back to CanResize.
                this.ResizeMode = System.Windows.ResizeMode.CanMinimize;
                // Lower-casing makes the match case-insensitive, so "Auto" or "NORMAL" still
                // select their branches.
                switch (WindowState.ToLower())
                {
                    case "normal":
                        // "normal" only sets the page height and state; it leaves Min/Max sizes
                        // unconstrained.
                        AiVideoSystem.ViewModel.ConfigSetViewModel.Instance.PageHeight = 1020;
                        this.WindowState = System.Windows.WindowState.Normal;
                        break;
                    // "auto" lets the user resize anywhere between 1920x1080 and 3840x1280.
                    case "auto":
                        this.MaxWidth = 3840;
                        this.MaxHeight = 1280;
                        this.MinWidth = 1920;
                        this.MinHeight = 1080;
                        this.ResizeMode = System.Windows.ResizeMode.CanResize;
                        break;
                    // Equal min and max pin the window to exactly 3840x1280.
                    case "3840":
                        this.MaxWidth = 3840;
                        this.MaxHeight = 1280;
                        this.MinWidth = 3840;
                        this.MinHeight = 1280;
                        break;
                    case "max":
                    case "1920":
                    // "max", "1920" and any unrecognized value all pin the window to exactly
                    // 1920x1080.
                    default://默认1920分辨率
                        this.MaxWidth = 1920;
                        this.MaxHeight = 1080;
                        this.MinWidth = 1920;
                        this.MinHeight = 1080;
                        break;
                }
            }
            //启动
            AiVideoSystem.ViewModel.Init.InitSystem();
            // Polls every 100 ms on the UI thread with no timeout. The window does not render or
            // respond until the startup work sets IsRunning.
            while (!ConfigSetViewModel.Instance.IsRunning)
            {
                System.Threading.Thread.Sleep(100);
            }
            this.popupInit.IsOpen = false;
            this.tbVersion.Text = "版本号 " + Application.ResourceAssembly.GetName().Version.ToString();
            this.container.Visibility = Visibility.Visible;
            // Menu holds a relative page URI taken from the view model.
            this.container.Navigate(new Uri(ConfigSetViewModel.Instance.Menu, UriKind.Relative));

            //前道识别结果临时提示
            System.Threading.ThreadStart t = new System.Threading.ThreadStart(delegate()
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                {
                    while (true)
                    {
                        RectangleFrame rectangleFrame = new RectangleFrame();
                        rectangleFrame.Color = "Red";
                        rectangleFrame.X = 100;
                        rectangleFrame.Y = 100;
                        rectangleFrame.Width = 100;
                        rectangleFrame.Height = 60;
                        ConfigSetViewModel.Instance.FrontHoldList.Add(rectangleFrame);
                        System.Threading.Thread.Sleep(100);
                    }
                }
               ));
            }
            );
            System.Threading.Thread T = new System.Threading.Thread(t);
            T.IsBackground = true;
        }

        /// <summary>
        /// DragMove is valid only while the left button is down, so the check keeps it from being
        /// called during a plain hover.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //双击窗口
            if (e.ClickCount % 2 == 0)
            {
                // An even ClickCount (2, 4, …) counts as a double-click. The window restores to
                // Normal when big is set or it is already maximized, and maximizes otherwise.
                // PageHeight is 1020 in both cases.
                if (big || WindowState == System.Windows.WindowState.Maximized)
                {
                    ConfigSetViewModel.Instance.PageHeight = 1020;
                    WindowState = System.Windows.WindowState.Normal;
                    big = false;
                }
                else
                {
                    ConfigSetViewModel.Instance.PageHeight = 1020;
                    WindowState = System.Windows.WindowState.Maximized;
                    big = true;
                }
            }
        }

        /// <summary>
        /// Shared click handler for several Grids that dispatches on their x:Name. Senders that are
        /// not Grids are ignored.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid)
            {
                Grid grid = sender as Grid;
                MessageBoxResult messageBoxResult = MessageBoxResult.None;
                switch (grid.Name)
                {
                    case "gridClose"://正常时关闭
                        // No is the default answer, so pressing Enter does not exit.
                        messageBoxResult = System.Windows.MessageBox.Show("确认退出系统？", "提醒", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No, MessageBoxOptions.DefaultDesktopOnly);
                        if (System.Windows.MessageBoxResult.Yes == messageBoxResult)
                        {
                            // Saves the settings and writes both logs before the one-second wait
                            // and Close.
                            SetParam.ConfigSetSave();
                            LogLogic.AddOperatorLog("用户操作", "退出系统", "退出系统");
                            LocalLog.LogInfo(this.Title, "程序退出", "右上角关闭按钮");
                            //尝试延时几秒方便回收流任务
                            System.Threading.Thread.Sleep(1000);
                            this.Close();
                        }
                        break;
                    // This path writes logs but does not call ConfigSetSave itself.
                    case "gridAdminClose":
                        messageBoxResult = System.Windows.MessageBox.Show("确认退出系统？", "提醒", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No, MessageBoxOptions.DefaultDesktopOnly);
                        if (System.Windows.MessageBoxResult.Yes == messageBoxResult)
                        {
                            LogLogic.AddOperatorLog("用户操作", "程序退出", "程序退出");
                            LocalLog.LogInfo("MainWindow.cs", "程序退出", "右上角关闭按钮");
                            //尝试延时几秒方便回收流任务
                            System.Threading.Thread.Sleep(1000);
                            this.Close();
                        }
                        break;
                    case "gridAdminCheck":
                        AdminCheck();
                        break;
                    // Logging off only swaps the visible panels. The user fields on the view model
                    // remain until the next successful AdminCheck overwrites them.
                    case "gridLogOff":
                        this.container.Visibility = Visibility.Collapsed;
                        this.gridLogin.Visibility = Visibility.Visible;
                        break;
                    case "gridMin":
                        LogLogic.AddOperatorLog("用户操作", "窗体最小化", "窗体最小化");
                        this.WindowState = System.Windows.WindowState.Minimized;
                        break;
                    // From Normal the window maximizes. From any other state, Maximized or
                    // Minimized, it goes to Normal. big is set to match so a later double-click
                    // toggles correctly.
                    case "gridMax":
                        if (this.WindowState == System.Windows.WindowState.Normal)
                        {
                            LogLogic.AddOperatorLog("用户操作", "窗体最大化", "窗体最大化");
                            ConfigSetViewModel.Instance.PageHeight = 1020;
                            big = true;
                            this.WindowState = System.Windows.WindowState.Maximized;
                        }
                        else
                        {
                            LogLogic.AddOperatorLog("用户操作", "窗体窗口化", "窗体窗口化");
                            ConfigSetViewModel.Instance.PageHeight = 1020;
                            big = false;
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        break;
                    case "gridActive":
                        // Stores a fixed value through Register.SetGetLiceseCode, then shows the
                        // completion message without inspecting any result.
                        Register.SetGetLiceseCode("激活码信息", "ACTIVATION_CODE_PLACEHOLDER");
                        MessageBox.Show("激活完成！", "提示", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                        break;
                    // gridRegisterClose and unnamed grids take no action.
                    case "gridRegisterClose":
                        break;
                    case "gridAdminMap":
                        // Shows the page frame without hiding the login panel.
                        this.container.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridLogin_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible flag, so focus is requested only when the panel
            // appears. BeginInvoke at Render priority defers the Focus call until the panel has
            // been laid out and can accept focus.
            if ((bool)e.NewValue)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => this.txtAdminUser.Focus()));
            }
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter runs the same check as clicking gridAdminCheck.
            if (e.Key == Key.Enter)
            {
                AdminCheck();
            }
        }

        /// <summary>
        /// 校验登录：输入的密码按 Password.Encode 编码后与用户表中的密码比对，
        /// 通过后记下当前用户并重新显示页面，否则提示且停留在登录面板
        /// </summary>
        private void AdminCheck()
        {
            string name, role;
            int id;
            // Looks up the stored encoded password by user name and returns the display name, id
            // and role through out parameters.
            string password = DB.DataModel.GetPassword(this.txtAdminUser.Text, out name, out id, out role);
            // An empty stored value is rejected before the comparison, so a name that finds no
            // stored password fails the same way as a wrong password.
            if (password.Length == 0 || password != Password.Encode(this.txtAdminPassword.Password))
            {
                MessageBox.Show("用户名或密码错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }
            ConfigSetViewModel.Instance.UserID = id;
            ConfigSetViewModel.Instance.UserName = name;
            ConfigSetViewModel.Instance.UserRole = role;
            // The password box is cleared only on success; after a failure the typed password
            // stays in place.
            this.txtAdminPassword.Clear();
            this.gridLogin.Visibility = Visibility.Collapsed;
            this.container.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Window_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Caps the width at 1920 before it is recorded in rcnormal. The window is then resized
            // to the work area anyway.
            if (this.Width > 1920)
            {
                this.Width = 1920;
            }
            try
            {
                rcnormal = new Rect(this.Left, this.Top, this.Width, this.Height);
                this.Left = 0;
                this.Top = 0;
                // WorkArea excludes the taskbar, so the window fills the screen without covering
                // it.
                Rect rc = SystemParameters.WorkArea; //获取工作区大小
                this.Width = rc.Width;
                this.Height = rc.Height;
            }
            catch (Exception ex)
            {
                // On failure the error is only logged, and the window keeps whatever position and
                // size were already set.
                LocalLog.LogError("窗口初始化", "获取工作区", ex.Message);
            }
            try
            {
                // File names are resolved under a Config folder of the current working directory
                // rather than the executable's folder. For example, Brand="logo.png" becomes
                // "<cwd>\Config\logo.png".
                String brand = ConfigurationManager.AppSettings["Brand"];
                var appPath = System.Environment.CurrentDirectory;
                if (!String.IsNullOrEmpty(brand))
                {
                    var config_path = string.Format(@"{0}\Config\{1}", appPath, brand);
                    imgBrand.Source = new BitmapImage(new Uri(config_path, UriKind.Absolute));
                }

                // Reuses the brand variable for ImgTitle. The title falls back to homePage.png,
                // but the brand image has no fallback and keeps its XAML source.
                brand = ConfigurationManager.AppSettings["ImgTitle"];
                if (!String.IsNullOrEmpty(brand))
                {
                    var config_path = string.Format(@"{0}\Config\{1}", appPath, brand);
                    imgTitle.Source = new BitmapImage(new Uri(config_path, UriKind.Absolute));
                }
                else
                {
                    var config_path = string.Format(@"{0}\Config\homePage.png", appPath);
                    imgTitle.Source = new BitmapImage(new Uri(config_path, UriKind.Absolute));
                }
            }
            catch (Exception ex)
            {
                // Both images share one try block, so a failure loading the brand image skips the
                // title image as well.
                LocalLog.LogError("窗口初始化", "载入图标", ex.Message);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The close is never cancelled; this only persists the settings.
            SetParam.ConfigSetSave();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Logs the rendered size next to the requested Width and Height on every size change,
            // at debug level.
            LocalLog.LogDebug("主程序", "窗口尺寸变化", string.Format("Actual[{0},{1}],Size[{2},{3}]", this.ActualWidth, this.ActualHeight, this.Width, this.Height));
        }
    }
}
