/*
 * Loads comma-separated configuration text files into collections on the ConfigSetViewModel
 * singleton and binds those collections to the page's combo boxes and data grids. Each load
 * handler follows the same path: pick a file with a Windows Forms dialog, clear the target
 * collection, split each non-blank line into fields with Translate, build one model object per
 * line, and usually store the row count back on the view model. Host loading looks cameras up by
 * IP in CameraList, so cameras must be loaded before hosts for any channel to be matched. Saving
 * goes through SetParam.ConfigSetSave, and the camera-update flag is timed by two background
 * threads.
 */
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AiVideoSystem
{
    /// <summary>
    /// ConfigSet.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigSet : Page
    {

        public ConfigSet()
        {
            InitializeComponent();

            // All bindings and the collections below come from ConfigSetViewModel.Instance, the
            // same object that the load handlers clear and refill.
            this.DataContext = ConfigSetViewModel.Instance;

            this.cbUploadMethod.ItemsSource = new string[] { "HTTP"};

            // The three camera combo boxes share one CameraList collection, which
            // LoadCameras_MouseClick clears and refills in place rather than replacing.
            cbAlarmVideo.ItemsSource = ConfigSetViewModel.Instance.CameraList;
            cbHeadVideo.ItemsSource = ConfigSetViewModel.Instance.CameraList;
            cbTailVideo.ItemsSource = ConfigSetViewModel.Instance.CameraList;
            cbWorkDiction.ItemsSource = new string[] { "1", "2" };
            cbVideoType.ItemsSource = new string[] { "AUTO", "RTSP", "SDK"};
            cbPositionType.ItemsSource = new string[] { "Preset", "Angle" };

            // The grids are bound to the very collection objects that the load handlers clear and
            // refill.
            dgHoldGrid.ItemsSource = ConfigSetViewModel.Instance.PositionCameras;
            dgHoldCamera.ItemsSource = ConfigSetViewModel.Instance.HoldCameras;
            dgAnalysis.ItemsSource = ConfigSetViewModel.Instance.AnalysisLists;
        }

        /// <summary>
        /// Several button grids share this handler, and the clicked grid's Name selects the action.
        /// A sender that is not a Grid, or has a name not listed below, does nothing.
        /// </summary>
        private void Save_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid)
            {
                Grid grid = (Grid)sender;

                Frame frm = null;
                // The search starts from the page's visual parent, so the page itself is never
                // taken as the Frame.
                DependencyObject dp = System.Windows.Media.VisualTreeHelper.GetParent(this);
                switch (grid.Name)
                {
                    case "gridReturn":
                        // Climbs the visual tree until the first enclosing Frame is found or the
                        // root is passed. If no Frame exists, the return click does nothing.
                        while (dp != null && frm == null)
                        {
                            frm = dp as Frame;
                            dp = System.Windows.Media.VisualTreeHelper.GetParent(dp);
                        }

                        if (frm != null)
                        {
                            // Menu is used as a relative URI, so it must be a relative path; an
                            // absolute URI string makes the Uri constructor throw.
                            frm.Source = new Uri(ConfigSetViewModel.Instance.Menu, UriKind.Relative);
                        }
                        break;
                    case "gridSave"://保存配置文件
                        SetParam.ConfigSetSave();
                        // Setting ItemsSource to null and then back forces both grids to rebuild
                        // their rows from the view-model collections after the save.
                        dgHoldGrid.ItemsSource = null;
                        this.dgHoldGrid.ItemsSource = ConfigSetViewModel.Instance.PositionCameras;
                        this.dgHoldCamera.ItemsSource = null;
                        this.dgHoldCamera.ItemsSource = ConfigSetViewModel.Instance.HoldCameras;
                        break;
                    case "gridGetStatus":
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the position-number choices on every text change in its box.
        /// </summary>
        private void Count_Changed(object sender, TextChangedEventArgs e)
        {
            Flush();
        }

        /// <summary>
        /// Fills cbPositionNum with -1 followed by 1 through HoldCount. For example, HoldCount 3
        /// gives -1, 1, 2, 3, and HoldCount 0 or less gives only -1.
        /// </summary>
        private void Flush()
        {
            System.Collections.Generic.List<int> lstIndex = new System.Collections.Generic.List<int>();
            lstIndex.Add(-1);

            for (int i = 1; i <= ConfigSetViewModel.Instance.HoldCount; i++)
            {
                lstIndex.Add(i);
            }
            cbPositionNum.ItemsSource = lstIndex;
        }

        /// <summary>
        /// Does nothing unless a row in dgHoldGrid is selected; with a selection it only shows a
        /// message box.
        /// </summary>
        private void Add_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.dgHoldGrid.SelectedIndex < 0)
            {
                return;
            }
            MessageBox.Show("暂时不支持增加");
        }

        /// <summary>
        /// Same guard as the add handler: without a selected row it returns, otherwise it only
        /// shows a message box.
        /// </summary>
        private void Delete_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.dgHoldGrid.SelectedIndex < 0)
            {
                return;
            }
            MessageBox.Show("暂时不支持删除");
        }

        private void Modify_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.dgHoldGrid.SelectedIndex < 0)
            {
                return;
            }
            PositionCamera pc = new PositionCamera();
        }

        /// <summary>
        /// Replaces PositionCameras with one entry per non-blank line of the chosen file and sets
        /// HoldCount to the number of entries. Each line needs at least five comma-separated
        /// integer fields: position, Left1, Left2, Right1 and Right2.
        /// </summary>
        private void LoadHold_MouseClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.InitialDirectory = System.Environment.CurrentDirectory;
            openFile.Title = "打开护帮信息文档";
            openFile.ShowDialog();
            // FileName stays empty when the dialog is cancelled, so nothing is cleared or loaded
            // in that case.
            if (openFile.FileName != "")
            {
                int Index = 0;
                string thisline;
                System.IO.StreamReader myReader = new System.IO.StreamReader(openFile.FileName);
                // The list is cleared before parsing, so a line that fails to parse throws and
                // leaves only the rows read before it.
                ConfigSetViewModel.Instance.PositionCameras.Clear();
                int count = 0;
                while ((thisline = myReader.ReadLine()) != null)
                {
                    if (thisline.Length == 0)
                    {
                        continue;
                    }
                    else
                    {
                        string[] arrStr = Translate(thisline, ",");
                        Index = int.Parse(arrStr[0]);

                        PositionCamera position = new PositionCamera();
                        position.Position = Index;
                        position.Left1 = Convert.ToInt32(arrStr[1].ToString());
                        position.Left2 = Convert.ToInt32(arrStr[2].ToString());
                        position.Right1 = Convert.ToInt32(arrStr[3].ToString());
                        position.Right2 = Convert.ToInt32(arrStr[4].ToString());
                        // Lines with 21 or more fields also carry eight trace values and eight
                        // presets, interleaved in blocks of four: fields 5-8 are Trace1-4, 9-12
                        // are Preset[0]-[3], 13-16 are Trace5-8 and 17-20 are Preset[4]-[7]. Lines
                        // with 6 to 20 fields ignore everything past field 4. Preset must already
                        // hold at least eight elements.
                        if (arrStr.Length >= 21)
                        {
                            position.Trace1 = Convert.ToInt32(arrStr[5].ToString());
                            position.Trace2 = Convert.ToInt32(arrStr[6].ToString());
                            position.Trace3 = Convert.ToInt32(arrStr[7].ToString());
                            position.Trace4 = Convert.ToInt32(arrStr[8].ToString());
                            position.Preset[0] = Convert.ToInt32(arrStr[9].ToString());
                            position.Preset[1] = Convert.ToInt32(arrStr[10].ToString());
                            position.Preset[2] = Convert.ToInt32(arrStr[11].ToString());
                            position.Preset[3] = Convert.ToInt32(arrStr[12].ToString());
                            position.Trace5 = Convert.ToInt32(arrStr[13].ToString());
                            position.Trace6 = Convert.ToInt32(arrStr[14].ToString());
                            position.Trace7 = Convert.ToInt32(arrStr[15].ToString());
                            position.Trace8 = Convert.ToInt32(arrStr[16].ToString());
                            position.Preset[4] = Convert.ToInt32(arrStr[17].ToString());
                            position.Preset[5] = Convert.ToInt32(arrStr[18].ToString());
                            position.Preset[6] = Convert.ToInt32(arrStr[19].ToString());
                            position.Preset[7] = Convert.ToInt32(arrStr[20].ToString());
                        }
                        ConfigSetViewModel.Instance.PositionCameras.Add(position);
                        count++;
                    }
                }
                myReader.Close();
                // HoldCount counts the loaded rows, not the largest position number read.
                ConfigSetViewModel.Instance.HoldCount = count;
            }
        }

        /// <summary>
        /// Replaces HoldCameras and CheckIndex from a camera file and sets HoldCameraCount. Each
        /// line needs at least eight fields, and CheckIndex maps each camera Code to its zero-based
        /// row in HoldCameras.
        /// </summary>
        private void LoadHoldCamera_MouseClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.InitialDirectory = System.Environment.CurrentDirectory;
            openFile.Title = "打开摄像头信息文档";
            openFile.ShowDialog();
            if (openFile.FileName != "")
            {
                string thisline;

                System.IO.StreamReader myReader = new System.IO.StreamReader(openFile.FileName);
                ConfigSetViewModel.Instance.HoldCameras.Clear();
                ConfigSetViewModel.Instance.CheckIndex.Clear();
                int count = 0;
                while ((thisline = myReader.ReadLine()) != null)
                {
                    if (thisline.Length == 0)
                    {
                        continue;
                    }
                    else
                    {
                        string[] arrStr = Translate(thisline, ",");
                        Camera c = new Camera();
                        c.Code = arrStr[0];
                        c.HostIp = arrStr[1].ToString();
                        c.HostPort = arrStr[2].ToString();
                        c.HostUser = arrStr[3].ToString();
                        c.HostPasswd = arrStr[4].ToString();
                        c.Chn = Convert.ToInt32(arrStr[5].ToString());
                        c.Uid = arrStr[6].ToString();
                        c.Url = arrStr[7].ToString();

                        string title = arrStr[7].Substring(7);
                        string addr = title.Substring(0, title.IndexOf("@"));
                        string host = title.Substring(title.IndexOf("@") + 1);
                        
                        c.User = addr.Substring(0, addr.IndexOf(":"));
                        c.Passwd = addr.Substring(addr.IndexOf(":") + 1);
                        // Port is set to "8000" on both branches, so any port in the URL is not
                        // used; only the Ip split differs. Without a colon, the whole remainder,
                        // including any path, becomes Ip.
                        if (host.Contains(":"))
                        {
                            c.Ip = host.Substring(0, host.IndexOf(":"));
                            c.Port = "8000";
                        }
                        else
                        {
                            c.Ip = host;
                            c.Port = "8000";
                        }
                        // Field 8 is an optional stream type, upper-cased. When it is ONVIF, field
                        // 9 must exist and be an integer channel. Field 10, when present, is an
                        // upper-cased camera type.
                        if (arrStr.Length > 8)
                        {
                            c.StreamType = arrStr[8].ToUpper();
                            if (c.StreamType.Equals("ONVIF"))
                            {
                                c.OnvifChn = Convert.ToInt32(arrStr[9]);
                            }
                            if (arrStr.Length > 10)
                            {
                                c.Type = arrStr[10].ToUpper();
                            }
                        }
                        ConfigSetViewModel.Instance.HoldCameras.Add(c);
                        ConfigSetViewModel.Instance.CheckIndex.Add(c.Code, count);
                        count++;
                    }
                }
                myReader.Close();
                ConfigSetViewModel.Instance.HoldCameraCount = count;
            }
        }

        /// <summary>
        /// On Enter, validates the whole IP text box; on any other key, it warns if the released
        /// key does not map to a digit or a dot. Because this runs on KeyUp, the character is
        /// already in the box, and the message does not remove it.
        /// </summary>
        private void UploadServer_KeyUp(object sender, KeyEventArgs e)
        {
            string tmp = "0123456789.";
            if (e.Key == Key.Return)
            {
                IPAddress ip;
                if (!IPAddress.TryParse(this.tbIp.Text, out ip))
                {
                    MessageBox.Show("IP地址格式不正确");
                }
            }
            else if (!tmp.Contains(KeyText(e.Key)))
            {
                // Editing keys such as Back, Tab or the arrows map to their key names, which are
                // not substrings of the allowed set, so they also show this message.
                MessageBox.Show("非法字符");
            }
        }

        /// <summary>
        /// Same check as the IP box but digits only, with no Enter branch, so releasing Enter also
        /// shows the warning.
        /// </summary>
        private void UploadPort_KeyUp(object sender, KeyEventArgs e)
        {
            string tmp = "0123456789";
            if (!tmp.Contains(KeyText(e.Key)))
            {
                MessageBox.Show("非法字符");
            }
        }

        /// <summary>
        /// 按键对应的字符：数字键（主键盘和小键盘）为数字，点号键为"."，其它键为键名
        /// </summary>
        private static string KeyText(Key key)
        {
            // Digit keys are contiguous in the Key enum, so the offset from D0 or NumPad0 gives
            // the digit: NumPad7 minus NumPad0 is 7, giving "7".
            if (key >= Key.D0 && key <= Key.D9)
                return ((char)('0' + (key - Key.D0))).ToString();
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return ((char)('0' + (key - Key.NumPad0))).ToString();
            if (key == Key.OemPeriod || key == Key.Decimal)
                return ".";
            return key.ToString();
        }

        /// <summary>
        /// Counts Interval down from waitTime about once a second on a background thread while
        /// IsUpdateCamera stays true. The post-decrement writes the current value before lowering
        /// it: a start of 35 writes 35 at once, 35 again on the first pass, then 34, 33 and so on.
        /// Once waitTime reaches 0, Interval stays 0. The loop ends only when the flag is cleared
        /// elsewhere, and it checks the flag once per second.
        /// </summary>
        private void SleepTime(int waitTime)
        {
            ConfigSetViewModel.Instance.Interval = waitTime;
            ThreadStart threadStart = new ThreadStart(() => {
                while (ConfigSetViewModel.Instance.IsUpdateCamera)
                {
                    ConfigSetViewModel.Instance.Interval = waitTime <= 0 ? 0 : waitTime--;
                    Thread.Sleep(1000);
                }

            });
            // IsBackground lets the process exit without waiting for this loop.
            Thread th = new Thread(threadStart) { IsBackground = true };
            th.Start();
        }

        /// <summary>
        /// Replaces AnalysisLists from a host file whose lines need at least eight fields. It asks
        /// for confirmation first when the chosen path does not contain "host", a case-sensitive
        /// check on the full path, directories included.
        /// </summary>
        private void LoadHosts_MouseClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.InitialDirectory = System.Environment.CurrentDirectory;
            openFile.Title = "打开分析主机信息文档";
            openFile.ShowDialog();
            if (openFile.FileName != "")
            {
                string thisline;
                if (!openFile.FileName.Contains("host"))
                {
                    MessageBoxResult result = MessageBox.Show("确定导入文件：" + openFile.FileName, "提醒", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No, MessageBoxOptions.DefaultDesktopOnly);
                    // Answering No returns before anything is cleared, so the current host list is
                    // kept.
                    if (result == MessageBoxResult.No)
                    {
                        return;
                    }
                }
                System.IO.StreamReader myReader = new System.IO.StreamReader(openFile.FileName);
                ConfigSetViewModel.Instance.AnalysisLists.Clear();
                int count = 0;
                while ((thisline = myReader.ReadLine()) != null)
                {
                    if (thisline.Length == 0)
                    {
                        continue;
                    }
                    string[] arrStr = Translate(thisline, ",");
                    AnalysisHost ah = new AnalysisHost();
                    ah.Code = arrStr[0];
                    ah.Name= arrStr[1].ToString();
                    ah.Ip = arrStr[2].ToString();
                    ah.Port = arrStr[3].ToString();
                    ah.Address = arrStr[4].ToString();
                    ah.User = arrStr[5].ToString();
                    ah.Passwd = arrStr[6].ToString();
                    ah.Brand = arrStr[7].ToString();
                    // Optional field 8 lists camera IPs separated by '|', and each IP's position
                    // in that list gives its channel number, starting at 1.
                    if (arrStr.Length > 8)
                    {
                        string[] strIps = Translate(arrStr[8].ToString(), "|");
                        int ci = 1;
                        foreach (string ip in strIps)
                        {
                            // Only the first camera whose Ip equals the listed string exactly is
                            // used, and an empty CameraList adds no channels.
                            foreach (Camera c in ConfigSetViewModel.Instance.CameraList)
                            {
                                if (c.Ip.Equals(ip))
                                {
                                    ah.Chanels.Add(ci.ToString(), c);
                                    ah.ChanelIpList.Add(ci,ip);
                                    break;
                                }
                            }

                            ci++;
                        }

                    }
                    ConfigSetViewModel.Instance.AnalysisLists.Add(ah);
                    count++;
                }
                myReader.Close();
                ConfigSetViewModel.Instance.AnalysisHostCount = count;
                // Rebinding makes the grid redraw the refilled list.
                dgAnalysis.ItemsSource = null;
                dgAnalysis.ItemsSource = ConfigSetViewModel.Instance.AnalysisLists;
                // A new AiLogic instance runs UpdateAllHosts only after AnalysisLists and
                // AnalysisHostCount have been replaced.
                AiVideoSystem.Logic.AiLogic ai = new Logic.AiLogic();
                ai.UpdateAllHosts();
            }
        }

        private void AddHost_MouseClick(object sender, RoutedEventArgs e)
        {

        }
        private void UpdateHost_MouseClick(object sender, RoutedEventArgs e)
        {

        }
        private void DeleteHost_MouseClick(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Replaces CameraList, the source for the three camera combo boxes and dgCamera, from a
        /// file whose lines need at least 13 fields. Unlike the hold-camera loader, it reads Ip,
        /// Port, User and Passwd directly from fields 8-11 instead of parsing the URL, and it
        /// stores no count.
        /// </summary>
        private void LoadCameras_MouseClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.InitialDirectory = System.Environment.CurrentDirectory;
            openFile.Title = "打开摄像头信息文档";
            openFile.ShowDialog();
            if (openFile.FileName != "")
            {
                string thisline;
                System.IO.StreamReader myReader = new System.IO.StreamReader(openFile.FileName);
                ConfigSetViewModel.Instance.CameraList.Clear();
                while ((thisline = myReader.ReadLine()) != null)
                {
                    if (thisline.Length == 0)
                    {
                        continue;
                    }
                    string[] arrStr = Translate(thisline, ",");
                    Camera c = new Camera();
                    c.Code = arrStr[0];
                    c.HostIp = arrStr[1].ToString();
                    c.HostPort = arrStr[2].ToString();
                    c.HostUser = arrStr[3].ToString();
                    c.HostPasswd = arrStr[4].ToString();
                    c.Chn = Convert.ToInt32(arrStr[5].ToString());
                    c.Uid = arrStr[6].ToString();
                    c.Url = arrStr[7].ToString();
                    c.Ip = arrStr[8].ToString();
                    c.Port = arrStr[9].ToString();
                    c.User = arrStr[10].ToString();
                    c.Passwd = arrStr[11].ToString();
                    c.Address = arrStr[12].ToString();

                    ConfigSetViewModel.Instance.CameraList.Add(c);

                }
                myReader.Close();
                dgCamera.ItemsSource = null;
                dgCamera.ItemsSource = ConfigSetViewModel.Instance.CameraList;
            }
        }

        /// <summary>
        /// Raises IsUpdateCamera and starts a countdown from 35 in Interval. A second background
        /// thread clears the flag after 30 seconds, which also ends the countdown loop on its next
        /// check.
        /// </summary>
        private void UpdateCamera_MouseClick(object sender, RoutedEventArgs e)
        {
            ConfigSetViewModel.Instance.IsUpdateCamera = true;
            SleepTime(35);
            ThreadStart threadStart = new ThreadStart(() => {
                Thread.Sleep(30000);
                ConfigSetViewModel.Instance.IsUpdateCamera = false;
            });
            Thread th = new Thread(threadStart) { IsBackground = true };
            th.Start();
        }

        /// <summary>
        /// 正则表达式分列
        /// </summary>
        /// <param name="text"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        private string[] Translate(string text, string split = ",")
        {
            // The separator is first turned into '~' and the text is then split on '~', so a '~'
            // already in the text also splits: "a,,b~c" gives "a", "", "b", "c". Empty fields are
            // kept, so field positions stay stable. Replacing first also lets '|' act as a plain
            // separator, although in a regex pattern it would mean alternation.
            text = text.Replace(split, "~");
            string[] bb = System.Text.RegularExpressions.Regex.Split(text, "~", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return bb;
        }
        /// <summary>
        /// 存储越限报警的视频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlarmCamera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null when nothing is selected, and in that case AlarmCameraIp keeps
            // its previous value.
            if (this.cbAlarmVideo.SelectedValue != null)
            {
                ConfigSetViewModel.Instance.AlarmCameraIp = this.cbAlarmVideo.SelectedValue.ToString();
            }
        }
        private void Windows_Loaded(object sender, RoutedEventArgs e)
        {
            // One ImageBrush, stretched to fill, is reused as the background of both the return
            // grid and the save grid.
            ImageBrush backImg = new ImageBrush();
            backImg.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
            backImg.Stretch = Stretch.Fill;
            this.gridReturn.Background = backImg;
            this.gridSave.Background = backImg;
        }
    }
}
