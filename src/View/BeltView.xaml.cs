/*
 * Runs a conveyor-belt monitoring page. A grid of one, four or nine WinForms picture tiles shows
 * frames from the belt cameras, and a four-slot strip shows the newest alarms. Control panels send
 * PTZ, preset and UDP relay commands for the selected camera. Two background threads start in the
 * constructor, and again in Page_Loaded after an unload. One pings the belt cameras every five
 * seconds; the other queues alarm and frame drawing onto the dispatcher every 50 ms. pictureList,
 * playList and pictureSelected are keyed by the current layout's tiles, so LoadAllPlay must run
 * before ClearSelected and PlayCurrentList.
 */
using AiVideoSystem.Common;
using AiVideoSystem.Logic;
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using Core.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace AiVideoSystem.View
{
    /// <summary>
    /// 输送带页面
    /// </summary>
    public partial class BeltView : Page
    {
        /// <summary>
        /// Handed as the panel argument to every PTZCommand and PresetCommand call made from
        /// Grid_ButtonDown.
        /// </summary>
        System.Windows.Forms.Panel currentPic;

        //控制命令
        Ptz ptz = new Ptz();

        #region 控制面板图片数据

        //可播放视频位置列表
        List<PictureCamera> pictureList = new List<PictureCamera>();

        //播放器分组
        Dictionary<System.Windows.Forms.PictureBox, string> playList = new Dictionary<System.Windows.Forms.PictureBox, string>();

        //展示实时报警
        int currentAlarmPosition = 0;

        /// <summary>
        /// Count of AlarmsList when CheckRealAlarm last showed an alarm; the newest entry is read
        /// at index realAlarmCount - 1, so a count of 7 reads AlarmsList[6].
        /// </summary>
        int realAlarmCount = 0;

        //最近显示的报警
        RealAlarms lastAlarm = null;

        //页面在显示：离开页面时轮询线程结束
        bool isRunning = true;

        /// <summary>
        /// 视频选择
        /// </summary>
        Dictionary<System.Windows.Forms.PictureBox, bool> pictureSelected = new Dictionary<System.Windows.Forms.PictureBox, bool>();

        /// <summary>
        /// On/off flags for the light, fan, heater and wiper toggles in Grid_ButtonDown. All start
        /// false, so the first click on each sends its open command; every click then flips its
        /// flag.
        /// </summary>
        bool isLight = false;
        bool isFan = false;
        bool isHeat = false;
        bool isWiper = false;

        #endregion 控制面板图片数据

        #region 摄像头列表拖动

        /// <summary>
        /// The ListBox last pressed or double-clicked; GetDataFromListBox hit-tests inside it to
        /// find the camera under the pointer.
        /// </summary>
        ListBox dragSource = null;

        #endregion 摄像头列表拖动

        //命令数据
        byte[][] data = new byte[][] { new byte[] { 0xFF, 0x03, 0x00, 0x09, 0x00, 0x01, 0x0D },
                                        new byte[] {0xFF, 0x03, 0x00, 0x0B, 0x00, 0x01, 0x0F },
                                        new byte[]{0xFF, 0x02, 0x00, 0x09, 0x00, 0x01, 0x0C},
                                        new byte[]{0xFF, 0x02, 0x00, 0x0B, 0x00, 0x01, 0x0E}
                                     };

        /// <summary>
        /// Brush and 24-point font that ReadPicture's dispatched actions use to write the flow text
        /// onto each belt frame at pixel (20, 60).
        /// </summary>
        System.Drawing.Brush pen = System.Drawing.Brushes.Yellow;
        System.Drawing.Font font = new System.Drawing.Font("Black", 24);

        /// <summary>
        /// 界面构造
        /// </summary>
        public BeltView()
        {
            // Must come first: the named elements used below, and by the work the polling threads
            // queue, exist only once the XAML is loaded.
            InitializeComponent();
            // Bindings in the XAML resolve against the shared ConfigSetViewModel singleton, the
            // same object that every handler and thread below reads and writes.
            this.DataContext = ConfigSetViewModel.Instance;

            // Start state of the two list toggles: the horizontal hide arrow and the vertical show
            // arrow are visible. ListVisible_MouseDown and ListVisibleV_MouseDown swap them later.
            polyHideH.Visibility = Visibility.Visible;
            polyShowH.Visibility = Visibility.Hidden;
            polyHideV.Visibility = Visibility.Hidden;
            polyShowV.Visibility = Visibility.Visible;

            // Both polling threads are started from the constructor, before Page_Loaded fills
            // playList. They end when IsRunning becomes false or the page is unloaded.
            ReadPicture();
            CheckDeviceStatus();
        }

        /// <summary>
        /// Restores the saved camera for each tile of the current layout. For each i below
        /// CurrentBeltCount, BeltVideoList[i] holds a camera Id as text. When it parses to a
        /// positive number, tile i's PictureBox is mapped to that camera's IP in playList, and
        /// ReadPicture's thread then draws that camera's frames there. Relies on LoadAllPlay having
        /// already rebuilt pictureList for the same count.
        /// </summary>
        private void PlayCurrentList()
        {
            int id = -1;
            for (int i = 0; i < ConfigSetViewModel.Instance.CurrentBeltCount; i++)
            {
                // Reset on each pass; TryParse writes 0 on failure, so an empty or non-numeric
                // entry gives 0 and the tile stays empty.
                id = -1;
                Int32.TryParse(ConfigSetViewModel.Instance.BeltVideoList[i], out id);
                if (id > 0)
                {
                    try
                    {
                        // Throws when no belt camera has the Id (FirstOrDefault gives null), when
                        // the tile already has a playList entry, or when i passes the last tile.
                        // The catch drops only that entry and the loop goes on. For example, when
                        // Page_Loaded runs again with playList still filled, Add throws and the
                        // earlier mapping stays.
                        playList.Add(pictureList[i].pictureBox, ConfigSetViewModel.Instance.BeltCameraLists.Where(a => a.Id.Equals(id)).FirstOrDefault().Ip);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Starts a background thread that tests each belt camera with Communication.IsPing and
        /// writes CameraStatus.Valid or CameraStatus.DisConnect into its Status, then sleeps. A
        /// full pass lasts as long as all the pings together, so the period is five seconds plus
        /// that time.
        /// </summary>
        private void CheckDeviceStatus()
        {
            ThreadStart ts = new ThreadStart(() =>
            {
                while (ConfigSetViewModel.Instance.IsRunning && isRunning)
                {
                    // The bound uses the live Count on every iteration rather than a snapshot
                    // taken at the start of the pass.
                    for (int j = 0; j < ConfigSetViewModel.Instance.BeltCameraLists.Count; j++)
                    {
                        var camera = ConfigSetViewModel.Instance.BeltCameraLists[j];
                        // The ping result alone sets the status; nothing here looks at whether
                        // frames arrive.
                        if (Communication.IsPing(camera.Ip))
                        {
                            camera.Status = (int)CameraStatus.Valid;
                        }
                        else
                        {
                            camera.Status = (int)CameraStatus.DisConnect;
                        }
                    }

                    // The sleep follows the pass, so the first check runs as soon as the thread
                    // starts.
                    Thread.Sleep(5000);
                }
            }

            );
            // IsBackground lets the process exit without waiting for this loop to end; the same
            // holds for the frame thread below.
            Thread thread = new Thread(ts) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Starts the frame-and-alarm polling thread. Every 50 ms it queues CheckRealAlarm, then
        /// one dispatcher action per mapped tile. Each action copies the camera's latest BeltBitmap
        /// into the tile, writes the flow text on it and clears BeltBitmap, so each frame is shown
        /// once. All control access happens inside the dispatched actions, on the UI thread.
        /// </summary>
        private void ReadPicture()
        {
            ThreadStart ts = new ThreadStart(() =>
            {
                while (ConfigSetViewModel.Instance.IsRunning && isRunning)
                {
                    // Queued before the frame actions of the same pass at the same priority, so
                    // the dispatcher runs the alarm update first.
                    CheckRealAlarm();

                    LocalLog.LogDebug("读取图片并显示", "显示列表数：" + playList.Count.ToString(), "摄像头数量" + ConfigSetViewModel.Instance.BeltCameraLists.Count.ToString());
                    // The UI thread may add to playList during a drop, so a copy of its keys is
                    // enumerated here.
                    foreach (var item in playList.Keys.ToList())
                    {
                        // SystemIdle is the lowest dispatcher priority, so these actions run only
                        // after input and rendering work. When the UI is busy, actions from
                        // several passes can wait in the queue together.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action
                            (
                                () =>
                                {
                                    //根据服务器ip获取摄像头
                                    string ip = playList[item];

                                    // The tile's IP is read when the action runs, not when it was
                                    // queued. The first belt camera with that IP supplies the
                                    // frame.
                                    var camera = ConfigSetViewModel.Instance.BeltCameraLists.Where(a => a.Ip.Equals(ip)).FirstOrDefault();
                                    // A missing camera or an already-consumed frame leaves the
                                    // tile showing its previous image.
                                    if (camera != null && camera.BeltBitmap != null)
                                    {
                                        // The tile takes the same Bitmap object, so the text drawn
                                        // next lands on the image being displayed.
                                        item.Image = camera.BeltBitmap;
                                        System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(item.Image);

                                        // An empty BeltMessage shows the frame without text;
                                        // otherwise the label and message are drawn at (20, 60).
                                        if (camera.BeltMessage.Length > 0)
                                        {
                                            g.DrawString("煤流量: " + camera.BeltMessage, font, pen, new System.Drawing.Point(20, 60));
                                        }

                                        // Marks the frame as consumed: later passes skip this tile
                                        // until BeltBitmap is set to a new frame.
                                        camera.BeltBitmap = null;
                                    }
                                }
                            )
                        );
                    }

                    // Pass period; together with the idle-priority actions it caps frame updates
                    // at about 20 per second per tile.
                    System.Threading.Thread.Sleep(50);
                }
            });
            Thread thread = new Thread(ts) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Rebuilds pictureList for CurrentBeltCount and shows the matching grid. The third
        /// PictureCamera argument is the tile's position, which ListBox_MouseLeftButtonUp uses as
        /// the BeltVideoList index. Only 1 and 9 have their own layouts; any other value, 4
        /// included, falls to the four-tile grid, so a count of 6 gives four tiles.
        /// </summary>
        private void LoadAllPlay()
        {
            // Only this list is cleared; playList and pictureSelected keep the previous tiles
            // until CloseAllCamera and ClearSelected run.
            pictureList.Clear();

            switch (ConfigSetViewModel.Instance.CurrentBeltCount)
            {
                case 1:
                    pictureList.Add(new PictureCamera(wfh1_1, picCoalFlow1, 0));
                    gridOnePic.Visibility = Visibility.Visible;
                    gridFourPic.Visibility = Visibility.Hidden;
                    gridNinePic.Visibility = Visibility.Hidden;
                    break;
                case 9:
                    pictureList.Add(new PictureCamera(wfh9_1, picCoalFlow9_1, 0));
                    pictureList.Add(new PictureCamera(wfh9_2, picCoalFlow9_2, 1));
                    pictureList.Add(new PictureCamera(wfh9_3, picCoalFlow9_3, 2));
                    pictureList.Add(new PictureCamera(wfh9_4, picCoalFlow9_4, 3));
                    pictureList.Add(new PictureCamera(wfh9_5, picCoalFlow9_5, 4));
                    pictureList.Add(new PictureCamera(wfh9_6, picCoalFlow9_6, 5));
                    pictureList.Add(new PictureCamera(wfh9_7, picCoalFlow9_7, 6));
                    pictureList.Add(new PictureCamera(wfh9_8, picCoalFlow9_8, 7));
                    pictureList.Add(new PictureCamera(wfh9_9, picCoalFlow9_9, 8));
                    gridOnePic.Visibility = Visibility.Hidden;
                    gridFourPic.Visibility = Visibility.Hidden;
                    gridNinePic.Visibility = Visibility.Visible;
                    break;
                default:
                    pictureList.Add(new PictureCamera(wfh4_1, picCoalFlow4_1, 0));
                    pictureList.Add(new PictureCamera(wfh4_2, picCoalFlow4_2, 1));
                    pictureList.Add(new PictureCamera(wfh4_3, picCoalFlow4_3, 2));
                    pictureList.Add(new PictureCamera(wfh4_4, picCoalFlow4_4, 3));
                    gridOnePic.Visibility = Visibility.Hidden;
                    gridFourPic.Visibility = Visibility.Visible;
                    gridNinePic.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Queues an update of the four-slot alarm strip, plus trimming of AlarmsList, onto the UI
        /// thread. When the list's last entry differs from lastAlarm, the strip shifts down one
        /// slot and the new alarm's image is decoded with its boxes drawn in red. Its text is then
        /// shown and spoken. AlarmCamera switches to the alarm's camera unless the alarm type is
        /// hold.
        /// </summary>
        private void CheckRealAlarm()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action
                (
                    () =>
                    {
                        // The newest entry is compared with the last one shown, not the count,
                        // which stays at 100 once trimming keeps the list at that size.
                        if (ConfigSetViewModel.Instance.AlarmsList.Count > 0 && ConfigSetViewModel.Instance.AlarmsList[ConfigSetViewModel.Instance.AlarmsList.Count - 1] != lastAlarm)
                        {
                            try
                            {
                                // Read before anything else so the index below points at the
                                // newest entry seen in this check.
                                realAlarmCount = ConfigSetViewModel.Instance.AlarmsList.Count;
                                // Slots are copied bottom-up: 3 into 4, then 2 into 3, then 1 into
                                // 2, so each slot is read before it is overwritten. Copying 1 into
                                // 2 first would spread the newest content into every slot. Slot
                                // 4's old content is dropped.
                                alarm_4.Image = alarm_3.Image;
                                tbAlarmTime4.Text = tbAlarmTime3.Text;
                                tbAlarmType4.Text = tbAlarmType3.Text;
                                tbAlarmCamera4.Text = tbAlarmCamera3.Text;

                                alarm_3.Image = alarm_2.Image;
                                tbAlarmTime3.Text = tbAlarmTime2.Text;
                                tbAlarmType3.Text = tbAlarmType2.Text;
                                tbAlarmCamera3.Text = tbAlarmCamera2.Text;

                                alarm_2.Image = alarm_1.Image;
                                tbAlarmTime2.Text = tbAlarmTime1.Text;
                                tbAlarmType2.Text = tbAlarmType1.Text;
                                tbAlarmCamera2.Text = tbAlarmCamera1.Text;

                                // An entry that is not a RealAlarms makes this cast throw; the
                                // catch below logs it.
                                RealAlarms alarms = (RealAlarms)ConfigSetViewModel.Instance.AlarmsList[realAlarmCount - 1];
                                // Set before any decoding, so an alarm whose image or box data
                                // throws is not retried on every 50 ms pass. The catch logs the
                                // error and the strip keeps its shifted state.
                                lastAlarm = alarms;
                                LocalLog.LogInfo("显示报警", "base64长度=" + alarms.Image.Length.ToString(), ConfigSetViewModel.Instance.AlarmsList.Count.ToString());
                                System.Drawing.Bitmap bit;
                                // A non-empty Image string is decoded as Base64; otherwise Picture
                                // is opened as an image file, and a file that cannot be opened
                                // throws into the catch.
                                if (alarms.Image.Length > 0)
                                {
                                    bit = PictureProcess.decodeBase64ToImage(alarms.Image);
                                }
                                else
                                {
                                    bit = new System.Drawing.Bitmap(alarms.Picture);
                                }

                                // When no bitmap is produced, slot 1 keeps its old image, which
                                // slot 2 now shows too, while the text fields below are still
                                // updated.
                                if (bit != null)
                                {
                                    alarm_1.Image = bit;
                                    // A 3-pixel red pen; this local hides the field of the same
                                    // name inside this block.
                                    System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Red, 3);
                                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(alarm_1.Image);
                                    LocalLog.LogInfo("显示报警", "alarms.Type=" + alarms.Type.ToString(), ConfigSetViewModel.Instance.AlarmsList.Count.ToString());
                                    string boxes = alarms.Boxes;
                                    // ZA alarms keep their boxes in Message as an object with
                                    // total and a data array; other types keep a JSON list in
                                    // Boxes. In both, x, y, w and h are fractions of the image
                                    // size. On a 640×480 image, x = 0.25, y = 0.5, w = 0.5, h =
                                    // 0.25 gives a rectangle at (160, 240) sized 320×120.
                                    if (alarms.Type.Equals("ZA"))
                                    {
                                        RealAlarmDataZA t = JsonConvert.DeserializeObject<RealAlarmDataZA>(alarms.Message);
                                        // The loop runs to total rather than to data's length;
                                        // when total is larger, the index throws and the outer
                                        // catch logs it.
                                        for (int i = 0; i < t.total; i++)
                                        {
                                            System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)(t.data[i].x * alarm_1.Image.Width), (int)(t.data[i].y * alarm_1.Image.Height), (int)(t.data[i].w * alarm_1.Image.Width), (int)(t.data[i].h * alarm_1.Image.Height));
                                            g.DrawRectangle(pen, rect);
                                        }
                                    }
                                    else
                                    {
                                        List<BoxesItem> t = JsonConvert.DeserializeObject<List<BoxesItem>>(boxes);
                                        // A Boxes value of JSON null gives a null list, and no
                                        // boxes are drawn.
                                        if (t != null)
                                        {
                                            foreach (var item in t)
                                            {
                                                System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)(item.x * alarm_1.Image.Width), (int)(item.y * alarm_1.Image.Height), (int)(item.w * alarm_1.Image.Width), (int)(item.h * alarm_1.Image.Height));
                                                g.DrawRectangle(pen, rect);
                                            }
                                        }
                                    }
                                }

                                LocalLog.LogInfo("报警时间=" + alarms.Time, "报警图片长度=" + alarms.Image.Length.ToString(), "报警设备=" + alarms.Camera + ":" + alarms.AlarmDesc);
                                // The first five characters of Time are dropped, so a 19-character
                                // time string shows its last 14. Strings of five characters or
                                // fewer show nothing.
                                tbAlarmTime1.Text = alarms.Time.Length > 5 ? alarms.Time.Substring(5) : "";
                                tbAlarmType1.Text = alarms.AlarmDesc;
                                tbAlarmCamera1.Text = alarms.Camera;
                                // Each newly shown alarm is read out by its description.
                                Model.Voice.Speaking(alarms.AlarmDesc);
                                // A hold alarm, matched case-insensitively, leaves AlarmCamera
                                // unchanged. This return also leaves the whole action before the
                                // trim loop below, so trimming waits for a later pass.
                                if (alarms.AlarmType.ToLower().Equals("hold")) return;
                                // The search runs only when no alarm camera is set or the current
                                // one has another IP. It looks in CameraList, not BeltCameraLists,
                                // takes the first camera whose IP matches and sets its IsPlay to
                                // false. No match leaves AlarmCamera as it was.
                                if (ConfigSetViewModel.Instance.AlarmCamera == null || !ConfigSetViewModel.Instance.AlarmCamera.Ip.Equals(alarms.Camera))
                                {
                                    foreach (var item in ConfigSetViewModel.Instance.CameraList)
                                    {
                                        if (item.Ip.Equals(alarms.Camera))
                                        {
                                            ConfigSetViewModel.Instance.AlarmCamera = item;
                                            ConfigSetViewModel.Instance.AlarmCamera.IsPlay = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LocalLog.LogError("护帮检测服务", "显示实时报警", ex.Message);
                            }
                        }
                        // Keeps only the newest 100 entries by removing from the front; 103
                        // entries lose indexes 0 to 2.
                        while (ConfigSetViewModel.Instance.AlarmsList.Count > 100)
                        {
                            ConfigSetViewModel.Instance.AlarmsList.RemoveAt(0);
                        }
                    }
                )
            );
        }

        /// <summary>
        /// Loads the button and layout-switch backgrounds from the config folder by relative path.
        /// One brush is shared by all the relay and query buttons. Button_MouseEnter and
        /// Button_MouseLeave later give a single grid its own new brush.
        /// </summary>
        private void LoadAllBackground()
        {
            ImageBrush brushAlarm = new ImageBrush();
            brushAlarm.ImageSource = new BitmapImage(new Uri("config/报警.jpg", UriKind.Relative));
            brushAlarm.Stretch = Stretch.Fill;

            ImageBrush brushButton = new ImageBrush();
            brushButton.ImageSource = new BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
            brushButton.Stretch = Stretch.Fill;

            gridTransWiperCamera.Background = brushButton;
            gridTransWiperLaser.Background = brushButton;
            gridTransHeating.Background = brushButton;
            gridTransFan.Background = brushButton;
            gridTransLighting.Background = brushButton;
            gridTransWiperCameraClose.Background = brushButton;
            gridTransWiperLaserClose.Background = brushButton;
            gridTransHeatingClose.Background = brushButton;
            gridTransFanClose.Background = brushButton;
            gridTransLightingClose.Background = brushButton;

            gridCoalQuery.Background = brushButton;
            gridWarningQuery.Background = brushButton;
            gridAdminCamera.Background = brushButton;

            ImageBrush div1 = new ImageBrush();
            div1.ImageSource = new BitmapImage(new Uri("config/分屏1.jpg", UriKind.Relative));
            div1.Stretch = Stretch.Fill;
            gridDiv1.Background = div1;

            ImageBrush div4 = new ImageBrush();
            div4.ImageSource = new BitmapImage(new Uri("config/分屏4.jpg", UriKind.Relative));
            div4.Stretch = Stretch.Fill;
            gridDiv4.Background = div4;

            ImageBrush div9 = new ImageBrush();
            div9.ImageSource = new BitmapImage(new Uri("config/分屏9.jpg", UriKind.Relative));
            div9.Stretch = Stretch.Fill;
            gridDiv9.Background = div9;
        }

        /// <summary>
        /// Handles mouse-down on the toolbar grids, switching on the grid's Name. Navigation
        /// entries log the action and move the enclosing Frame, layout entries rebuild the tile
        /// grid, and PTZ entries fill the shared ptz object and send it for CurrentCamera. Any
        /// exception is logged and dropped, including a missing Frame or preset text that is not a
        /// byte.
        /// </summary>
        private void Grid_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is Grid)
                {
                    Grid g = sender as Grid;
                    Frame mainFrame = null;
                    //获取父窗体
                    DependencyObject fatherWindow = VisualTreeHelper.GetParent(this);
                    // Walks up the visual tree to the nearest Frame above this page. If none is
                    // found, mainFrame stays null and the navigation cases throw into the catch
                    // below.
                    while (fatherWindow != null && mainFrame == null)
                    {
                        mainFrame = fatherWindow as Frame;
                        fatherWindow = VisualTreeHelper.GetParent(fatherWindow);
                    }
                    switch (((Grid)sender).Name)
                    {
                        case "gridCoalQuery":
                            LogLogic.AddOperatorLog("用户操作", "数据查询", "报警查询");
                            mainFrame.Source = new Uri("/View/QueryCoal.xaml", UriKind.Relative);
                            break;
                        case "gridConfig":
                            LogLogic.AddOperatorLog("用户操作", "系统设置", "系统设置");
                            mainFrame.Source = new Uri("/View/ConfigSet.xaml", UriKind.Relative);
                            break;
                        case "gridAdminCamera":
                            LogLogic.AddOperatorLog("用户操作", "设备管理", "摄像头管理");
                            // This entry navigates to a new CameraAdmin built with the argument
                            // "Belt"; the other navigation entries set Frame.Source to a XAML URI.
                            mainFrame.Navigate(new View.CameraAdmin("Belt"));
                            break;
                        case "gridAIAdmin":
                            LogLogic.AddOperatorLog("用户操作", "设备管理", "AI板管理");
                            mainFrame.Source = new Uri("/View/CameraAdmin.xaml", UriKind.Relative);
                            break;
                        case "gridWarningQuery":
                            LogLogic.AddOperatorLog("用户操作", "报警管理", "报警管理");
                            mainFrame.Source = new Uri("/View/WarningAdmin.xaml", UriKind.Relative);
                            break;
                        case "gridLogQuery":
                            LogLogic.AddOperatorLog("用户操作", "数据查询", "日志查询");
                            mainFrame.Source = new Uri("/View/OperateLog.xaml", UriKind.Relative);
                            break;
                        case "gridUser":
                            break;
                        case "gridHisVedio":
                            break;
                        case "gridCurves":
                            LogLogic.AddOperatorLog("用户操作", "检测曲线", "检测曲线");
                            mainFrame.Source = new Uri("/View/Chart.xaml", UriKind.Relative);
                            break;
                        // The layout switch rebuilds pictureList, the selection map and playList,
                        // and restores the saved cameras onto the new tiles.
                        case "gridDiv1":
                            // The count is set first because LoadAllPlay and PlayCurrentList read
                            // it. CloseAllCamera runs before LoadAllPlay so it still walks the old
                            // tiles. ClearSelected runs after it so pictureSelected is keyed by
                            // the new tiles.
                            ConfigSetViewModel.Instance.CurrentBeltCount = 1;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            PlayCurrentList();
                            RefreshList();
                            break;
                        case "gridDiv4":
                            ConfigSetViewModel.Instance.CurrentBeltCount = 4;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            PlayCurrentList();
                            RefreshList();
                            break;
                        case "gridDiv9":
                            ConfigSetViewModel.Instance.CurrentBeltCount = 9;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            PlayCurrentList();
                            RefreshList();
                            break;
                        case "gridUp":
                            ptz.Cmd = "up";
                            // PtzSpeed is shifted left three bits, reduced by one and cast to
                            // byte: a speed of 4 gives 4 × 8 − 1 = 31, and 32 gives 255. A speed
                            // of 0 gives −1, which the cast turns into 255 in an unchecked
                            // context. Every motion command below uses the same formula.
                            ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                            // Only the address's low eight bits survive the cast, so 257 becomes
                            // 1.
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            // The number passed as command is what ONVIF and SDK cameras receive
                            // through their player; ZA cameras receive the ptz object as JSON
                            // instead.
                            PTZCommand(currentPic, ptz, 21, PtzState.ActionStart);
                            break;
                        case "gridDown":
                            ptz.Cmd = "down";
                            ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 22, PtzState.ActionStart);
                            break;
                        case "gridLeft":
                            ptz.Cmd = "left";
                            ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 23, PtzState.ActionStart);
                            break;
                        case "gridRight":
                            ptz.Cmd = "right";
                            ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 24, PtzState.ActionStart);
                            break;
                        case "gridFar":
                            ptz.Cmd = "focusFar";
                            ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 14, PtzState.ActionStart);
                            break;
                        case "gridNear":
                            ptz.Cmd = "focusNear";
                            ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 13, PtzState.ActionStart);
                            break;
                        case "gridAdd":
                            ptz.Cmd = "zoomIn";
                            ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 11, PtzState.ActionStart);
                            break;
                        case "gridSub":
                            ptz.Cmd = "zoomOut";
                            ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 12, PtzState.ActionStart);
                            break;
                        case "gridPresetGoto":
                            // Empty preset text sends nothing. Convert.ToByte throws for text that
                            // is not a whole number from 0 to 255, and the catch logs it. The
                            // preset value stays on the shared ptz object afterwards.
                            if (cbPresetPosition.Text.Length > 0)
                            {
                                ptz.Cmd = "callPreset";
                                ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                                ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                                ptz.preset = Convert.ToByte(cbPresetPosition.Text);
                                PresetCommand(currentPic, ptz);
                            }
                            break;
                        case "gridWiper":
                            // The flag chooses open or close for this click; the close branch
                            // sends the same code with PtzState.ActionStop.
                            if (isWiper)
                            {
                                ptz.Cmd = "wiperClose";
                                ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                                ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                                PTZCommand(currentPic, ptz, 3, PtzState.ActionStop);
                            }
                            else
                            {
                                ptz.Cmd = "wiperOpen";
                                ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                                ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                                PTZCommand(currentPic, ptz, 3, PtzState.ActionStart);
                            }
                            // Flipped whatever the outcome of the call, including PTZCommand's
                            // early return when no camera is selected.
                            isWiper = !isWiper;
                            break;
                        case "gridHeating":
                            if (isHeat)
                            {
                                ptz.Cmd = "heatClose";
                                // The heater, fan and light commands send speed 0 instead of the
                                // shifted speed.
                                ptz.speed = 0;
                                ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                                PTZCommand(currentPic, ptz, 5, PtzState.ActionStop);
                            }
                            else
                            {
                                ptz.Cmd = "heatOpen";
                                ptz.speed = 0;
                                ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                                PTZCommand(currentPic, ptz, 5, PtzState.ActionStart);
                            }
                            isHeat = !isHeat;
                            break;
                        case "gridFan":
                            if (isFan)
                            {
                                ptz.Cmd = "fanClose";
                                ptz.speed = 0;
                                ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                                PTZCommand(currentPic, ptz, 4, PtzState.ActionStop);
                            }
                            else
                            {
                                ptz.Cmd = "fanOpen";
                                ptz.speed = 0;
                                ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                                PTZCommand(currentPic, ptz, 4, PtzState.ActionStart);
                            }
                            isFan = !isFan;
                            break;
                        case "gridLighting":
                            if (isLight)
                            {
                                ptz.Cmd = "lightClose";
                                ptz.speed = 0;
                                ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                                PTZCommand(currentPic, ptz, 2, PtzState.ActionStop);
                            }
                            else
                            {
                                ptz.Cmd = "lightOpen";
                                ptz.speed = 0;
                                ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                                PTZCommand(currentPic, ptz, 2, PtzState.ActionStart);
                            }
                            isLight = !isLight;
                            break;
                        case "gridClose":
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("预览主程序", "按键处理", ex.Message);
            }
        }

        private void ClearPlayStatus()
        {
        }

        private void CloseAllCamera()
        {
            // With playList empty, ReadPicture's thread finds no keys on its next pass and stops
            // drawing onto any tile.
            playList.Clear();
            // Resets each tile of the current pictureList to not playing with no camera, and makes
            // its WindowsFormsHost visible.
            foreach (PictureCamera item in pictureList)
            {
                item.isPlaying = false;
                item.camera = null;
                item.wfh.Visibility = Visibility.Visible;
            }
        }

        private void RefreshList()
        {
        }

        /// <summary>
        /// Runs each time the page is shown. Page_Unloaded only clears isRunning, so the polling
        /// threads are restarted here when the flag is false. Backgrounds then load, tiles are
        /// built for CurrentBeltCount, selection is reset and saved cameras are mapped. The last
        /// two steps walk pictureList, so they must follow LoadAllPlay.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // 页面卸载后再次显示时，重新启动轮询线程
            if (!isRunning)
            {
                isRunning = true;
                ReadPicture();
                CheckDeviceStatus();
            }
            LoadAllBackground();
            LoadAllPlay();
            ClearSelected();
            PlayCurrentList();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each polling loop tests this flag at the start of its next pass; the ping thread can
            // take five seconds, plus its ping time, to see it.
            isRunning = false;
        }

        /// <summary>
        /// 获取Listbox中的数据
        /// </summary>
        private static object GetDataFromListBox(ListBox source, Point point)
        {
            // Returns the list item under point. The hit element is walked up through its visual
            // parents until ItemContainerGenerator recognises one as an item container, so a
            // TextBlock inside a ListBoxItem leads to that item's Camera. Returns null when
            // nothing is hit or the walk reaches the ListBox itself.
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }
                    if (element == source)
                    {
                        return null;
                    }
                }
                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }
            return null;
        }

        //拖拽开始。
        private void ListBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a drag from the camera list. The camera under the pointer becomes
            // CurrentCamera, which PTZ commands target, and SelectedCamera, which the mouse-up
            // handler places on a tile. Mouse capture on the clicked element sends the button-up
            // back to it even when the button is released over a video tile.
            ListBox parent = (ListBox)sender;
            dragSource = parent;
            Camera data = (Camera)GetDataFromListBox(dragSource, e.GetPosition(parent));
            if (data != null)
            {
                ConfigSetViewModel.Instance.CurrentCamera = data;
                ConfigSetViewModel.Instance.SelectedCamera = data;
                // Entries before the match are set to LightGray and the match to LightYellow; the
                // loop stops there, so entries after the match keep their Rect value.
                foreach (var item in ConfigSetViewModel.Instance.BeltCameraLists)
                {
                    if (item.Ip.Equals(data.Ip))
                    {
                        item.Rect = "LightYellow";
                        break;
                    }
                    else
                    {
                        item.Rect = "LightGray";
                    }
                }

                ((UIElement)e.Source).CaptureMouse();
            }
        }

        //拖拽结束。
        private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)e.Source).ReleaseMouseCapture();
            // Ends a drag. The drop point is taken relative to this page, converted to screen
            // coordinates, then into each tile's client coordinates, because the tiles are
            // WinForms PictureBoxes tested through PointToClient. The first tile that strictly
            // contains the point, edges excluded, receives SelectedCamera. A plain click released
            // over the list matches no tile and only selects the camera.
            var point = Mouse.GetPosition(this);

            var p1 = this.PointToScreen(point);

            Camera camera = ConfigSetViewModel.Instance.SelectedCamera;

            if (camera == null)
            {
                MessageBox.Show("摄像头为空!");
                return;
            }
            ConfigSetViewModel.Instance.CurrentCamera = camera;

            foreach (var item in pictureList)
            {
                var coalPoint = item.pictureBox.PointToClient(new System.Drawing.Point((int)p1.X, (int)p1.Y));

                if (coalPoint.X > 0 && coalPoint.Y > 0 && coalPoint.X < item.pictureBox.Width && coalPoint.Y < item.pictureBox.Height)
                {
                    // A tile already mapped to this IP is left alone; a tile mapped to another IP
                    // gets the new IP and camera.
                    if (playList.ContainsKey(item.pictureBox))
                    {
                        if (playList[item.pictureBox].Equals(camera.Ip))
                        {
                        }
                        else
                        {
                            playList[item.pictureBox] = camera.Ip;
                            item.camera = camera;
                        }
                    }
                    else
                    {
                        // An empty tile gets the camera and IsPlay is set. The camera Id is stored
                        // at BeltVideoList[item.id] so PlayCurrentList restores it after a layout
                        // change or reload.
                        playList.Add(item.pictureBox, camera.Ip);
                        item.camera = camera;
                        camera.IsPlay = true;
                        ConfigSetViewModel.Instance.BeltVideoList[item.id] = camera.Id.ToString();
                    }

                    break;
                }
            }

            // Keeps the list selection on the camera just handled.
            listbox.SelectedItem = camera;
        }

        /// <summary>
        /// Finds the camera under the pointer and the first tile flagged in pictureSelected;
        /// position stays null when no tile is selected.
        /// </summary>
        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox parent = (ListBox)sender;
            dragSource = parent;
            Camera data = (Camera)GetDataFromListBox(dragSource, e.GetPosition(parent));
            if (data != null)
            {
                System.Windows.Forms.PictureBox position = null;
                foreach (var item in pictureSelected.Keys)
                {
                    if (pictureSelected[item])
                    {
                        position = item;
                        break;
                    }
                }
                if (position != null)
                {
                }
            }
        }

        private void gridAlarm_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void gridAlarm_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void CameraList_RightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #region 控制面板设置

        private void ListVisible_MouseEnter(object sender, MouseEventArgs e)
        {
            polyHideH.Fill = new SolidColorBrush(Color.FromArgb(255, 0, 0, 127));
            polyShowH.Fill = new SolidColorBrush(Color.FromArgb(255, 0, 0, 127));
        }

        private void ListVisible_MouseLeave(object sender, MouseEventArgs e)
        {
            polyHideH.Fill = new SolidColorBrush(Color.FromArgb(255, 30, 169, 221));
            polyShowH.Fill = new SolidColorBrush(Color.FromArgb(255, 30, 169, 221));
        }

        /// <summary>
        /// Collapses the camera list to zero width when it has any width, otherwise restores 300
        /// pixels, and swaps which horizontal arrow is visible.
        /// </summary>
        private void ListVisible_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ConfigSetViewModel.Instance.ListWidth.Value > 0)
            {
                ConfigSetViewModel.Instance.ListWidth = new GridLength(0, GridUnitType.Pixel);
                polyHideH.Visibility = Visibility.Hidden;
                polyShowH.Visibility = Visibility.Visible;
            }
            else
            {
                ConfigSetViewModel.Instance.ListWidth = new GridLength(300, GridUnitType.Pixel);
                polyHideH.Visibility = Visibility.Visible;
                polyShowH.Visibility = Visibility.Hidden;
            }
        }

        private void ListVisibleV_MouseEnter(object sender, MouseEventArgs e)
        {
            polyHideV.Fill = new SolidColorBrush(Color.FromArgb(255, 0, 0, 127));
            polyShowV.Fill = new SolidColorBrush(Color.FromArgb(255, 0, 0, 127));
        }

        private void ListVisibleV_MouseLeave(object sender, MouseEventArgs e)
        {
            polyHideV.Fill = new SolidColorBrush(Color.FromArgb(255, 30, 169, 221));
            polyShowV.Fill = new SolidColorBrush(Color.FromArgb(255, 30, 169, 221));
        }

        private void ListVisibleV_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same toggle for the list height, between 0 and 380 pixels; here the vertical hide
            // arrow is the one visible while the list is collapsed.
            if (ConfigSetViewModel.Instance.ListHeight.Value > 0)
            {
                ConfigSetViewModel.Instance.ListHeight = new GridLength(0, GridUnitType.Pixel);
                polyHideV.Visibility = Visibility.Visible;
                polyShowV.Visibility = Visibility.Hidden;
            }
            else
            {
                ConfigSetViewModel.Instance.ListHeight = new GridLength(380, GridUnitType.Pixel);
                polyHideV.Visibility = Visibility.Hidden;
                polyShowV.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A polygon whose Name contains "Add" raises PtzAddress by one, and any other polygon
        /// lowers it. No bounds apply here; the byte cast in Grid_ButtonDown keeps only the low
        /// eight bits.
        /// </summary>
        private void ListAddress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var itme = sender as Polygon;
            if (itme != null)
            {
                if (itme.Name.Contains("Add"))
                {
                    ConfigSetViewModel.Instance.PtzAddress++;
                }
                else
                {
                    ConfigSetViewModel.Instance.PtzAddress--;
                }
            }
        }

        private void ListAddress_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Polygon;
            if (itme != null)
            {
                if (itme.Name.Contains("Add"))
                {
                }
                else
                {
                }
            }
        }

        private void ListAddress_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Polygon;
            if (itme != null)
            {
                if (itme.Name.Contains("Add"))
                {
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// Hover gives a button grid button2.jpg as its background, and Button_MouseLeave puts
        /// button1.jpg back; each call builds a new brush and image.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/button2.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;
            }
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;
            }
        }

        /// <summary>
        /// Direction, focus and zoom buttons switch on hover to the image whose name ends in 1 and
        /// set Context to the button's label. Their leave handlers restore the plain image and
        /// clear Context.
        /// </summary>
        private void ButtonUp_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/上1.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "上";
            }
        }

        private void ButtonUp_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/上.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonDown_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid; if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/下1.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "下";
            }
        }

        private void ButtonDown_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/下.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonLeft_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/左1.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                // The page-scroll grid shares this handler but does not set Context; the leave
                // handler still clears it.
                if (!itme.Name.Equals("gridLeftPage"))
                {
                    ConfigSetViewModel.Instance.Context = "左";
                }
            }
        }

        private void ButtonLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/左.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonRight_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/右1.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;
                if (!itme.Name.Equals("gridRightPage"))
                {
                    ConfigSetViewModel.Instance.Context = "右";
                }
            }
        }

        private void ButtonRight_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/右.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonFar_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/远1.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                ConfigSetViewModel.Instance.Context = "远";
                itme.Background = brushButton;
            }
        }

        private void ButtonFar_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/远.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonNear_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/近1.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "近";
            }
        }

        private void ButtonNear_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/近.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonAdd_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/加1.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "加";
            }
        }

        private void ButtonAdd_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/加.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonSub_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/减1.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "减";
            }
        }

        private void ButtonSub_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            if (itme != null)
            {
                ImageBrush brushButton = new ImageBrush();
                brushButton.ImageSource = new BitmapImage(new Uri("config/减.jpg", UriKind.Relative));
                brushButton.Stretch = Stretch.Fill;
                itme.Background = brushButton;

                ConfigSetViewModel.Instance.Context = "";
            }
        }

        /// <summary>
        /// Mouse-up on the relay buttons, allowed only with a camera selected, even though the
        /// frames go to TransIp:TransPort rather than to the camera. gridTransWiperCamera sends
        /// data[0] over UDP and its Close grid sends data[1]. gridTransWiperLaser sends data[2] and
        /// its Close grid sends data[3].
        /// </summary>
        private void Grid_ButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ConfigSetViewModel.Instance.CurrentCamera == null)
            {
                MessageBox.Show("请先选择摄像头！");
                ConfigSetViewModel.Instance.ShownMsg = "请先选择摄像头！";
                return;
            }
            try
            {
                if (sender is Grid)
                {
                    Grid g = sender as Grid;
                    switch (((Grid)sender).Name)
                    {
                        case "gridTransWiperCamera":
                            Communication.UdpCommand(ConfigSetViewModel.Instance.TransIp, ConfigSetViewModel.Instance.TransPort, data[0]);
                            break;
                        case "gridTransWiperLaser":
                            Communication.UdpCommand(ConfigSetViewModel.Instance.TransIp, ConfigSetViewModel.Instance.TransPort, data[2]);
                            break;
                        case "gridTransWiperCameraClose":
                            Communication.UdpCommand(ConfigSetViewModel.Instance.TransIp, ConfigSetViewModel.Instance.TransPort, data[1]);
                            break;
                        case "gridTransWiperLaserClose":
                            Communication.UdpCommand(ConfigSetViewModel.Instance.TransIp, ConfigSetViewModel.Instance.TransPort, data[3]);
                            break;
                        case "gridTransHeating":
                            // These three grids only set Cmd on the shared ptz object to empty; no
                            // frame is sent.
                            ptz.Cmd = "";
                            break;
                        case "gridTransFan":
                            ptz.Cmd = "";
                            break;
                        case "gridTransLighting":
                            ptz.Cmd = "";
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("预览主程序", "鼠标释放事件处理", ex.Message);
            }
        }

        /// <summary>
        /// PTZ命令
        /// </summary>
        private string PTZCommand(System.Windows.Forms.Panel panel, AiVideoSystem.Model.Ptz ptz, int command, int action)
        {
            // Sends a PTZ request for CurrentCamera and shows the result in ShownMsg. ONVIF and
            // SDK cameras get the numeric command, action and PtzSpeed through their player. Other
            // cameras get the serialized ptz object by HTTP POST to /aic/ptz, only when their Type
            // is ZA and Cmd is not empty. Returns "" when no camera is selected, and "OK"
            // otherwise, even after a logged exception.
            if (ConfigSetViewModel.Instance.CurrentCamera == null)
            {
                MessageBox.Show("请先选择摄像头！");
                ConfigSetViewModel.Instance.ShownMsg = "请先选择摄像头！";
                return "";
            }
            try
            {
                Camera cam = ConfigSetViewModel.Instance.CurrentCamera;
                LocalLog.LogDebug("PTZ命令", cam.Ip + ":" + cam.StreamType, JsonConvert.SerializeObject(ptz));
                if (cam.StreamType.Equals("ONVIF") || cam.StreamType.Equals("SDK"))
                {
                    // This path passes PtzSpeed as configured and does not use ptz.speed, so the
                    // shift applied in Grid_ButtonDown has no effect here.
                    bool rt = ConfigSetViewModel.Instance.CurrentCamera.Player.CameraPTZControl(command, action, ConfigSetViewModel.Instance.PtzSpeed);
                    ConfigSetViewModel.Instance.ShownMsg = "命令执行结果：" + rt.ToString();
                }
                else
                {
                    if (ptz.Cmd.Length > 0)
                    {
                        if (cam.Type.Equals("ZA"))
                        {
                            RestfulClient client = new RestfulClient();
                            string uri = string.Format("HTTP://{0}/aic/ptz", cam.Ip);
                            // The out argument reuses uri to receive the reply, which is then
                            // shown; the request address is not kept afterwards.
                            client.Post(uri, JsonConvert.SerializeObject(ptz), out uri);
                            ConfigSetViewModel.Instance.ShownMsg = "命令执行结果：" + uri;
                        }
                    }
                }
                return "OK";
            }
            catch (Exception ex)
            {
                LocalLog.LogError("预览主程序", "PTZ命令发送出错", ex.Message);
            }
            return "OK";
        }

        /// <summary>
        /// 预置位命令
        /// </summary>
        private void PresetCommand(System.Windows.Forms.Panel panel, AiVideoSystem.Model.Ptz ptz)
        {
            // Sends CurrentCamera to ptz.preset. ONVIF and SDK cameras act only when Cmd is
            // callPreset, through CameraGotoPreSet. ZA cameras get the whole ptz object, preset
            // number included, posted to /aic/ptz as in PTZCommand.
            if (ConfigSetViewModel.Instance.CurrentCamera == null)
            {
                MessageBox.Show("请先选择摄像头！");
                ConfigSetViewModel.Instance.ShownMsg = "请先选择摄像头！";
                return;
            }
            try
            {
                Camera cam = ConfigSetViewModel.Instance.CurrentCamera;

                if (cam.StreamType.Equals("ONVIF") || cam.StreamType.Equals("SDK"))
                {
                    if (ptz.Cmd.Equals("callPreset"))
                    {
                        bool rt = cam.Player.CameraGotoPreSet(ptz.preset);
                        ConfigSetViewModel.Instance.ShownMsg = ptz.Cmd + "命令执行结果：" + rt.ToString();
                    }
                }
                else
                {
                    if (ptz.Cmd.Length > 0)
                    {
                        if (cam.Type.Equals("ZA"))
                        {
                            RestfulClient client = new RestfulClient();
                            string uri = string.Format("HTTP://{0}/aic/ptz", cam.Ip);
                            client.Post(uri, JsonConvert.SerializeObject(ptz), out uri);
                            ConfigSetViewModel.Instance.ShownMsg = ptz.Cmd + "命令执行结果：" + uri;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("预览主程序", "预置位命令发送", ex.Message);
            }
        }

        #endregion 控制面板设置

        /// <summary>
        /// 清除选择状态
        /// </summary>
        private void ClearSelected()
        {
            // Rebuilds the map from the current tiles, all unselected, and paints each tile's base
            // background; entries for tiles of an earlier layout are dropped.
            pictureSelected.Clear();
            foreach (var item in pictureList)
            {
                item.pictureBox.BackColor = System.Drawing.Color.FromArgb(255, 15, 24, 61);
                pictureSelected.Add(item.pictureBox, false);
            }
        }

        /// <summary>
        /// Keeps at most one tile selected: the clicked tile's previous flag is read, every tile is
        /// reset, then that flag is inverted. Clicking the selected tile clears its flag but still
        /// paints it DarkBlue. A later leave through the EventArgs overload of ButtonUp_MouseLeave
        /// restores the base colour because the flag is false.
        /// </summary>
        private void pic1_MouseClick(object sender, EventArgs e)
        {
            var itme = sender as System.Windows.Forms.PictureBox;

            bool selecteed = pictureSelected[itme];

            ClearSelected();
            pictureSelected[itme] = !selecteed;
            itme.BackColor = System.Drawing.Color.DarkBlue;
        }

        /// <summary>
        /// WinForms overload: hovering a PictureBox paints it DarkBlue; the EventArgs overload of
        /// ButtonUp_MouseLeave undoes this on leave unless the tile is selected.
        /// </summary>
        private void ButtonAdd_MouseEnter(object sender, EventArgs e)
        {
            var itme = sender as System.Windows.Forms.PictureBox;
            if (itme != null)
            {
                itme.BackColor = System.Drawing.Color.DarkBlue;
            }
        }

        private void ButtonUp_MouseLeave(object sender, EventArgs e)
        {
            var itme = sender as System.Windows.Forms.PictureBox;
            if (itme != null)
            {
                try
                {
                    // A PictureBox with no entry in pictureSelected always gets the base colour
                    // back; a listed tile gets it only while unselected.
                    if (!pictureSelected.ContainsKey(itme))
                    {
                        itme.BackColor = System.Drawing.Color.FromArgb(255, 15, 24, 61);
                    }
                    else
                    {
                        if (!pictureSelected[itme])
                        {
                            itme.BackColor = System.Drawing.Color.FromArgb(255, 15, 24, 61);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LocalLog.LogError("预览主程序", "鼠标离开事件处理", ex.Message);
                }
            }
        }

        private void AlarmPic_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var itme = sender as System.Windows.Forms.PictureBox;
            if (itme != null)
            {
                if (alarm_1.Image != null)
                {
                }
            }
        }

        private void ShowUp()
        {
        }

        private void ShowDown()
        {
        }

        /// <summary>
        /// currentAlarmPosition stays between 0 and AlarmsList.Count − 4: with 10 alarms, down
        /// stops at 6 and up stops at 0.
        /// </summary>
        private void PolyUp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (currentAlarmPosition >= 1)
            {
                ShowUp();
                currentAlarmPosition--;
            }
        }

        private void PolyDown_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // With four or fewer alarms the bound is zero or negative, so down never moves.
            if (currentAlarmPosition < ConfigSetViewModel.Instance.AlarmsList.Count - 4)
            {
                ShowDown();
                currentAlarmPosition++;
            }
        }

        private void PolyUp_MouseEnter(object sender, MouseEventArgs e)
        {
            polyUp.Fill = new SolidColorBrush(Color.FromArgb(255, 30, 169, 221));
        }

        private void PolyUp_MouseLeave(object sender, MouseEventArgs e)
        {
            polyUp.Fill = new SolidColorBrush(Color.FromArgb(255, 15, 24, 61));
        }

        private void PolyDown_MouseEnter(object sender, MouseEventArgs e)
        {
            polyDown.Fill = new SolidColorBrush(Color.FromArgb(255, 30, 169, 221));
        }

        private void PolyDown_MouseLeave(object sender, MouseEventArgs e)
        {
            polyDown.Fill = new SolidColorBrush(Color.FromArgb(255, 15, 24, 61));
        }

        /// <summary>
        /// Hover shows a layout button's highlighted image, named with an extra 0 before the count,
        /// and Div_MouseLeave restores the plain image. Names for 6, 8, 13 and 16 tiles are handled
        /// as well. For any other name the new brush has no ImageSource but still replaces the
        /// background.
        /// </summary>
        private void Div_MouseEnter(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            ImageBrush brushDiv = new ImageBrush();
            if (itme != null)
            {
                switch (itme.Name)
                {
                    case "gridDiv1":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏01.jpg", UriKind.Relative));
                        break;
                    case "gridDiv4":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏04.jpg", UriKind.Relative));
                        break;
                    case "gridDiv6":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏06.jpg", UriKind.Relative));
                        break;
                    case "gridDiv8":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏08.jpg", UriKind.Relative));
                        break;
                    case "gridDiv9":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏09.jpg", UriKind.Relative));
                        break;
                    case "gridDiv13":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏013.jpg", UriKind.Relative));
                        break;
                    case "gridDiv16":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏016.jpg", UriKind.Relative));
                        break;
                    default:
                        break;
                }
                brushDiv.Stretch = Stretch.Fill;
                itme.Background = brushDiv;
            }
        }

        private void Div_MouseLeave(object sender, MouseEventArgs e)
        {
            var itme = sender as Grid;
            ImageBrush brushDiv = new ImageBrush();
            if (itme != null)
            {
                switch (itme.Name)
                {
                    case "gridDiv1":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏1.jpg", UriKind.Relative));
                        break;
                    case "gridDiv4":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏4.jpg", UriKind.Relative));
                        break;
                    case "gridDiv6":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏6.jpg", UriKind.Relative));
                        break;
                    case "gridDiv8":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏8.jpg", UriKind.Relative));
                        break;
                    case "gridDiv9":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏9.jpg", UriKind.Relative));
                        break;
                    case "gridDiv13":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏13.jpg", UriKind.Relative));
                        break;
                    case "gridDiv16":
                        brushDiv.ImageSource = new BitmapImage(new Uri("config/分屏16.jpg", UriKind.Relative));
                        break;
                    default:
                        break;
                }
                brushDiv.Stretch = Stretch.Fill;
                itme.Background = brushDiv;
            }
        }
    }
}
