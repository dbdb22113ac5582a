/*
 * Runs a video wall page. It lays out 1, 4, 6, 8, 9, 13 or 16 WinForms panels hosted in WPF and
 * plays cameras from the shared ConfigSetViewModel into them. It also sends pan, tilt, zoom,
 * preset and accessory commands to the current camera. picList holds the panels of the visible
 * layout, and the picPlay and picSelected dictionaries are keyed by those same panels, so a layout
 * change must rebuild picList first and both dictionaries after it. VideoList in the view model
 * keeps one camera id per slot across all pages: PlayCurrentList reads it, and a drag from the
 * camera list writes it. A background thread shows the two newest alarms with their boxes, a voice
 * popup streams microphone audio or starts a player talk session, and without activation a second
 * thread stops the current camera every 24 hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using AiVideoSystem.ViewModel;
using AiVideoSystem.Model;
using AiVideoSystem.Common;
using Newtonsoft.Json;
using Core.IO;
using System.Threading;
using System.Windows.Media.Animation;
using AiVideoSystem.Logic;
using SharpCapture;
using SharpCapture.Interface;

namespace AiVideoSystem.View
{
    /// <summary>
    /// VideoView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoView : Page
    {
        /// <summary>
        /// Only RefreshPlay writes this, copying CurrentPage into it; paging itself reads and
        /// writes ConfigSetViewModel.Instance.CurrentPage.
        /// </summary>
        private int currentPage = 1;
        /// <summary>
        /// Camera ids rebuilt by RefreshList, one per panel that holds a camera, in panel order;
        /// empty panels add nothing.
        /// </summary>
        private List<string> currentPlayList = new List<string>();
        /// <summary>
        /// True for a panel that has been told to play. The keys are the panels of picList, rebuilt
        /// by ClearPlayStatus, and several handlers index it directly, so a panel missing from it
        /// throws.
        /// </summary>
        Dictionary<System.Windows.Forms.Panel, bool> picPlay = new Dictionary<System.Windows.Forms.Panel, bool>();
        /// <summary>
        /// Selection flag per panel; a click clears all flags through ClearSelected before setting
        /// one, so after any click at most one panel is true.
        /// </summary>
        Dictionary<System.Windows.Forms.Panel, bool> picSelected = new Dictionary<System.Windows.Forms.Panel, bool>();
        /// <summary>
        /// Panel of the last panel_MouseClick; the context menu's play and stop act on it and the
        /// PTZ calls pass it along.
        /// </summary>
        System.Windows.Forms.Panel currentPic;
        /// <summary>
        /// Panel whose video moved to picFull on a double click; picFull_MouseDoubleClick plays the
        /// camera back into it and then sets it to null.
        /// </summary>
        System.Windows.Forms.Panel LastPic;

        bool isPicVoicePlay = false;
        /// <summary>
        /// Camera taken from CurrentCamera when the voice popup opens; the talk button checks its
        /// stream type and connects sendData to it.
        /// </summary>
        Camera cameraOfVoice = new Camera();
        /// <summary>
        /// Path chosen in the voice file dialog, or empty when the dialog is cancelled.
        /// </summary>
        string audioFile = string.Empty;
        bool isPicBroadCast = false;
        /// <summary>
        /// Running total of microphone bytes handed to sendData; nothing here resets it.
        /// </summary>
        int nAudioDataLen = 0;
        /// <summary>
        /// Created once by AudioInit. It stays null when voice is off, when creation threw, or when
        /// IsLoadVoice was already set, and AudioStart and AudioStop then do nothing.
        /// </summary>
        IMicrophoneCapture microphone = null;
        /// <summary>
        /// Connection used for talk with cameras that are neither ONVIF nor SDK: it connects when
        /// talk starts and disconnects when talk stops.
        /// </summary>
        SendDataModel sendData = new SendDataModel();

        /// <summary>
        /// Both images load from disk when the page is built, so a missing file makes the
        /// constructor throw.
        /// </summary>
        System.Drawing.Image BackGroundIdel = System.Drawing.Image.FromFile("config/NoVideo.png");
        System.Drawing.Image BackGroundSelected = System.Drawing.Image.FromFile("config/NoVideoSelected.png");
        /// <summary>
        /// Panel slots of the current layout in slot order; each entry's id equals its index, and
        /// that index is added to the page offset to find the VideoList slot.
        /// </summary>
        List<PanelCamera> picList = new List<PanelCamera>();

        /// <summary>
        /// Local on/off state of the four accessory toggles; each press sends the opposite command
        /// and then flips the flag.
        /// </summary>
        bool isLight = false;
        bool isFan = false;
        bool isHeat = false;
        bool isWiper = false;

        /// <summary>
        /// One request object reused for every PTZ and preset command, so fields set by an earlier
        /// press, such as speed or preset, stay on it for later ones.
        /// </summary>
        Ptz ptz = new Ptz();

        /// <summary>
        /// ListBox of the last press or double click on the camera list; the hit test reads the
        /// item under the pointer from it.
        /// </summary>
        ListBox dragSource = null;

        private static object loopLock = new object();

        /// <summary>
        /// Builds the page in a fixed order: the layout first, then the dictionaries keyed by its
        /// panels, then playback of the first page, and last the alarm poller and, when not
        /// activated, the trial timer.
        /// </summary>
        public VideoView()
        {
            InitializeComponent();

            this.DataContext = ConfigSetViewModel.Instance;

            // When the dispatcher shuts down, only currentPlayList is rebuilt.
            this.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
            // Without activation the layout is forced to one panel before LoadAllPlay reads
            // CurrentVideoCount.
            if (!ConfigSetViewModel.Instance.IsActivated)
            {
                ConfigSetViewModel.Instance.CurrentVideoCount = 1;
            }
            LoadAllPlay();

            polyHide.Visibility = Visibility.Visible;
            polyShow.Visibility = Visibility.Collapsed;

            // Eight speed choices. REST commands send (PtzSpeed << 3) - 1, so 1 gives 7 and 8
            // gives 63, while player commands get PtzSpeed itself.
            cbSpeed.ItemsSource = new string[] { "1", "2", "3", "4", "5", "6", "7", "8" };
            List<string> presets = new List<string>();
            // Preset numbers 1 to 255, all values that fit the byte gridPresetGoto makes from the
            // text with Convert.ToByte.
            for (int i = 1; i < 256; i++)
            {
                presets.Add(i.ToString());
            }

            cbPresetPosition.ItemsSource = presets;

            LoadAllBackground();
            // ClearPlayStatus and ClearSelected must come after LoadAllPlay, because they add one
            // dictionary key for each panel in picList.
            ClearPlayStatus();
            ClearSelected();
            // Page index 0 is played here, which is VideoList slots 0 to count - 1, whatever
            // CurrentPage holds.
            PlayCurrentList(0, ConfigSetViewModel.Instance.CurrentVideoCount);

            // The popups are placed at fixed screen offsets, not relative to the page.
            popDivNumber.HorizontalOffset = 1430;
            popDivNumber.VerticalOffset = 930;

            popVoice.HorizontalOffset = 1280;
            popVoice.VerticalOffset = 930;
            popRecord.HorizontalOffset = 1180;
            popRecord.VerticalOffset = 930;

            List<string> vols = new List<string>();
            // Volume choices 1 to 127, with 50 shown at start.
            for (int i = 1; i < 128; i++)
            {
                vols.Add(i.ToString());
            }
            cbVoiceSelect.ItemsSource = vols;
            cbVoiceSelect.Text = "50";

            // VoiceMode_SelectChanged matches these texts with Contains, so renaming one changes
            // which controls get enabled.
            cbVoiceMode.ItemsSource = new string[] { "对讲", "语音广播", "文件广播" };
            cbVoiceMode.SelectedIndex = 0;
            cbVoiceChanel.ItemsSource = new string[] { "Audio 1", "Audio 2" };
            cbVoiceChanel.SelectedIndex = 0;
            cbDataType.ItemsSource = new string[] { "PCM" };
            cbDataType.SelectedIndex = 0;
            // File play mode stays disabled until the file broadcast mode is chosen.
            cbFilePlayMode.IsEnabled = false;

            // Alarm poller. Once a second it compares the newest entry of AlarmsList with the last
            // one it saw. When a new one has come, it posts one UI update that shifts slot 1 into
            // slot 2 and draws that alarm into slot 1. Alarms that arrived between polls are not shown
            // one by one; only the last entry reaches the panel.
            ThreadStart childref = new ThreadStart(() =>
            {
                // The newest entry is taken when the page is built, so alarms already in the
                // list are never drawn, only ones added later.
                RealAlarms current = ConfigSetViewModel.Instance.AlarmsList.LastOrDefault();
                while (true)
                {
                    // The newest entry is compared, not the count, which stays at the cap of 100
                    // once the list is full. It is recorded here, before the update is posted, so
                    // a later poll does not queue the same alarm again.
                    RealAlarms alarm = ConfigSetViewModel.Instance.AlarmsList.LastOrDefault();
                    if (alarm != null && alarm != current)
                    {
                        current = alarm;
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                            new Action(() =>
                            {
                                alarm_2.Image = alarm_1.Image;
                                tbAlarmTime2.Text = tbAlarmTime1.Text;
                                tbAlarmType2.Text = tbAlarmType1.Text;
                                tbAlarmCamera2.Text = tbAlarmCamera1.Text;


                                // A null decode result leaves slot 1 showing the old image, which
                                // was also copied to slot 2, while its text fields are still
                                // overwritten below.
                                System.Drawing.Bitmap image = PictureProcess.decodeBase64ToImage(alarm.Image);
                                if (image != null)
                                {
                                    alarm_1.Image = image;
                                    System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Red, 3);
                                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(alarm_1.Image);
                                    string boxes = alarm.Boxes;

                                    // ZA alarms carry their boxes in Message as JSON with a count
                                    // and a data array; other types use the Boxes JSON list. Both
                                    // treat box values as fractions of the image size, so x = 0.25
                                    // on an image 640 pixels wide starts the box at pixel 160.
                                    if (alarm.Type.Equals("ZA"))
                                    {
                                        RealAlarmDataZA data = JsonConvert.DeserializeObject<RealAlarmDataZA>(alarm.Message);
                                        // total must not exceed the length of data.data, or the
                                        // indexing throws inside this UI action.
                                        for (int i = 0; i < data.total; i++)
                                        {
                                            System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)(data.data[i].x * alarm_1.Image.Width),
                                                (int)(data.data[i].y * alarm_1.Image.Height), (int)(data.data[i].w * alarm_1.Image.Width),
                                                (int)(data.data[i].h * alarm_1.Image.Height));
                                            g.DrawRectangle(pen, rect);
                                        }
                                    }
                                    else
                                    {
                                        // Without Boxes, a non-ZA alarm shows its picture with no
                                        // rectangles.
                                        if (boxes != null)
                                        {
                                            List<BoxesItem> box = JsonConvert.DeserializeObject<List<BoxesItem>>(boxes);
                                            if (box != null)
                                            {
                                                foreach (BoxesItem item in box)
                                                {
                                                    System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)(item.x * alarm_1.Image.Width),
                                                        (int)(item.y * alarm_1.Image.Height), (int)(item.w * alarm_1.Image.Width),
                                                        (int)(item.h * alarm_1.Image.Height));
                                                    g.DrawRectangle(pen, rect);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Shows the time without its first five characters, so Time must
                                // be at least five characters long.
                                tbAlarmTime1.Text = alarm.Time.Substring(5);
                                tbAlarmType1.Text = alarm.AlarmDesc;
                                tbAlarmCamera1.Text = alarm.Camera;
                            }));
                    }
                    // Caps AlarmsList at 100 entries by dropping the oldest ones. This runs on the
                    // worker thread; the UI update above uses the alarm it was handed.
                    while (ConfigSetViewModel.Instance.AlarmsList.Count > 100)
                    {
                        ConfigSetViewModel.Instance.AlarmsList.RemoveAt(0);
                    }
                    Thread.Sleep(1000);
                }
            });

            // A background thread ends with the process; every VideoView that is built starts its
            // own poller.
            Thread thread = new Thread(childref);
            thread.IsBackground = true;
            thread.Start();

            if (!ConfigSetViewModel.Instance.IsActivated)
            {
                ThreadStart childref1 = new ThreadStart(() =>
                {
                    // Each pass sleeps 1440 one-minute steps, which is 86,400,000 ms or 24 hours,
                    // then clears the alarm list and posts a stop of the current camera and a
                    // message to the UI thread. It repeats until activation is set.
                    while (!ConfigSetViewModel.Instance.IsActivated)
                    {
                        for (int i = 0; i < 1440; i++)
                        {
                            Thread.Sleep(60000);
                        }
                        ConfigSetViewModel.Instance.AlarmsList.Clear();

                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                           new Action(() =>
                           {
                               ConfigSetViewModel.Instance.CurrentCamera.Player.CameraStop();
                               MessageBox.Show("视频已关闭,请重新打开", "未授权,请联系经销商!");
                           }));
                    }
                });

                Thread thread1 = new Thread(childref1);
                thread1.IsBackground = true;
                thread1.Start();
            }
        }

        /// <summary>
        /// Fills picList with the host and panel pairs of the layout named by CurrentVideoCount and
        /// shows only that grid. Any count not listed, including 4, falls to the four-panel
        /// default.
        /// </summary>
        private void LoadAllPlay()
        {
            // Old slots are dropped here, so callers must run CloseAllCamera first, since it
            // resets the slots it finds in picList.
            picList.Clear();

            int count = ConfigSetViewModel.Instance.CurrentVideoCount;
            switch (count)
            {
                case 1:
                    picList.Add(new PanelCamera(wfh1_1, pic1_1, 0));
                    gridScreen1.Visibility = Visibility.Visible;
                    gridScreen4.Visibility = Visibility.Collapsed;
                    gridScreen6.Visibility = Visibility.Collapsed;
                    gridScreen9.Visibility = Visibility.Collapsed;
                    gridScreen8.Visibility = Visibility.Collapsed;
                    gridScreen13.Visibility = Visibility.Collapsed;
                    gridScreen16.Visibility = Visibility.Collapsed;
                    break;
                case 6:
                    picList.Add(new PanelCamera(wfh6_1, pic6_1, 0));
                    picList.Add(new PanelCamera(wfh6_2, pic6_2, 1));
                    picList.Add(new PanelCamera(wfh6_3, pic6_3, 2));
                    picList.Add(new PanelCamera(wfh6_4, pic6_4, 3));
                    picList.Add(new PanelCamera(wfh6_5, pic6_5, 4));
                    picList.Add(new PanelCamera(wfh6_6, pic6_6, 5));
                    gridScreen1.Visibility = Visibility.Collapsed;
                    gridScreen4.Visibility = Visibility.Collapsed;
                    gridScreen6.Visibility = Visibility.Visible;
                    gridScreen9.Visibility = Visibility.Collapsed;
                    gridScreen8.Visibility = Visibility.Collapsed;
                    gridScreen13.Visibility = Visibility.Collapsed;
                    gridScreen16.Visibility = Visibility.Collapsed;
                    break;
                case 9:
                    picList.Add(new PanelCamera(wfh9_1, pic9_1, 0));
                    picList.Add(new PanelCamera(wfh9_2, pic9_2, 1));
                    picList.Add(new PanelCamera(wfh9_3, pic9_3, 2));
                    picList.Add(new PanelCamera(wfh9_4, pic9_4, 3));
                    picList.Add(new PanelCamera(wfh9_5, pic9_5, 4));
                    picList.Add(new PanelCamera(wfh9_6, pic9_6, 5));
                    picList.Add(new PanelCamera(wfh9_7, pic9_7, 6));
                    picList.Add(new PanelCamera(wfh9_8, pic9_8, 7));
                    picList.Add(new PanelCamera(wfh9_9, pic9_9, 8));
                    gridScreen1.Visibility = Visibility.Collapsed;
                    gridScreen4.Visibility = Visibility.Collapsed;
                    gridScreen6.Visibility = Visibility.Collapsed;
                    gridScreen9.Visibility = Visibility.Visible;
                    gridScreen8.Visibility = Visibility.Collapsed;
                    gridScreen13.Visibility = Visibility.Collapsed;
                    gridScreen16.Visibility = Visibility.Collapsed;
                    break;
                case 8:
                    picList.Add(new PanelCamera(wfh8_1, pic8_1, 0));
                    picList.Add(new PanelCamera(wfh8_2, pic8_2, 1));
                    picList.Add(new PanelCamera(wfh8_3, pic8_3, 2));
                    picList.Add(new PanelCamera(wfh8_4, pic8_4, 3));
                    picList.Add(new PanelCamera(wfh8_5, pic8_5, 4));
                    picList.Add(new PanelCamera(wfh8_6, pic8_6, 5));
                    picList.Add(new PanelCamera(wfh8_7, pic8_7, 6));
                    picList.Add(new PanelCamera(wfh8_8, pic8_8, 7));
                    gridScreen1.Visibility = Visibility.Collapsed;
                    gridScreen4.Visibility = Visibility.Collapsed;
                    gridScreen6.Visibility = Visibility.Collapsed;
                    gridScreen9.Visibility = Visibility.Collapsed;
                    gridScreen8.Visibility = Visibility.Visible;
                    gridScreen13.Visibility = Visibility.Collapsed;
                    gridScreen16.Visibility = Visibility.Collapsed;
                    break;
                case 13:
                    picList.Add(new PanelCamera(wfh13_1, pic13_1, 0));
                    picList.Add(new PanelCamera(wfh13_2, pic13_2, 1));
                    picList.Add(new PanelCamera(wfh13_3, pic13_3, 2));
                    picList.Add(new PanelCamera(wfh13_4, pic13_4, 3));
                    picList.Add(new PanelCamera(wfh13_5, pic13_5, 4));
                    picList.Add(new PanelCamera(wfh13_6, pic13_6, 5));
                    picList.Add(new PanelCamera(wfh13_7, pic13_7, 6));
                    picList.Add(new PanelCamera(wfh13_8, pic13_8, 7));
                    picList.Add(new PanelCamera(wfh13_9, pic13_9, 8));
                    picList.Add(new PanelCamera(wfh13_10, pic13_10, 9));
                    picList.Add(new PanelCamera(wfh13_11, pic13_11, 10));
                    picList.Add(new PanelCamera(wfh13_12, pic13_12, 11));
                    picList.Add(new PanelCamera(wfh13_13, pic13_13, 12));
                    gridScreen1.Visibility = Visibility.Collapsed;
                    gridScreen4.Visibility = Visibility.Collapsed;
                    gridScreen6.Visibility = Visibility.Collapsed;
                    gridScreen9.Visibility = Visibility.Collapsed;
                    gridScreen8.Visibility = Visibility.Collapsed;
                    gridScreen13.Visibility = Visibility.Visible;
                    gridScreen16.Visibility = Visibility.Collapsed;
                   
                    break;
                case 16:
                    picList.Add(new PanelCamera(wfh16_1, pic16_1, 0));
                    picList.Add(new PanelCamera(wfh16_2, pic16_2, 1));
                    picList.Add(new PanelCamera(wfh16_3, pic16_3, 2));
                    picList.Add(new PanelCamera(wfh16_4, pic16_4, 3));
                    picList.Add(new PanelCamera(wfh16_5, pic16_5, 4));
                    picList.Add(new PanelCamera(wfh16_6, pic16_6, 5));
                    picList.Add(new PanelCamera(wfh16_7, pic16_7, 6));
                    picList.Add(new PanelCamera(wfh16_8, pic16_8, 7));
                    picList.Add(new PanelCamera(wfh16_9, pic16_9, 8));
                    picList.Add(new PanelCamera(wfh16_10, pic16_10, 9));
                    picList.Add(new PanelCamera(wfh16_11, pic16_11, 10));
                    picList.Add(new PanelCamera(wfh16_12, pic16_12, 11));
                    picList.Add(new PanelCamera(wfh16_13, pic16_13, 12));
                    picList.Add(new PanelCamera(wfh16_14, pic16_14, 13));
                    picList.Add(new PanelCamera(wfh16_15, pic16_15, 14));
                    picList.Add(new PanelCamera(wfh16_16, pic16_16, 15));
                    gridScreen1.Visibility = Visibility.Collapsed;
                    gridScreen4.Visibility = Visibility.Collapsed;
                    gridScreen6.Visibility = Visibility.Collapsed;
                    gridScreen9.Visibility = Visibility.Collapsed;
                    gridScreen8.Visibility = Visibility.Collapsed;
                    gridScreen13.Visibility = Visibility.Collapsed;
                    gridScreen16.Visibility = Visibility.Visible;
                    break;
                default:
                    picList.Add(new PanelCamera(wfh4_1, pic4_1, 0));
                    picList.Add(new PanelCamera(wfh4_2, pic4_2, 1));
                    picList.Add(new PanelCamera(wfh4_3, pic4_3, 2));
                    picList.Add(new PanelCamera(wfh4_4, pic4_4, 3));
                    gridScreen1.Visibility = Visibility.Collapsed;
                    gridScreen4.Visibility = Visibility.Visible;
                    gridScreen6.Visibility = Visibility.Collapsed;
                    gridScreen9.Visibility = Visibility.Collapsed;
                    gridScreen8.Visibility = Visibility.Collapsed;
                    gridScreen13.Visibility = Visibility.Collapsed;
                    gridScreen16.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Marks each panel of picList as not playing. The dictionary is replaced, not merged, so
        /// panels of a former layout drop out.
        /// </summary>
        private void ClearPlayStatus()
        {
            picPlay.Clear();
            foreach (PanelCamera info in picList)
            {
                picPlay.Add(info.panel, false);
            }
        }

        /// <summary>
        /// Resets each panel of picList to unselected and paints it DarkGray.
        /// </summary>
        private void ClearSelected()
        {
            picSelected.Clear();
            foreach (PanelCamera info in picList)
            {
                info.panel.BackColor = System.Drawing.Color.DarkGray;
                picSelected.Add(info.panel, false);
            }
        }

        /// <summary>
        /// Stops every camera in CameraList, not only those on screen, then detaches the cameras
        /// from the slots. picPlay is not touched here, so layout switches also call
        /// ClearPlayStatus.
        /// </summary>
        private void CloseAllCamera()
        {
            foreach (Camera item in ConfigSetViewModel.Instance.CameraList)
            {
                item.Player.CameraStop();
            }
            foreach (PanelCamera cam in picList)
            {
                cam.isPlaying = false;
                cam.camera = null;
                // The host is kept visible, so the empty panel still shows.
                cam.wfh.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Loads the fixed button images from the config folder. The button1 brush is shared by all
        /// plain command buttons, and their hover handlers later replace it with a new brush each
        /// time.
        /// </summary>
        private void LoadAllBackground()
        {
            System.Windows.Media.ImageBrush img = new System.Windows.Media.ImageBrush();
            img.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/云台.jpg", UriKind.Relative));
            img.Stretch = System.Windows.Media.Stretch.Fill;

            System.Windows.Media.ImageBrush imgUp = new System.Windows.Media.ImageBrush();
            imgUp.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/上.jpg", UriKind.Relative));
            imgUp.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridUp.Background = imgUp;

            System.Windows.Media.ImageBrush imgDown = new System.Windows.Media.ImageBrush();
            imgDown.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/下.jpg", UriKind.Relative));
            imgDown.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridDown.Background = imgDown;

            System.Windows.Media.ImageBrush imgLeft = new System.Windows.Media.ImageBrush();
            imgLeft.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/左.jpg", UriKind.Relative));
            imgLeft.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridLeft.Background = imgLeft;
            this.gridLeftPage.Background = imgLeft;

            System.Windows.Media.ImageBrush imgRight = new System.Windows.Media.ImageBrush();
            imgRight.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/右.jpg", UriKind.Relative));
            imgRight.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridRight.Background = imgRight;
            this.gridRightPage.Background = imgRight;

            System.Windows.Media.ImageBrush imgFar = new System.Windows.Media.ImageBrush();
            imgFar.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/远.jpg", UriKind.Relative));
            imgFar.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridFar.Background = imgFar;

            System.Windows.Media.ImageBrush imgNear = new System.Windows.Media.ImageBrush();
            imgNear.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/近.jpg", UriKind.Relative));
            imgNear.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridNear.Background = imgNear;

            System.Windows.Media.ImageBrush imgAdd = new System.Windows.Media.ImageBrush();
            imgAdd.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/加.jpg", UriKind.Relative));
            imgAdd.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridAdd.Background = imgAdd;

            System.Windows.Media.ImageBrush imgSub = new System.Windows.Media.ImageBrush();
            imgSub.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/减.jpg", UriKind.Relative));
            imgSub.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridSub.Background = imgSub;

            System.Windows.Media.ImageBrush imgDiv1 = new System.Windows.Media.ImageBrush();
            imgDiv1.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏1.jpg", UriKind.Relative));
            imgDiv1.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridDiv1.Background = imgDiv1;

            System.Windows.Media.ImageBrush imgDiv4 = new System.Windows.Media.ImageBrush();
            imgDiv4.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏4.jpg", UriKind.Relative));
            imgDiv4.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridDiv4.Background = imgDiv4;

            System.Windows.Media.ImageBrush imgDiv6 = new System.Windows.Media.ImageBrush();
            imgDiv6.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏6.jpg", UriKind.Relative));
            imgDiv6.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridDiv6.Background = imgDiv6;

            System.Windows.Media.ImageBrush imgDiv8 = new System.Windows.Media.ImageBrush();
            imgDiv8.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏8.jpg", UriKind.Relative));
            imgDiv8.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridDiv8.Background = imgDiv8;

            System.Windows.Media.ImageBrush imgDiv9 = new System.Windows.Media.ImageBrush();
            imgDiv9.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏9.jpg", UriKind.Relative));
            imgDiv9.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridDiv9.Background = imgDiv9;

            System.Windows.Media.ImageBrush imgDiv13 = new System.Windows.Media.ImageBrush();
            imgDiv13.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏13.jpg", UriKind.Relative));
            imgDiv13.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridDiv13.Background = imgDiv13;

            System.Windows.Media.ImageBrush imgDiv16 = new System.Windows.Media.ImageBrush();
            imgDiv16.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏16.jpg", UriKind.Relative));
            imgDiv16.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridDiv16.Background = imgDiv16;

            System.Windows.Media.ImageBrush imgConfig = new System.Windows.Media.ImageBrush();
            imgConfig.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
            imgConfig.Stretch = System.Windows.Media.Stretch.Fill;
            this.gridConfig.Background = imgConfig;
            this.gridDeviceAdmin.Background = imgConfig;
            this.gridLogQuery.Background = imgConfig;
            this.gridWarningQuery.Background = imgConfig;
            this.gridPresetGoto.Background = imgConfig;
            this.gridWiper.Background = imgConfig;
            this.gridHeating.Background = imgConfig;
            this.gridFan.Background = imgConfig;
            this.gridLighting.Background = imgConfig;
            this.gridDiv.Background = imgConfig;
            this.gridVoice.Background = imgConfig;
            this.gridRecord.Background = imgConfig;
            this.popDivReturn.Background = imgConfig;
        }

        /// <summary>
        /// One press handler for all image buttons, chosen by the Grid's Name, so a renamed element
        /// in XAML must be renamed here too. Any exception, including one from a failed navigation
        /// or a bad preset number, is logged and not rethrown.
        /// </summary>
        private void Grid_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is Grid)
                {
                    Grid control = sender as Grid;
                    Frame frame = null;
                    // Navigation walks up the visual tree from this page to the first Frame. If
                    // none is found, frame stays null, setting Source throws, and the catch below
                    // logs it.
                    DependencyObject diParent = VisualTreeHelper.GetParent(this);
                    switch (control.Name)
                    {
                        case "gridUser":
                            break;
                        case "gridConfig":
                            // IdentityCheck returns false, so this branch never returns early.
                            if (IdentityCheck(true))
                                return;
                            LogLogic.AddOperatorLog("用户操作", "系统设置", "系统设置");
                            while (diParent != null && frame == null)
                            {
                                frame = diParent as Frame;
                                diParent = VisualTreeHelper.GetParent(diParent);
                            }
                            frame.Source = new Uri("/View/ConfigSet.xaml", UriKind.Relative);
                            break;
                        case "gridDeviceAdmin":
                            LogLogic.AddOperatorLog("用户操作", "设备管理", "摄像头管理");
                            while (diParent != null && frame == null)
                            {
                                frame = diParent as Frame;
                                diParent = VisualTreeHelper.GetParent(diParent);
                            }
                            frame.Source = new Uri("/View/CameraAdmin.xaml", UriKind.Relative);
                            break;
                        // The AI board entry opens the same camera admin page as gridDeviceAdmin.
                        case "gridAIAdmin":
                            LogLogic.AddOperatorLog("用户操作", "设备管理", "AI板管理");
                            while (diParent != null && frame == null)
                            {
                                frame = diParent as Frame;
                                diParent = VisualTreeHelper.GetParent(diParent);
                            }
                            frame.Source = new Uri("/View/CameraAdmin.xaml", UriKind.Relative);
                            break;
                        case "gridWarningQuery":
                            LogLogic.AddOperatorLog("用户操作", "报警管理", "报警管理");
                            while (diParent != null && frame == null)
                            {
                                frame = diParent as Frame;
                                diParent = VisualTreeHelper.GetParent(diParent);
                            }
                            frame.Source = new Uri("/View/WarningAdmin.xaml", UriKind.Relative);
                            break;
                        case "gridLogQuery":
                            LogLogic.AddOperatorLog("用户操作", "数据查询", "日志查询");
                            while (diParent != null && frame == null)
                            {
                                frame = diParent as Frame;
                                diParent = VisualTreeHelper.GetParent(diParent);
                            }
                            frame.Source = new Uri("/View/OperateLog.xaml", UriKind.Relative);
                            break;
                        case "gridWarningHandle":
                            break;
                        case "gridHisVedio":
                            break;
                        case "gridCurves":
                            LogLogic.AddOperatorLog("用户操作", "检测曲线", "检测曲线");
                            while (diParent != null && frame == null)
                            {
                                frame = diParent as Frame;
                                diParent = VisualTreeHelper.GetParent(diParent);
                            }
                            frame.Source = new Uri("/View/Chart.xaml", UriKind.Relative);
                            break;
                        case "gridUp":
                            ptz.Cmd = "up";
                            // Speed is PtzSpeed times 8 minus 1: 1 gives 7, 4 gives 31, 8 gives
                            // 63. The numeric code, 21 here, is what ONVIF/SDK players get, and
                            // Grid_ButtonUp must send the same code with ActionStop.
                            ptz.speed = (byte)((ConfigSetViewModel.Instance.PtzSpeed << 3) - 1);
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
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
                            // Non-numeric text, or a number outside 0 to 255, makes Convert.ToByte
                            // throw, so the catch of this handler logs it and no command goes out.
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
                            // isWiper chooses close or open, and the flag flips after the call
                            // whatever its result, even when no camera was selected and PTZCommand
                            // returned at once.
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
                            isWiper = !isWiper;
                            break;
                        case "gridHeating":
                            if (isHeat)
                            {
                                ptz.Cmd = "heatClose";
                                // Heater, fan and light send speed 0 instead of the scaled speed.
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
                        case "gridDiv":
                            // Installs without activation cannot open the layout chooser, which
                            // keeps them at one panel.
                            if (!ConfigSetViewModel.Instance.IsActivated)
                            {
                                MessageBox.Show("未注册版只支持一个画面");
                                break;
                            }
                            popDivNumber.IsOpen = true;
                            ConfigSetViewModel.Instance.ShownMsg = "进入分屏选择";
                            LogLogic.AddOperatorLog("用户操作", "分屏选择", "分屏选择");
                            break;
                        case "popDivReturn":
                            popDivNumber.IsOpen = false;
                            ConfigSetViewModel.Instance.ShownMsg = "";
                            break;
                        case "gridDiv1":
                            // Choosing the layout already shown does nothing. Otherwise the order
                            // matters: CloseAllCamera clears the old slots, LoadAllPlay builds the
                            // new ones, the two Clear calls rekey the dictionaries to the new
                            // panels, and RefreshPlay plays the current page. CurrentPage is kept,
                            // so page 3 in the nine-panel layout reads VideoList slots 18 to 26.
                            if (ConfigSetViewModel.Instance.CurrentVideoCount == 1)
                                break;
                            ConfigSetViewModel.Instance.CurrentVideoCount = 1;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            popDivNumber.IsOpen = false;
                            RefreshPlay();
                            break;
                        case "gridDiv4":
                            if (ConfigSetViewModel.Instance.CurrentVideoCount == 4)
                                break;
                            ConfigSetViewModel.Instance.CurrentVideoCount = 4;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            popDivNumber.IsOpen = false;
                            RefreshPlay();
                            break;
                        case "gridDiv6":
                            if (ConfigSetViewModel.Instance.CurrentVideoCount == 6)
                                break;
                            ConfigSetViewModel.Instance.CurrentVideoCount = 6;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            popDivNumber.IsOpen = false;
                            RefreshPlay();
                            break;
                        case "gridDiv9":
                            if (ConfigSetViewModel.Instance.CurrentVideoCount == 9)
                                break;
                            ConfigSetViewModel.Instance.CurrentVideoCount = 9;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            popDivNumber.IsOpen = false;
                            RefreshPlay();
                            break;
                        case "gridDiv8":
                            if (ConfigSetViewModel.Instance.CurrentVideoCount == 8)
                                break;
                            ConfigSetViewModel.Instance.CurrentVideoCount = 8;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            popDivNumber.IsOpen = false;
                            RefreshPlay();
                            break;
                        case "gridDiv13":
                            if (ConfigSetViewModel.Instance.CurrentVideoCount == 13)
                                break;
                            ConfigSetViewModel.Instance.CurrentVideoCount = 13;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            popDivNumber.IsOpen = false;
                            RefreshPlay();
                            break;
                        case "gridDiv16":
                            if (ConfigSetViewModel.Instance.CurrentVideoCount == 16)
                                break;
                            ConfigSetViewModel.Instance.CurrentVideoCount = 16;
                            CloseAllCamera();
                            LoadAllPlay();
                            ClearPlayStatus();
                            ClearSelected();
                            popDivNumber.IsOpen = false;
                            RefreshPlay();
                            break;
                        case "gridLeftPage":
                            // The page stays within 1 to PageCount, and RefreshPlay then replays
                            // the slots of the new page.
                            if (ConfigSetViewModel.Instance.CurrentPage > 1)
                            {
                                ConfigSetViewModel.Instance.CurrentPage--;
                                RefreshPlay();
                            }
                            break;
                        case "gridRightPage":
                            if (ConfigSetViewModel.Instance.CurrentPage < ConfigSetViewModel.Instance.PageCount)
                            {
                                ConfigSetViewModel.Instance.CurrentPage++;
                                RefreshPlay();
                            }
                            break;
                        case "gridVoice":
                            // The voice popup stays tied to the camera that was current when it
                            // opened; selecting another camera later does not change
                            // cameraOfVoice.
                            cameraOfVoice = ConfigSetViewModel.Instance.CurrentCamera;
                            if (cameraOfVoice == null)
                            {
                                MessageBox.Show("请选择要对讲或语音的摄像头!");
                                break;
                            }
                            popVoice.IsOpen = true;
                            isPicVoicePlay = true;
                            // Only ONVIF/SDK cameras get a preview in picVoice.
                            if (cameraOfVoice.StreamType.Equals("ONVIF") || cameraOfVoice.StreamType.Equals("SDK"))
                            {
                                cameraOfVoice.Player.CameraPlay(picVoice, 1);
                                wfVoice.Visibility = Visibility.Visible;
                            }
                            ConfigSetViewModel.Instance.ShownMsg = "进行语音和对讲操作";
                            LogLogic.AddOperatorLog("用户操作", "对讲和语音", "对讲和语音");
                            break;
                        case "popVoiceReturn":
                            popVoice.IsOpen = false;
                            ConfigSetViewModel.Instance.ShownMsg = "";
                            break;
                        case "tbFileOpen":
                            // An empty filter lists all files. A cancelled dialog leaves FileName
                            // empty, so audioFile becomes empty.
                            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
                            fileDialog.Filter = "";
                            fileDialog.Title = "打开语音文件";
                            fileDialog.InitialDirectory = "";
                            fileDialog.ShowDialog();
                            audioFile = fileDialog.FileName;
                            break;
                        case "gridRecord":
                            MessageBox.Show("暂时不支持!");
                            break;
                        case "popRecordReturn":
                            popRecord.IsOpen = false;
                            ConfigSetViewModel.Instance.ShownMsg = "";
                            break;
                        case "popMenuPlay":
                            popMenu.IsOpen = false;
                            // Plays CurrentCamera into currentPic, the panel that was
                            // right-clicked to open this menu. A null currentPic makes the picPlay
                            // index throw, and the handler's catch logs it.
                            if (ConfigSetViewModel.Instance.CurrentCamera != null)
                            {
                                ConfigSetViewModel.Instance.CurrentCamera.Player.CameraPlay(currentPic, 1);
                                picPlay[currentPic] = true;
                                ConfigSetViewModel.Instance.CurrentCamera.IsPlay = true;
                            }
                            break;
                        case "popMenuStop":
                            popMenu.IsOpen = false;
                            // Stop only runs when a panel was clicked and a camera is current, and
                            // it clears both play flags.
                            if (currentPic != null)
                            {
                                if (ConfigSetViewModel.Instance.CurrentCamera != null)
                                {
                                    ConfigSetViewModel.Instance.CurrentCamera.Player.CameraStop(currentPic);
                                    picPlay[currentPic] = false;
                                    ConfigSetViewModel.Instance.CurrentCamera.IsPlay = false;
                                }
                            }
                            break;
                        case "popMenuClose":
                            popMenu.IsOpen = false;
                            break;
                        case "gridClose":
                            popupAlarmPicture.IsOpen = false;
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

        /// <summary>
        /// Sends a go-to-preset for CurrentCamera. ONVIF/SDK players get ptz.preset through
        /// CameraGotoPreSet, ZA cameras get the whole Ptz object as JSON posted to /aic/ptz on
        /// their IP, and other types get nothing. The panel argument is not read.
        /// </summary>
        private void PresetCommand(System.Windows.Forms.Panel panel, Ptz ptz)
        {
            if (ConfigSetViewModel.Instance.CurrentCamera == null)
            {
                MessageBox.Show("请先选择摄像头！");
                ConfigSetViewModel.Instance.ShownMsg = "请先选择摄像头！";
                return;
            }
            try
            {
                Camera render = ConfigSetViewModel.Instance.CurrentCamera;
                if (render.StreamType.Equals("ONVIF") || render.StreamType.Equals("SDK"))
                {
                    if (ptz.Cmd.Equals("callPreset"))
                    {
                        bool flag = render.Player.CameraGotoPreSet(ptz.preset);
                        ConfigSetViewModel.Instance.ShownMsg = ptz.Cmd + "命令执行结果：" + flag.ToString();
                    }
                }
                else
                {
                    if (ptz.Cmd.Length > 0)
                    {
                        if (render.Type.Equals("ZA"))
                        {
                            RestfulClient client = new RestfulClient();
                            string url = string.Format("HTTP://{0}/aic/ptz", render.Ip);
                            string response = null;
                            client.Post(url, JsonConvert.SerializeObject(ptz), out response);
                            ConfigSetViewModel.Instance.ShownMsg = ptz.Cmd + "命令执行结果：" + response;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("预览主程序", "预置位命令发送", ex.Message);
            }
        }

        /// <summary>
        /// Routes moves and toggles the same way PresetCommand routes presets. ONVIF/SDK players
        /// get the numeric command, the action and the raw PtzSpeed; ZA cameras get the Ptz JSON
        /// with Cmd and the scaled speed. Returns "" when no camera is chosen and "OK" otherwise,
        /// even after a caught exception, so "OK" does not mean the command worked.
        /// </summary>
        private string PTZCommand(System.Windows.Forms.Panel panel, Ptz ptz, int command, int action)
        {
            if (ConfigSetViewModel.Instance.CurrentCamera == null)
            {
                MessageBox.Show("请先选择摄像头！");
                ConfigSetViewModel.Instance.ShownMsg = "请先选择摄像头！";
                return "";
            }
            try
            {
                Camera render = ConfigSetViewModel.Instance.CurrentCamera;
                // The request is logged before it is sent, so a failed send still leaves a record.
                LocalLog.LogDebug("PTZ命令", render.Ip + ":" + render.StreamType, JsonConvert.SerializeObject(ptz));
                if (render.StreamType.Equals("ONVIF") || render.StreamType.Equals("SDK"))
                {
                    bool flag = render.Player.CameraPTZControl(command, action, ConfigSetViewModel.Instance.PtzSpeed);
                    ConfigSetViewModel.Instance.ShownMsg = "命令执行结果：" + flag.ToString();
                }
                else
                {
                    if (ptz.Cmd.Length > 0)
                    {
                        if (render.Type.Equals("ZA"))
                        {
                            RestfulClient client = new RestfulClient();
                            string url = string.Format("HTTP://{0}/aic/ptz", render.Ip);
                            string response = null;
                            client.Post(url, JsonConvert.SerializeObject(ptz), out response);
                            ConfigSetViewModel.Instance.ShownMsg = "命令执行结果：" + response;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("预览主程序", "PTZ命令发送出错", ex.Message);
            }
            return "OK";
        }

        /// <summary>
        /// Fills list with ZA presets read from /aic/cfg/preset through GetPreset. Returns false
        /// when no camera is chosen or the fetch throws; ONVIF/SDK and other types return true with
        /// an empty list.
        /// </summary>
        private bool PTZGetPresetList(out List<string> list)
        {
            list = new List<string>();
            if (ConfigSetViewModel.Instance.CurrentCamera == null)
            {
                MessageBox.Show("请先选择摄像头！");
                ConfigSetViewModel.Instance.ShownMsg = "请先选择摄像头！";
                return false;
            }
            try
            {
                Camera render = ConfigSetViewModel.Instance.CurrentCamera;
                LocalLog.LogDebug("取预置位信息", render.Ip + ":" + render.StreamType, "");
                if (render.StreamType.Equals("ONVIF") || render.StreamType.Equals("SDK"))
                {

                }
                else
                {
                    if (render.Type.Equals("ZA"))
                    {
                        RestfulClient client = new RestfulClient();
                        string url = string.Format("HTTP://{0}/aic/cfg/preset", render.Ip);
                        client.GetPreset(url, "root", out list);
                        ConfigSetViewModel.Instance.ShownMsg = "命令执行结果：" + list.Count.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("预览主程序", "取预置位信息出错", ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A release pairs with the press handled in Grid_ButtonDown: the same numeric code with
        /// ActionStop for players, and Cmd "stop" for REST cameras, keeping the speed left on ptz.
        /// Only a release over the same grid reaches this handler, because the buttons do not
        /// capture the mouse.
        /// </summary>
        private void Grid_ButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is Grid)
                {
                    Grid control = sender as Grid;
                    switch (control.Name)
                    {
                        case "gridUp":
                            ptz.Cmd = "stop";
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 21, PtzState.ActionStop);
                            break;
                        case "gridDown":
                            ptz.Cmd = "stop";
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 22, PtzState.ActionStop);
                            break;
                        case "gridLeft":
                            ptz.Cmd = "stop";
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 23, PtzState.ActionStop);
                            break;
                        case "gridRight":
                            ptz.Cmd = "stop";
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 24, PtzState.ActionStop);
                            break;
                        case "gridFar":
                            ptz.Cmd = "stop";
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 14, PtzState.ActionStop);
                            break;
                        case "gridNear":
                            ptz.Cmd = "stop";
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 13, PtzState.ActionStop);
                            break;
                        case "gridAdd":
                            ptz.Cmd = "stop";
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 11, PtzState.ActionStop);
                            break;
                        case "gridSub":
                            ptz.Cmd = "stop";
                            ptz.addr = (byte)ConfigSetViewModel.Instance.PtzAddress;
                            PTZCommand(currentPic, ptz, 12, PtzState.ActionStop);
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
        /// Returns false whatever flag holds.
        /// </summary>
        private bool IdentityCheck(bool flag)
        {
            return false;
        }

        /// <summary>
        /// The microphone is set up on load, not in the constructor.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            AudioInit();
        }

        /// <summary>
        /// Clears all flags and flips the clicked panel's flag, but paints the panel DarkBlue
        /// either way; it also records the panel as CameraPic.
        /// </summary>
        private void pic1_MouseClick(object sender, EventArgs e)
        {
            System.Windows.Forms.Panel panel = sender as System.Windows.Forms.Panel;
            ConfigSetViewModel.Instance.CameraPic = panel;
            bool flag = picSelected[panel];
            ClearSelected();
            picSelected[panel] = !flag;
            panel.BackColor = System.Drawing.Color.DarkBlue;
        }

        /// <summary>
        /// Double click moves the video to the full-size view. The camera is stopped on the clicked
        /// panel first; only when picPlay marks that panel as playing does the full grid show and
        /// CurrentCamera play into picFull.
        /// </summary>
        private void pic_MouseDoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (ConfigSetViewModel.Instance.CurrentCamera != null)
                {
                    LastPic = sender as System.Windows.Forms.Panel;
                    ConfigSetViewModel.Instance.CurrentCamera.Player.CameraStop(LastPic);
                    if (picPlay[LastPic])
                    {
                        gridFullPic.Visibility = Visibility.Visible;
                        gridDivitPic.Visibility = Visibility.Collapsed;
                        ConfigSetViewModel.Instance.CurrentCamera.Player.CameraPlay(picFull, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("预览主程序", "双击全屏事件处理", ex.Message);
            }
        }

        /// <summary>
        /// Reverses the double click: it hides the full view, stops picFull and, after a 50 ms
        /// pause, plays CurrentCamera back into LastPic. If another camera became current in
        /// between, that camera is the one played back.
        /// </summary>
        private void picFull_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                gridFullPic.Visibility = Visibility.Collapsed;
                gridDivitPic.Visibility = Visibility.Visible;

                ConfigSetViewModel.Instance.CurrentCamera.Player.CameraStop(picFull);
                Thread.Sleep(50);
                ConfigSetViewModel.Instance.CurrentCamera.Player.CameraPlay(LastPic, 1);
                LastPic = null;
            }
            catch (Exception ex)
            {
                LocalLog.LogError("预览主程序", "双击返回事件处理", ex.Message);
            }
        }

        /// <summary>
        /// Hover highlight applies only to panels not marked as playing.
        /// </summary>
        private void pic_MouseEnter(object sender, EventArgs e)
        {
            System.Windows.Forms.Panel panel = sender as System.Windows.Forms.Panel;
            if (panel != null)
            {
                if (picPlay.ContainsKey(panel) && picPlay[panel])
                {

                }
                else
                {
                    panel.BackColor = System.Drawing.Color.DarkBlue;
                }
            }
        }

        /// <summary>
        /// Also records the panel it leaves as CameraPic. It restores the idle color unless the
        /// panel is playing or selected, and ContainsKey covers panels that are not keys in the
        /// dictionaries.
        /// </summary>
        private void pic_MouseLeave(object sender, EventArgs e)
        {
            System.Windows.Forms.Panel panel = sender as System.Windows.Forms.Panel;
            ConfigSetViewModel.Instance.CameraPic = panel;
            if (panel != null)
            {
                try
                {
                    if (picPlay.ContainsKey(panel) && picPlay[panel])
                    {

                    }
                    else
                    {
                        if (!picSelected.ContainsKey(panel) || !picSelected[panel])
                        {
                            panel.BackColor = System.Drawing.Color.FromArgb(989245);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LocalLog.LogError("预览主程序", "鼠标离开事件处理", ex.Message);
                }
            }
        }

        /// <summary>
        /// Each hover builds a new brush; button1 and button2 differ only in the image file.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/button2.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
            }
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
            }
        }

        /// <summary>
        /// The direction and lens buttons also write a one-character label to Context while the
        /// pointer is over them, and the leave handlers clear it.
        /// </summary>
        private void ButtonUp_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/上1.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "上";
            }
        }

        private void ButtonUp_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/上.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonDown_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/下1.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "下";
            }
        }

        private void ButtonDown_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/下.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonLeft_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/左1.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                // The page arrow shares this image handler but does not set Context, though its
                // leave handler still clears Context.
                if (!gr.Name.Equals("gridLeftPage"))
                {
                    ConfigSetViewModel.Instance.Context = "左";
                }
            }
        }

        private void ButtonLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/左.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonRight_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/右1.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                if (!gr.Name.Equals("gridRightPage"))
                {
                    ConfigSetViewModel.Instance.Context = "右";
                }
            }
        }

        private void ButtonRight_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/右.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonFar_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/远1.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                ConfigSetViewModel.Instance.Context = "远";
                gr.Background = imgIdel;
            }
        }

        private void ButtonFar_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/远.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonNear_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/近1.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "近";
            }
        }

        private void ButtonNear_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/近.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonAdd_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/加1.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "加";
            }
        }

        private void ButtonAdd_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/加.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "";
            }
        }

        private void ButtonSub_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/减1.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "减";
            }
        }

        private void ButtonSub_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            if (gr != null)
            {
                System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
                imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/减.jpg", UriKind.Relative));
                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
                ConfigSetViewModel.Instance.Context = "";
            }
        }

        /// <summary>
        /// Finds the list item under a point. It hit-tests, then climbs the visual parents until
        /// ItemContainerGenerator maps an element to its item. Returns null when nothing is hit or
        /// the climb reaches the ListBox itself, as for a press on empty space below the items.
        /// </summary>
        private static object GetDataFromListBox(ListBox source, Point point)
        {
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

        /// <summary>
        /// A press on the camera list makes the item both current and selected, highlights it by
        /// Name in CameraList, and captures the mouse, so the release is reported to the list even
        /// when it happens over a video panel; that release is the drop.
        /// </summary>
        private void ListBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox parent = (ListBox)sender;
            dragSource = parent;
            Camera data = GetDataFromListBox(dragSource, e.GetPosition(parent)) as Camera;
            if (data != null)
            {
                ConfigSetViewModel.Instance.CurrentCamera = data;
                ConfigSetViewModel.Instance.SelectedCamera = data;
                foreach (Camera cam in ConfigSetViewModel.Instance.CameraList)
                {
                    // Matching goes by Name, so every camera that shares the name is highlighted.
                    if (cam.Name.Equals(data.Name))
                    {
                        cam.Rect = "LightYellow";
                    }
                    else
                    {
                        cam.Rect = "#0f183d";
                    }
                }
                (e.Source as UIElement).CaptureMouse();
            }
        }

        private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (e.Source as UIElement).ReleaseMouseCapture();
            // The pointer is taken relative to the page, turned into screen coordinates, then into
            // each WinForms panel's client coordinates; the panel that contains it receives the
            // camera.
            Point point = Mouse.GetPosition(this);
            Point pointToScreen = this.PointToScreen(point);
            // SelectedCamera is not cleared here, so it remains the drop candidate until another
            // press replaces it.
            Camera data = ConfigSetViewModel.Instance.SelectedCamera;
            if (data == null)
            {
                return;
            }
            ConfigSetViewModel.Instance.CurrentCamera = data;
            if (data.StreamType.Equals("ONVIF") || data.StreamType.Equals("SDK"))
            {
                foreach (PanelCamera cam in picList)
                {
                    System.Drawing.Point uiPoint = cam.panel.PointToClient(new System.Drawing.Point((int)pointToScreen.X, (int)pointToScreen.Y));
                    // The test is strict, so a point on a panel's left or top edge, at 0, counts
                    // as outside.
                    if (uiPoint.X > 0 && uiPoint.Y > 0 && uiPoint.X < cam.panel.Width && uiPoint.Y < cam.panel.Height)
                    {
                        data.Player.CameraPlay(cam.panel, 1);
                        cam.wfh.Visibility = Visibility.Visible;
                        picPlay[cam.panel] = true;
                        data.IsPlay = true;
                        cam.camera = data;
                        // Records the id in this page's slot: (CurrentPage - 1) * panel count +
                        // slot id, so page 2 of the four-panel layout, slot 3, writes index 7.
                        // PlayCurrentList reads that same index when the page is shown again.
                        ConfigSetViewModel.Instance.VideoList[(ConfigSetViewModel.Instance.CurrentPage - 1) * picList.Count + cam.id] = cam.camera.Id.ToString();
                    }
                }
            }
            // Cameras that are neither ONVIF nor SDK get selected in the list but are not played.
            listbox.SelectedItem = data;
            RefreshList();
        }

        /// <summary>
        /// Double click plays the clicked camera into the selected panel. It needs CameraPic set,
        /// which any panel click or mouse leave does, and only ONVIF/SDK cameras play. Unlike a
        /// drop, it does not write VideoList.
        /// </summary>
        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox parent = (ListBox)sender;
            dragSource = parent;
            Camera data = GetDataFromListBox(dragSource, e.GetPosition(parent)) as Camera;
            if (data != null)
            {
                foreach (PanelCamera cam in picList)
                {
                    // picSelected is indexed directly, so every panel of picList must be a key in
                    // it, as ClearSelected makes it.
                    if (picSelected[cam.panel])
                    {
                        if (data.StreamType.Equals("ONVIF") || data.StreamType.Equals("SDK"))
                        {
                            if (ConfigSetViewModel.Instance.CameraPic != null)
                            {
                                data.Player.CameraPlay(cam.panel, 1);
                                cam.wfh.Visibility = Visibility.Visible;
                                picPlay[cam.panel] = true;
                                data.IsPlay = true;
                                cam.camera = data;
                            }
                        }
                    }
                }
                RefreshList();
            }
        }

        private void cbVolume_SelectChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        private void gridAlarm_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void gridAlarm_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Picks controls by the mode text: a mode that contains the file word enables the file
        /// controls, and a mode that contains the broadcast word sets the button to start broadcast
        /// and disables recording. Both broadcast modes pass the second test.
        /// </summary>
        private void VoiceMode_SelectChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cbVoiceMode.SelectedItem.ToString().Contains("文件"))
            {
                cbFilePlayMode.IsEnabled = true;
                tbFileOpen.IsEnabled = true;
            }
            else
            {
                cbFilePlayMode.IsEnabled = false;
                tbFileOpen.IsEnabled = false;
            }
            if (cbVoiceMode.SelectedItem.ToString().Contains("广播"))
            {
                tbOperationName.Text = "开始广播";
                tbRecordOpt.IsEnabled = false;
            }
            else
            {
                tbOperationName.Text = "开始对讲";
                tbRecordOpt.IsEnabled = true;
            }
        }

        /// <summary>
        /// The button's caption is also its state: start talk, stop talk, start broadcast, stop
        /// broadcast. ONVIF/SDK cameras use the player's talk calls. Other cameras connect sendData
        /// and start the microphone, whose callback then streams each chunk. The broadcast cases
        /// change only the caption.
        /// </summary>
        private void btVoicePlay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            switch (tbOperationName.Text)
            {
                case "开始对讲":
                    if (cameraOfVoice.StreamType.Equals("ONVIF") || cameraOfVoice.StreamType.Equals("SDK"))
                    {
                        ConfigSetViewModel.Instance.CurrentCamera.Player.VoiceTalkStart(0);
                    }
                    else
                    {
                        // A failed connect leaves the caption unchanged, so the next press tries
                        // again.
                        if (!sendData.Connect(cameraOfVoice))
                        {
                            MessageBox.Show("连接摄像头失败！url=[ws://" + cameraOfVoice.Ip + ":" + cameraOfVoice.Port + "/ws]");
                            return;
                        }
                        AudioStart();
                    }
                    tbOperationName.Text = "关闭对讲";
                    break;
                case "关闭对讲":
                    if (ConfigSetViewModel.Instance.CurrentCamera.StreamType.Equals("ONVIF") || ConfigSetViewModel.Instance.CurrentCamera.StreamType.Equals("SDK"))
                    {
                        ConfigSetViewModel.Instance.CurrentCamera.Player.VoiceTalkStop();
                    }
                    else
                    {
                        // The microphone stops before the connection closes, so the callback stops
                        // feeding sendData before DisConnect.
                        AudioStop();
                        sendData.DisConnect();
                    }
                    tbOperationName.Text = "开始对讲";
                    break;
                case "开始广播":
                    if (ConfigSetViewModel.Instance.CurrentCamera == null)
                    {
                        MessageBox.Show("请先选择摄像头");
                    }
                    else
                    {
                        tbOperationName.Text = "关闭广播";
                    }
                    break;
                case "关闭广播":
                    tbOperationName.Text = "开始广播";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only switches the caption between start and stop recording.
        /// </summary>
        private void btRecord_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (tbRecordOpt.Text.Contains("开始"))
            {
                tbRecordOpt.Text = "停止录音";
            }
            else
            {
                tbRecordOpt.Text = "开始录音";
            }
        }

        /// <summary>
        /// Microphone callback: adds the chunk's length to the total and sends the bytes as Base64
        /// text, one message per chunk. A chunk of 320 bytes becomes 428 characters.
        /// </summary>
        public void MicrophoneAudioDataCaptured(byte[] audioData)
        {
            nAudioDataLen += audioData.Length;

            string data = PictureProcess.encodeBytesToBase64(audioData);
            sendData.SendData(data);
        }

        /// <summary>
        /// Creates the microphone capture only when IsUseVoice is on and IsLoadVoice is still
        /// false. The key is set before the factory call. A failure shows a message and leaves
        /// IsLoadVoice false, so the next load tries again.
        /// </summary>
        private void AudioInit()
        {
            if (ConfigSetViewModel.Instance.IsUseVoice)
            {
                if (!ConfigSetViewModel.Instance.IsLoadVoice)
                {
                    KeyMgr.SetKey("YOUR_SHARPCAPTURE_LICENSE_KEY");
                    try
                    {
                        // Device index 0 is used.
                        microphone = CaptureFactory.GetMicrophoneCapture(0);
                        // The event is hooked up only here, so with IsLoadVoice on the shared view
                        // model, only the page that created the capture receives its audio.
                        microphone.AudioDataCaptured += MicrophoneAudioDataCaptured;
                        ConfigSetViewModel.Instance.IsLoadVoice = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "打开麦克风出错！");
                    }
                }
            }
        }

        private void AudioStart()
        {
            if (microphone != null)
            {
                microphone.Start();
            }
        }

        /// <summary>
        /// Stops the microphone and keeps it, so a later AudioStart starts it again; AudioInit
        /// does not create another one once IsLoadVoice is set.
        /// </summary>
        private void AudioStop()
        {
            if (microphone != null)
            {
                microphone.Stop();
            }
        }

        private void CameraList_RightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            RefreshList();
        }

        /// <summary>
        /// Panels without a camera add nothing, so positions in the list need not match panel
        /// slots.
        /// </summary>
        private void RefreshList()
        {
            currentPlayList.Clear();
            for (int i = 0; i < picList.Count; i++)
            {
                if (picList[i].camera != null)
                {
                    if (picList[i].camera == null)
                    {
                        currentPlayList.Add("-1");
                    }
                    else
                    {
                        currentPlayList.Add(picList[i].camera.Id.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Stops everything, records the page and plays its VideoList slots. CurrentPage counts
        /// from 1, while PlayCurrentList takes a page counted from 0.
        /// </summary>
        private void RefreshPlay()
        {
            CloseAllCamera();
            currentPage = ConfigSetViewModel.Instance.CurrentPage;
            PlayCurrentList(ConfigSetViewModel.Instance.CurrentPage - 1, ConfigSetViewModel.Instance.CurrentVideoCount);
            RefreshList();
        }

        /// <summary>
        /// Plays the VideoList slots of one page: slots page * count up to page * count + count -
        /// 1, so page 2 (counted from 0) with 4 panels reads slots 8 to 11 into panels 0 to 3.
        /// VideoList must have at least endIndex entries and picList at least count panels.
        /// </summary>
        private void PlayCurrentList(int page, int count)
        {
            int startIndex = page * count;
            int endIndex = startIndex + count;
            for (int i = startIndex; i < endIndex; i++)
            {
                string strId = ConfigSetViewModel.Instance.VideoList[i];
                // Empty text becomes -1 and any id not above 0 is skipped; text that is not a
                // number throws from Convert.ToInt32.
                int id = strId.Length == 0 ? -1 : Convert.ToInt32(strId);
                if (id > 0)
                {
                    // Slots that already hold a camera are skipped; after CloseAllCamera none do.
                    if (picList[i - startIndex].camera == null)
                    {
                        PanelCamera pt = picList[i - startIndex];
                        foreach (Camera camera in ConfigSetViewModel.Instance.CameraList)
                        {
                            LocalLog.LogDebug("调上次播放的记录", camera.Id.ToString(), id.ToString());
                            if (camera.Id == id)
                            {
                                pt.camera = camera;
                                // Each matching camera also becomes CurrentCamera, so the last one
                                // found ends up current.
                                ConfigSetViewModel.Instance.CurrentCamera = camera;
                                // The worker only checks the stream type and posts the play step
                                // to the UI thread at SystemIdle, because the WinForms panel and
                                // picPlay belong to that thread. This check uses Contains for SDK,
                                // so any stream type containing it also plays.
                                ThreadStart childref = new ThreadStart(delegate ()
                                {
                                    LocalLog.LogDebug("调上次播放的记录", camera.StreamType, camera.Ip);
                                    if (camera.StreamType.Equals("ONVIF") || camera.StreamType.Contains("SDK"))
                                    {
                                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                                        new Action(() =>
                                        {
                                            camera.Player.CameraPlay(pt.panel, 1);
                                            pt.wfh.Visibility = Visibility.Visible;
                                            picPlay[pt.panel] = true;
                                            camera.IsPlay = true;
                                        }));
                                    }
                                });
                                Thread childThread = new Thread(childref);
                                childThread.IsBackground = true;
                                childThread.Start();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Left click selects or unselects an idle panel, while a playing panel keeps its color and
        /// selection. Right click opens the context menu for currentPic. Both paths set CameraPic
        /// and currentPic first.
        /// </summary>
        private void panel_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Forms.Panel panel = sender as System.Windows.Forms.Panel;
            ConfigSetViewModel.Instance.CameraPic = panel;
            currentPic = panel;
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (picPlay[panel])
                {
                    return;
                }
                bool flag = picSelected[panel];
                ClearSelected();
                picSelected[panel] = !flag;
                // flag holds the state before the click: a panel that was selected returns to the
                // idle color, and one that was not turns DarkBlue.
                panel.BackColor = flag ? System.Drawing.Color.FromArgb(989245) : System.Drawing.Color.DarkBlue;
            }
            else
            {
                popMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// The hover colors apply to both arrows, whichever one is visible.
        /// </summary>
        private void ListVisible_MouseEnter(object sender, MouseEventArgs e)
        {
            polyHide.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 127));
            polyShow.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 127));
        }

        private void ListVisible_MouseLeave(object sender, MouseEventArgs e)
        {
            polyHide.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 30, 169, 221));
            polyShow.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 30, 169, 221));
        }

        /// <summary>
        /// Collapses the camera list to 0 px or opens it to 180 px, and swaps which arrow polygon
        /// shows.
        /// </summary>
        private void ListVisible_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ConfigSetViewModel.Instance.ListWidth.Value > 0)
            {
                ConfigSetViewModel.Instance.ListWidth = new GridLength(0, GridUnitType.Pixel);
                polyHide.Visibility = Visibility.Collapsed;
                polyShow.Visibility = Visibility.Visible;
            }
            else
            {
                ConfigSetViewModel.Instance.ListWidth = new GridLength(180, GridUnitType.Pixel);
                polyHide.Visibility = Visibility.Visible;
                polyShow.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the first alarm thumbnail enlarged, and only once an alarm has been drawn there.
        /// </summary>
        private void AlarmPic1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Forms.PictureBox pic = sender as System.Windows.Forms.PictureBox;
            if (pic != null && alarm_1.Image != null)
            {
                alarmPic.Image = alarm_1.Image;
                popupAlarmPicture.IsOpen = true;
            }
        }

        private void AlarmPic2_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Forms.PictureBox pic = sender as System.Windows.Forms.PictureBox;
            if (pic != null && alarm_2.Image != null)
            {
                alarmPic.Image = alarm_2.Image;
                popupAlarmPicture.IsOpen = true;
            }
        }

        private void popupAlarm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            popupAlarmPicture.IsOpen = false;
        }

        /// <summary>
        /// Adds or subtracts one from PtzAddress, chosen by the polygon's name, with no bound here.
        /// Commands cast it to byte, which keeps the low eight bits, so 256 is sent as 0.
        /// </summary>
        private void ListAddress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Polygon grid = sender as Polygon;
            if (grid != null)
            {
                if (grid.Name.Contains("Add"))
                {
                    ConfigSetViewModel.Instance.PtzAddress += 1;
                }
                else
                {
                    ConfigSetViewModel.Instance.PtzAddress -= 1;
                }
            }
        }

        /// <summary>
        /// Only the hovered arrow changes color; the leave handler restores it.
        /// </summary>
        private void ListAddress_MouseEnter(object sender, MouseEventArgs e)
        {
            Polygon grid = sender as Polygon;
            if (grid != null)
            {
                if (grid.Name.Contains("Add"))
                {
                    polyAdd.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 127));
                }
                else
                {
                    polySub.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 127));
                }
            }
        }

        private void ListAddress_MouseLeave(object sender, MouseEventArgs e)
        {
            Polygon grid = sender as Polygon;
            if (grid != null)
            {
                if (grid.Name.Contains("Add"))
                {
                    polyAdd.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 30, 169, 221));
                }
                else
                {
                    polySub.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 30, 169, 221));
                }
            }
        }

        /// <summary>
        /// Hover images use the layout file name with a 0 inserted before the number. A grid whose
        /// name is not listed gets a brush with no image.
        /// </summary>
        private void Div_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
            if (gr != null)
            {
                switch (gr.Name)
                {
                    case "gridDiv1":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏01.jpg", UriKind.Relative));
                        break;
                    case "gridDiv4":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏04.jpg", UriKind.Relative));
                        break;
                    case "gridDiv6":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏06.jpg", UriKind.Relative));
                        break;
                    case "gridDiv8":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏08.jpg", UriKind.Relative));
                        break;
                    case "gridDiv9":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏09.jpg", UriKind.Relative));
                        break;
                    case "gridDiv13":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏013.jpg", UriKind.Relative));
                        break;
                    case "gridDiv16":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏016.jpg", UriKind.Relative));
                        break;
                }

                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
            }
        }

        /// <summary>
        /// Restores the images that LoadAllBackground set for the layout buttons.
        /// </summary>
        private void Div_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid gr = sender as Grid;
            System.Windows.Media.ImageBrush imgIdel = new System.Windows.Media.ImageBrush();
            if (gr != null)
            {
                switch (gr.Name)
                {
                    case "gridDiv1":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏1.jpg", UriKind.Relative));
                        break;
                    case "gridDiv4":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏4.jpg", UriKind.Relative));
                        break;
                    case "gridDiv6":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏6.jpg", UriKind.Relative));
                        break;
                    case "gridDiv8":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏8.jpg", UriKind.Relative));
                        break;
                    case "gridDiv9":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏9.jpg", UriKind.Relative));
                        break;
                    case "gridDiv13":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏13.jpg", UriKind.Relative));
                        break;
                    case "gridDiv16":
                        imgIdel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("config/分屏16.jpg", UriKind.Relative));
                        break;
                }

                imgIdel.Stretch = System.Windows.Media.Stretch.Fill;
                gr.Background = imgIdel;
            }
        }
    }
}
