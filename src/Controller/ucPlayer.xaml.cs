/*
 * Video player control that shows either a camera stream through the camera's own Player (Play) or
 * a decoded stream or file through two alternating Emgu VideoCapture objects (EmguPlay), and
 * reports status in tbState. PlayType, set by whichever play method ran last, decides how Stop and
 * CapturePicture act. A background thread started in the constructor replays the last camera about
 * once a minute when it is flagged for replay. DrawRectStart starts another thread that keeps
 * copying a shared detection list from ConfigSetViewModel into the overlay popup. Stop,
 * CapturePicture, GotoPreSet and the replay thread have a camera to act on only after Play has
 * run.
 */
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using Core.IO;
using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace AiVideoSystem.Controller
{
    /// <summary>
    /// ucPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class ucPlayer : UserControl
    {
        /// <summary>
        /// Registered with a null default. DrawRectStart sets it to the list name, and
        /// Control_SizeChanged reads it to choose which size pair in ConfigSetViewModel to update.
        /// </summary>
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register(
            "Id", typeof(string), typeof(ucPlayer), new PropertyMetadata(null));


        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        /// <summary>
        /// Reads and writes the status text block directly; this is the same text that the play,
        /// stop and replay paths set.
        /// </summary>
        public string State
        {
            get { return tbState.Text;}
            set { tbState.Text = value; }
        }

        /// <summary>
        /// Raised by Grid_MouseDown with this control as sender.
        /// </summary>
        public event EventHandler Mouse_Click;

        /// <summary>
        /// One of SDK, ONVIF, RTSP or FILE. CapturePicture acts only on SDK and ONVIF.
        /// </summary>
        private string PlayType = "SDK";
        /// <summary>
        /// Scheme-style label built by Play or EmguPlay, with PlayType in front of the connection
        /// details.
        /// </summary>
        private string PlayName = string.Empty;
        /// <summary>
        /// Seconds counted by the replay thread since its last check; reset to 0 each time the
        /// count passes 60.
        /// </summary>
        private int IdleTime = 0;
        /// <summary>
        /// Set true only by Play after a camera starts. Stop, Clear and the Unloaded handler clear
        /// it, and while it is false the replay thread does nothing.
        /// </summary>
        public bool IsRunning = false;
        /// <summary>
        /// Selects the capture slot that the next EmguPlay opens: 0 for _capture1, 1 for _capture2.
        /// It flips after every call.
        /// </summary>
        private int currentPlay = 0;

        private List<ThreadProcess> ThreadList = new List<ThreadProcess>();
        private string Url = "";
        /// <summary>
        /// Stream type passed to the last Play, reused when the replay thread restarts the camera.
        /// </summary>
        private int clear = 1;

        /// <summary>
        /// Camera last accepted by Play. Stop, CapturePicture, GotoPreSet and the replay thread all
        /// go through its Player.
        /// </summary>
        private Camera playCamera = null;

        //用于RTSP视频流解码的OPENCV类库
        private VideoCapture _capture1 = null;
        private VideoCapture _capture2 = null;
        /// <summary>
        /// Taken by both frame handlers, so only one of them retrieves and hands over a frame at a
        /// time.
        /// </summary>
        private object lockObj = new object();

        public ucPlayer()
        {
            InitializeComponent();
            popup.IsOpen = true;

            // Watcher for replay requests. Its loop never exits; it is a background thread, so it
            // does not keep the process alive when the application closes.
            Thread replayThread = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        // With one-second sleeps, IdleTime passes 60 on the 61st pass, so a
                        // flagged camera is replayed about once a minute rather than at once.
                        // IsRunning is true only after Play has set playCamera.
                        if (IsRunning && IdleTime > 60)
                        {
                            IdleTime = 0;
                            if (playCamera.IsReplay && playCamera.IsOnline)
                            {
                                // Posted to the UI dispatcher at SystemIdle priority because
                                // picPlayer and tbState belong to the UI thread. It replays with
                                // the stream type from the last Play.
                                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                                {
                                    playCamera.Player.CameraPlay(picPlayer, clear);
                                    playCamera.IsReplay = false;
                                    tbState.Text = "重新播放...";
                                }));
                            }
                        }
                        Thread.Sleep(1000);
                        IdleTime++;
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("VLC播放器", "停止播放", ex.Message);
                    }
                }
            });
            replayThread.IsBackground = true;
            replayThread.Start();
        }

        /// <summary>
        /// EMGU 播放实现
        /// </summary>
        /// <param name="url">视频RTSP地址</param>
        public void EmguPlay(string url)
        {
            // The two captures alternate: the new stream is opened and given a second before the
            // old one is stopped and disposed, so a picture stays on screen during the switch. On
            // the first call slot 0 opens _capture1 and shows wfWfhPic1; the second call opens
            // _capture2, shows wfWfhPic2, and stops and disposes _capture1.
            if(currentPlay == 0)
            {
                _capture1 = new VideoCapture(url);
                _capture1.SetCaptureProperty(Emgu.CV.CvEnum.CapProp.Fps, 0);
                _capture1.ImageGrabbed += new EventHandler(_capture_ImageGrabbed1);
                _capture1.Start();

                Thread.Sleep(1000);
                wfWfhPic1.Visibility = Visibility.Visible;
                wfWfhPic2.Visibility = Visibility.Hidden;

                if (_capture2 != null)
                {
                    _capture2.Stop();
                    _capture2.Dispose();
                }
            }
            else
            {
                _capture2 = new VideoCapture(url);
                _capture2.ImageGrabbed += new EventHandler(_capture_ImageGrabbed2);
                _capture2.Start();

                Thread.Sleep(1000);
                wfWfhPic2.Visibility = Visibility.Visible;
                wfWfhPic1.Visibility = Visibility.Hidden;

                if (_capture1 != null)
                {
                    _capture1.Stop();
                    _capture1.Dispose();
                }
            }

            // The slot flips only after the swap, so the next call opens the slot that is not
            // playing now.
            currentPlay = currentPlay == 0 ? 1 : 0;

            wfWfh.Visibility = Visibility.Visible;
            // Any URL containing "rtsp" in any case counts as RTSP, otherwise FILE. Stop stops
            // the captures for either type.
            PlayType = url.ToUpper().Contains("RTSP") ? "RTSP" : "FILE";
            // The URL keeps its own scheme, so PlayName is the detected type followed by the full
            // URL.
            PlayName = string.Format("{0}://{1}", PlayType, url);
            tbState.Text = "";
        }

        /// <summary>
        /// Runs on the capture's grab thread for each frame of _capture1. Dispatcher.Invoke blocks
        /// until the UI thread has set the frame's bitmap on picturePlayer1, and only then is the
        /// Mat disposed. A failed Retrieve disposes the Mat and skips the frame, and any exception
        /// is logged so the grab thread keeps running.
        /// </summary>
        private void _capture_ImageGrabbed1(object sender, EventArgs e)
        {
            try
            {
                Mat frame = new Mat();
                lock (lockObj)
                {
                    if (_capture1 != null)
                    {
                        if (!_capture1.Retrieve(frame, 0))
                        {
                            frame.Dispose();
                            return;
                        }
                        if (frame.IsEmpty)
                        {
                            return;
                        }

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            picturePlayer1.Image = frame.Bitmap;
                        }));

                        frame.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("视频播放控件", "EMGU播放错误", ex.Message);
            }
        }

        /// <summary>
        /// Same steps as the first handler, for _capture2 and picturePlayer2; both handlers share
        /// lockObj.
        /// </summary>
        private void _capture_ImageGrabbed2(object sender, EventArgs e)
        {
            try
            {
                Mat frame = new Mat();
                lock (lockObj)
                {
                    if (_capture2 != null)
                    {
                        if (!_capture2.Retrieve(frame, 0))
                        {
                            frame.Dispose();
                            return;
                        }
                        if (frame.IsEmpty)
                        {
                            return;
                        }

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            picturePlayer2.Image = frame.Bitmap;
                        }));

                        frame.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("视频播放控件", "EMGU播放错误", ex.Message);
            }
        }

        /// <summary>
        /// Returns true once the camera's Player has been told to play into picPlayer. Any camera
        /// played before is stopped first and given 200 ms. A null camera or IP, a disposed
        /// picPlayer or an exception returns false, with the reason shown in tbState.
        /// </summary>
        public bool Play(Camera camera, int streamType = 1)
        {
            //播放过程中切换视频流码率
            clear = streamType;
            try
            {
                if (camera == null || camera.Ip == null)
                {
                    tbState.Text = "摄像头不存在！";
                    return false;
                }

                if (playCamera != null && picPlayer != null)
                {
                    playCamera.Player.CameraStop(picPlayer);
                    tbState.Text = "视频已关闭";
                    Thread.Sleep(200);
                }

                if (picPlayer.IsDisposed)
                {
                    tbState.Text = "播放控件已释放！";
                    return false;
                }

                playCamera = camera;

                camera.Player.CameraPlay(picPlayer, streamType);
                wfWfh.Visibility = Visibility.Visible;
                // A StreamType string longer than three characters counts as ONVIF, otherwise SDK;
                // for example "SDK" gives SDK and any longer name gives ONVIF.
                PlayType = camera.StreamType.Length > 3 ? "ONVIF" : "SDK";
                PlayName = string.Format("{4}://{0}:{1}@{2}:{3}", camera.User, camera.Passwd, camera.Ip, camera.Port, PlayType);
                IsRunning = true;
                tbState.Text = camera.Name + "播放中...";
                // Clearing the flag keeps the replay thread from replaying a camera that has just
                // been started.
                camera.IsReplay = false;
            }
            catch (Exception ex)
            {
                LocalLog.LogError("视频播放控件", "播放出错：Ip=" + camera.Ip, ex.Message);
                tbState.Text = "播放出错：" + ex.Message;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Does nothing unless Play has marked the control as running. IsRunning becomes false only
        /// when the stop call succeeds; after an exception it stays true and the error is logged.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning)
                return;
            try
            {
                switch (PlayType)
                {
                    case "ONVIF":
                    case "SDK":
                        playCamera.Player.CameraStop(picPlayer);
                        break;
                    case "RTSP":
                    case "FILE":
                        //EmguPlay 打开的解码也停下，下次播放时重新打开
                        if (_capture1 != null) { _capture1.Stop(); }
                        if (_capture2 != null) { _capture2.Stop(); }
                        break;
                }
                tbState.Text = "播放停止";
                IsRunning = false;
            }
            catch (Exception ex)
            {
                LocalLog.LogError("视频播放控件", "停止播放错误", ex.Message);
            }
        }

        /// <summary>
        /// Only drops the running flag, so Stop and the replay thread leave the player alone; no
        /// stream is stopped.
        /// </summary>
        public void Clear()
        {
            IsRunning = false;
        }

        public void SetPlayState(string state)
        {
            tbState.Text = state;
        }

        /// <summary>
        /// 实时画检测框
        /// </summary>
        /// <param name="listName">名称</param>
        public void DrawRectStart(string listName)
        {
            // picPlayer and Id are named after the list. Control_SizeChanged matches Id against
            // "FrontHold" case-sensitively while the switch below lowercases, so "fronthold" picks
            // the front-hold list but not the front-hold size pair.
            popup.IsOpen = true;
            picPlayer.AccessibleName = listName;
            picPlayer.Name = listName;
            Id = listName;

            int count = 0;
            List<RectangleFrame> list = null;
            try
            {
                // The shared list is picked by its lowercase name, and an unknown name gets a
                // private empty list that draws nothing. The loop below reads the chosen list on
                // every pass, so changes to the shared list show on the next tick.
                switch (listName.ToLower())
                {
                    case "fronthold":
                        LocalLog.LogDebug("实时画框:" + listName, "画前护帮的框", "listName:" + listName);
                        list = ConfigSetViewModel.Instance.FrontHoldList;
                        break;
                    case "backhold":
                        list = ConfigSetViewModel.Instance.BackHoldList;
                        break;
                    case "video1":
                        list = ConfigSetViewModel.Instance.AlarmPositionList1;
                        break;
                    case "video2":
                        list = ConfigSetViewModel.Instance.AlarmPositionList2;
                        break;
                    case "video3":
                        list = ConfigSetViewModel.Instance.AlarmPositionList3;
                        break;
                    default:
                        list = new List<RectangleFrame>();
                        break;
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("视频播放控件", "以框列表:" + listName, ex.Message);
            }

            //异步识别所有检测结果
            ThreadStart threadStart = new ThreadStart(() =>
            {
                while (true)
                {
                    try
                    {
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                        {
                            if (list != null)
                            {
                                // A copy is bound, so clearing the shared list later does not
                                // change what ResultList already shows. The popup opens only with
                                // items present, the main window not minimized and IsTopmost set.
                                this.ResultList.ItemsSource = new List<RectangleFrame>(list);
                                if (this.ResultList.Items.Count > 0)
                                {
                                    //最小化则隐藏
                                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized ||
                                        !ConfigSetViewModel.Instance.IsTopmost)
                                    {
                                        popup.IsOpen = false;
                                    }
                                    else
                                    {
                                        LocalLog.LogDebug("实时画框:" + listName, "框的数量=" + this.ResultList.Items.Count.ToString(), "listName:" + listName);
                                        popup.IsOpen = true;
                                    }
                                }
                                else
                                {
                                    popup.IsOpen = false;
                                }
                            }
                            // The count is shared by every posted action and passes 10 on the
                            // twelfth run (values 0 to 11). That run clears all five shared lists
                            // and both item sources, so boxes disappear about twelve ticks after
                            // they are drawn unless they are refilled.
                            if (count++ > 10)
                            {
                                count = 0;
                                ConfigSetViewModel.Instance.FrontHoldList.Clear();
                                ConfigSetViewModel.Instance.BackHoldList.Clear();
                                ConfigSetViewModel.Instance.AlarmPositionList1.Clear();
                                ConfigSetViewModel.Instance.AlarmPositionList2.Clear();
                                ConfigSetViewModel.Instance.AlarmPositionList3.Clear();
                                this.ResultList.ItemsSource = null;
                                this.LabelItemsList.ItemsSource = null;
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("视频播放控件", "实时画检测框错误:" + listName, ex.Message);
                    }
                    Thread.Sleep(50);
                }
            });
            Thread drawThread = new Thread(threadStart) { IsBackground = true };
            drawThread.Start();
        }

        /// <summary>
        /// Binds the caller's list itself, not a copy, to DetectList.
        /// </summary>
        public void DrawDetectBoxes(List<RectangleFrame> boxes)
        {
            this.DetectList.ItemsSource = boxes;
        }

        /// <summary>
        /// 设备拍照
        /// </summary>
        /// <param name="fileName"></param>
        public string CapturePicture(string fileName, out Mat pic)
        {
            // Only SDK and ONVIF players are captured; other types return an empty string and the
            // new empty Mat.
            pic = new Mat();
            string base64 = string.Empty;
            if (PlayType.Equals("SDK") || PlayType.Equals("ONVIF"))
            {
                try
                {
                    // The buffer is 2560 × 1440 × 4 = 14,745,600 bytes. The player's return value
                    // gives how many bytes were filled, and only those are encoded; for example,
                    // ret 500,000 encodes the first 500,000 bytes.
                    byte[] bytes = new byte[2560 * 1440 * 4];
                    int ret = playCamera.Player.CameraCapturePictureEx(bytes, bytes.Length);
                    Bitmap bitmap = Common.PictureProcess.BytesToBitmap(bytes);
                    Image<Bgr, byte> image = new Image<Bgr, byte>(bitmap);
                    // fileName goes only to this second capture call; the returned Mat comes from
                    // the byte buffer.
                    bool b = playCamera.Player.CameraCapturePicture(fileName);
                    LocalLog.LogError("视频播放控件", "SDK截图长度＝" + ret.ToString(), "ret=" + b.ToString());
                    pic = image.Mat;
                    base64 = Convert.ToBase64String(bytes, 0, ret);//只取截图返回的长度
                }
                catch (Exception ex)
                {
                    // base64 is assigned last, so an error here returns an empty string.
                    LocalLog.LogError("视频播放控件", PlayType + "截图错误", ex.Message);
                }
            }
            return base64;
        }

        /// <summary>
        /// 转向预置位
        /// </summary>
        public void GotoPreSet(int preset)
        {
            try
            {
                // Before any Play, playCamera is null; the resulting exception is caught and
                // logged like any other error.
                this.playCamera.Player.CameraGotoPreSet(preset);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("视频播放控件", "调用预置位错误", ex.Message);
            }
        }

        /// <summary>
        /// The popup is sized to the control, and a vertical offset of minus its height moves it up
        /// by that height from its placement position.
        /// </summary>
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            popup.Width = this.ActualWidth;
            popup.Height = this.ActualHeight;
            popup.HorizontalOffset = 0;
            popup.VerticalOffset = -popup.Height;
        }

        /// <summary>
        /// Open state saved by the last hide. It starts false, so a show before any hide closes the
        /// popup.
        /// </summary>
        bool lastShow = false;
        /// <summary>
        /// Hiding records whether the popup was open and a later show restores that state; for
        /// example, open, then hide, then show reopens it.
        /// </summary>
        public void PopupShow(bool isShow)
        {
            if (isShow)
            {
                popup.IsOpen = lastShow;
            }
            else
            {
                lastShow = popup.IsOpen;
                popup.IsOpen = false;
            }
        }
        /// <summary>
        /// 鼠标事件
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks reported by a Grid raise Mouse_Click; when nothing is subscribed the
            // click is only logged.
            if (sender is Grid)
            {
                try
                {
                    if (this.Mouse_Click != null)
                        this.Mouse_Click(this, e);
                    else
                        LocalLog.LogDebug("视频播放控件", "鼠标事件出错", "自定义事件为空");
                }
                catch (Exception ex)
                {
                    LocalLog.LogError("视频播放控件", "鼠标事件出错", ex.Message);
                }
            }
        }

        public void SetBackground(string color = "#0f183d")
        {
            BrushConverter bc = new BrushConverter();
            System.Windows.Media.Brush brush = (System.Windows.Media.Brush)bc.ConvertFromString(color);
        }

        private void Control_UnLoaded(object sender, RoutedEventArgs e)
        {
            // Clearing the flag stops the replay thread from acting; the stream itself keeps
            // playing.
            IsRunning = false;
        }

        private void Control_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only an Id of exactly "FrontHold" updates the front-hold size; any other Id, null
            // included, updates the alarm video size.
            if(Id!=null && Id.Equals("FrontHold"))
            { 
                ConfigSetViewModel.Instance.FrontHoldVideoWidth = this.ActualWidth;
                ConfigSetViewModel.Instance.FrontHoldVideoHeight = this.ActualHeight;
            }
            else
            {
                ConfigSetViewModel.Instance.AlarmVideoWidth = this.ActualWidth;
                ConfigSetViewModel.Instance.AlarmVideoHeight = this.ActualHeight;
            }
        }
    }

    /// <summary>
    /// Pairs a thread with a DateTime given at construction.
    /// </summary>
    class ThreadProcess
    {
        public Thread thread;
        public DateTime time;
        public ThreadProcess(Thread _thread, DateTime _time)
        {
            thread = _thread;
            time = _time;
        }
    }
}
