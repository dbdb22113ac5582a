/*
 * Runs a monitoring page with a front-hold player, three video panes and a five-slot strip of
 * recent alarms, all driven by the shared ConfigSetViewModel.Instance. The constructor and
 * PlayVideo start background threads that loop while isRunning is true and hand their UI work to
 * the dispatcher at SystemIdle priority. One thread watches position, direction and front-hold
 * status and then checks for new alarms; the others rotate the alarm, head/tail and loop cameras.
 * Page_Loaded has to call PlayVideo; menu cases that leave the page stop all players and clear
 * isRunning through CloseAllVideo, so every loop ends at its next check.
 */
using AiVideoSystem;
using AiVideoSystem.Controller;
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using Core.IO;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Newtonsoft.Json.Converters;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;
using Pen = System.Drawing.Pen;
using Color = System.Windows.Media.Color;
using AiVideoSystem.Component;
using System.Windows.Threading;
using AiVideoSystem.Common;
using AiVideoSystem.Logic;
using System.Collections.Concurrent;

namespace AiVideoSystem.View
{
    /// <summary>
    /// Interaction logic for CommunicationView.xaml
    /// </summary>
    public partial class CommunicationView : Page
    {
        private Dictionary<System.Windows.Forms.PictureBox, bool> picPlay = new Dictionary<System.Windows.Forms.PictureBox, bool>(); //当前显示的图片,如真表示已播放
        private Dictionary<System.Windows.Forms.PictureBox, bool> picSelected = new Dictionary<System.Windows.Forms.PictureBox, bool>(); //当前按下的图片,如真表示按下 

        private int[] lastTrace = new int[] { -1, -1, -1, -1 };
        private int[] lastPreset = new int[4];
        /// <summary>
        /// Index into HoldCameras of the front-hold camera last given to ucFrontHold, or -1 before
        /// any. The status check in the watch thread only uses it while it is in range, and the
        /// SaveHoldSample thread takes one sample each time its value changes.
        /// </summary>
        private int lastFrontHold = -1;
        /// <summary>
        /// Last BackNum recorded; ChangeVideoPlay compares against it to notice a change. It stays
        /// -1 until PlayVideo or ChangeVideoPlay copies a BackNum into it.
        /// </summary>
        private int lastBackHold = -1;
        /// <summary>
        /// Refreshed from AlarmsList.Count whenever an alarm is drawn or the strip scrolls, and
        /// used as the base when indexing back from the newest entry.
        /// </summary>
        private int realAlarmCount = 0;       //实时报警数量
        /// <summary>
        /// Holds the object last drawn into slot 1 by CheckRealAlarm. A different object at the end
        /// of AlarmsList means a new alarm has arrived, even when Count has not changed.
        /// </summary>
        private RealAlarms lastAlarm = null;  //最近显示的报警
        /// <summary>
        /// Number of steps the strip is scrolled toward older alarms. PolyUp only lowers it from 1
        /// or more, PolyDown only raises it while it is below Count - 4, and CheckRealAlarm never
        /// resets it.
        /// </summary>
        private int currentAlarmPosition = 0; //当前报警位置
        /// <summary>
        /// Shared stop flag for every background loop on this page. CloseAllVideo(true) sets it
        /// false and CloseAllVideo with the default argument sets it true again.
        /// </summary>
        private bool isRunning = true;
        //轮询对象锁
        static object headLock = new object();
        /// <summary>
        /// Like headLock, this is static and so shared by every instance of the page. The
        /// loop-camera thread takes it only while queuing its dispatcher work.
        /// </summary>
        static object loopLock = new object();
        /// <summary>
        /// Toggled by Loop_MouseDown. While it is false, the loop-camera thread still advances
        /// order and sleeps but queues no camera change, so pane 2 stays on its current camera.
        /// </summary>
        private bool isLoop = true;

        /// <summary>
        /// Wires the page to the view-model singleton, starts the hold server, labels the panes and
        /// registers hold detection. It then starts the watch thread and, when enabled, the sample
        /// thread. Video playback itself is started later by Page_Loaded.
        /// </summary>
        public CommunicationView()
        {
            InitializeComponent();
            // XAML bindings on this page read the same singleton that the background threads below
            // update.
            DataContext = ConfigSetViewModel.Instance;

            // This is paired with the Init.StopHoldServer call made by every menu case that
            // navigates away.
            Init.StartHoldServer(); //监控进程

            // Stores the front-hold player in the singleton so it can be reached through
            // ConfigSetViewModel.Instance.
            ConfigSetViewModel.Instance.UcFrontPlayer = ucFrontHold;
            // These snapshots let the watch thread notice a later change. On the first pass both
            // still match, so ChangeVideoPlay is not called until position or direction actually
            // changes.
            int lastPosition = ConfigSetViewModel.Instance.CurrentPosition;
            int lastDirection = ConfigSetViewModel.Instance.CurrentDirection;

            ucVideoPlayer1.DrawRectStart("Video1");
            ucVideoPlayer2.DrawRectStart("Video2");
            ucVideoPlayer3.DrawRectStart("Video3");
            ucFrontHold.DrawRectStart("FrontHold");

            #region 启动时获取视频名称
            // Each pane title is replaced only when its key exists in the app settings; otherwise
            // the text from the XAML stays.
            if (ConfigurationManager.AppSettings["VideoName1"] != null)
            {
                Name1.Text = ConfigurationManager.AppSettings["VideoName1"].ToString();
            }
            if (ConfigurationManager.AppSettings["VideoName2"] != null)
            {
                Name2.Text = ConfigurationManager.AppSettings["VideoName2"].ToString();
            }
            if (ConfigurationManager.AppSettings["VideoName3"] != null)
            {
                Name3.Text = ConfigurationManager.AppSettings["VideoName3"].ToString();
            }
            #endregion

            //绑定护帮服务
            int holdPosition = ConfigurationManager.AppSettings["LastPosition"] == null ? 0 : Convert.ToInt32(ConfigurationManager.AppSettings["LastPosition"]);
            // The position passed here is the LastPosition app setting read just above, or 0 when
            // the key is missing. The direction is the view model's current value, not a setting.
            ConfigSetViewModel.Instance.DataSenderServer.ListeningHoldDetection(holdPosition, lastDirection, null);

            //改变视频播放
            ThreadStart ts = new ThreadStart(() =>
            {
                // Counts consecutive passes on which the front-hold camera was not Valid. It is
                // captured by the dispatcher lambda, so it is read and written on the UI thread.
                int                count          = 0;
                // Each pass queues one check, sleeps 100 ms and queues an alarm check. The queued
                // work runs later, on the UI thread.
                while (isRunning)
                {
                    try
                    {
                        // BeginInvoke only queues the lambda, so this try/catch sees errors raised
                        // while queuing, not errors thrown inside the lambda body.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (Action)(() =>
                        {
                            // A change of position or direction clears both hold lists and
                            // re-selects the cameras through ChangeVideoPlay. The snapshots are
                            // updated afterwards, so each change is handled once.
                            if (lastPosition != ConfigSetViewModel.Instance.CurrentPosition || lastDirection != ConfigSetViewModel.Instance.CurrentDirection)
                            {
                                #region 换架号或收放方向
                                ConfigSetViewModel.Instance.FrontHoldList.Clear();
                                ConfigSetViewModel.Instance.BackHoldList.Clear();
                                ChangeVideoPlay();
                                lastPosition = ConfigSetViewModel.Instance.CurrentPosition;
                                lastDirection = ConfigSetViewModel.Instance.CurrentDirection;
                                #endregion
                            }
                            else
                            {
                                #region 正常，同步护帮和视频
                                // Status is checked only once a front hold camera has been chosen
                                // from HoldCameras. Before that, lastFrontHold is -1.
                                if (lastFrontHold >= 0 && lastFrontHold < ConfigSetViewModel.Instance.HoldCameras.Count)
                                {
                                    // Valid status resets the failure run, turns the indicator
                                    // green and clears any earlier 通信故障 text.
                                    if (ConfigSetViewModel.Instance.HoldCameras[lastFrontHold].Status == (int)CameraStatus.Valid)
                                    {
                                        count = 0;
                                        pathFronColor.Fill = (SolidColorBrush)System.Windows.Media.Brushes.Green;
                                        ucFrontHold.SetPlayState("");
                                    }
                                    else
                                    {
                                        // A camera that is not Valid turns the indicator red at
                                        // once, but the state text only appears on the sixth bad
                                        // pass in a row, about 600 ms of polling. Pinning count at
                                        // 6 keeps it from growing during a long outage.
                                        count++;
                                        pathFronColor.Fill = (SolidColorBrush)System.Windows.Media.Brushes.Red;
                                        if (count > 5)
                                        {
                                            ucFrontHold.SetPlayState("通信故障");
                                            count = 6;
                                        }
                                    }
                                }
                                #endregion
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("护帮检测服务", "变换摄像头", ex.Message);
                    }
                    // CheckRealAlarm is called from this background thread but only queues its own
                    // dispatcher work, so both lambdas run on the UI thread in the order they were
                    // queued.
                    Thread.Sleep(100);
                    CheckRealAlarm();
                }
            });
            Thread thread = new Thread(ts);
            // As a background thread it does not keep the process alive once the application's
            // foreground threads end.
            thread.IsBackground = true;
            thread.Start();

            // Returns at once unless IsSaveSample is set; otherwise it starts its own loop.
            SaveHoldSample();
        }

        /// <summary>
        /// 检查实时报警
        /// </summary>
        private void CheckRealAlarm()
        {
            // Everything below runs later on the UI thread, after the background caller has moved
            // on. That includes the trimming at the end.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (Action)(() =>
            {
                // The newest entry is compared with the last one shown, not the count, which
                // stays at 100 once the list is trimmed to that size. Only the last entry is
                // drawn, so if several alarms arrive between two checks, only the newest reaches
                // the top slot.
                if (ConfigSetViewModel.Instance.AlarmsList.Count > 0 && ConfigSetViewModel.Instance.AlarmsList[ConfigSetViewModel.Instance.AlarmsList.Count - 1] != lastAlarm)
                {

                    try
                    {
                        // Refreshed here so that index Count - 1 below is the newest entry.
                        realAlarmCount = ConfigSetViewModel.Instance.AlarmsList.Count;
                        // The shift runs from the bottom up: slot 5 takes slot 4 first, so each
                        // slot copies its neighbour before that neighbour is overwritten. The old
                        // contents of slot 5 are dropped.
                        alarm_5.Image = alarm_4.Image;
                        tbAlarmTime5.Text = tbAlarmTime4.Text;
                        tbAlarmType5.Text = tbAlarmType4.Text;
                        tbAlarmCamera5.Text = tbAlarmCamera4.Text;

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

                        var alarms = ConfigSetViewModel.Instance.AlarmsList[realAlarmCount - 1];
                        lastAlarm = alarms;
                        LocalLog.LogInfo("显示报警", "base64长度=" + alarms.Image.Length, ConfigSetViewModel.Instance.AlarmsList.Count.ToString());
                        // Image holds a base64 picture; when it is empty, the file named by
                        // Picture is loaded instead. If decoding returns null, slot 1 keeps the
                        // picture already copied into slot 2, and no boxes are drawn.
                        var bit = alarms.Image.Length > 0 ? PictureProcess.decodeBase64ToImage(alarms.Image) : new Bitmap(alarms.Picture);

                        #region 报警图片增加边框
                        if (bit != null)
                        {
                            alarm_1.Image = bit;
                            Pen pen = new Pen(System.Drawing.Color.Red, 3);
                            Graphics gs = Graphics.FromImage(alarm_1.Image);
                            LocalLog.LogInfo("显示报警", "alarms.Type=" + alarms.Type, ConfigSetViewModel.Instance.AlarmsList.Count.ToString());
                            // Alarms of Type "ZA" carry their boxes in Message as a
                            // RealAlarmDataZA object with a total count. Every other Type reads a
                            // JSON list of BoxesItem from Boxes.
                            var data = alarms.Boxes;
                            if (alarms.Type.Equals("ZA"))
                            {
                                var datas = JsonConvert.DeserializeObject<RealAlarmDataZA>(alarms.Message);
                                for (int i = 0; i < datas.total; i++)
                                {
                                    // Box coordinates are fractions of the picture size. For
                                    // example, x = 0.25 and w = 0.5 on a 640 px wide picture give
                                    // a rectangle from 160 px to 480 px.
                                    Rectangle rect = new Rectangle((int)(datas.data[i].x * alarm_1.Image.Width), (int)(datas.data[i].y * alarm_1.Image.Height), (int)(datas.data[i].w * alarm_1.Image.Width), (int)(datas.data[i].h * alarm_1.Image.Height));

                                    gs.DrawRectangle(pen, rect);
                                }
                            }
                            else
                            {
                                var rects = JsonConvert.DeserializeObject<List<BoxesItem>>(data);
                                // A Boxes string that deserializes to null, such as the JSON
                                // literal null, draws no rectangles.
                                if (rects != null)
                                {
                                    foreach (var rect in rects)
                                    {
                                        Rectangle rect2 = new Rectangle((int)(rect.x * alarm_1.Image.Width), (int)(rect.y * alarm_1.Image.Height), (int)(rect.w * alarm_1.Image.Width), (int)(rect.h * alarm_1.Image.Height));

                                        gs.DrawRectangle(pen, rect2);
                                    }
                                }
                            }
                        }
                        #endregion

                        LocalLog.LogInfo("报警时间=" + alarms.Time, "报警图片长度=" + alarms.Image.Length, "报警设备=" + alarms.Camera + ":" + alarms.AlarmDesc);
                        // Substring(5) drops the first five characters of the time. A time of five
                        // characters or fewer shows an empty label instead of throwing.
                        tbAlarmTime1.Text = alarms.Time.Length > 5 ? alarms.Time.Substring(5) : "";
                        tbAlarmType1.Text = alarms.AlarmDesc;
                        tbAlarmCamera1.Text = alarms.Camera;
                        // The description is spoken for every new alarm, including hold alarms,
                        // before the early return below.
                        Voice.Speaking(alarms.AlarmDesc);
                        // Hold alarms, matched in any letter case, leave pane 3 alone. This return
                        // leaves the whole lambda, so the trimming loop at its end is skipped this
                        // time and runs on a later call.
                        if (alarms.AlarmType.ToLower().Equals("hold")) return;
                        string newIp = alarms.Camera;

                        // CameraList is searched only when the alarm comes from a camera other
                        // than the current AlarmCamera. Replacing AlarmCamera gives the 10-second
                        // thread in PlayVideo a new Ip, and that thread then plays it in pane 3.
                        // An Ip not found in CameraList leaves AlarmCamera unchanged.
                        if (ConfigSetViewModel.Instance.AlarmCamera == null || !ConfigSetViewModel.Instance.AlarmCamera.Ip.Equals(newIp))
                        {
                            foreach (var cam in ConfigSetViewModel.Instance.CameraList)
                            {
                                if (cam.Ip.Equals(newIp))
                                {
                                    ConfigSetViewModel.Instance.AlarmCamera = cam;
                                    ConfigSetViewModel.Instance.AlarmCamera.IsPlay = false;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.IO.LocalLog.LogError("护帮检测服务", "显示实时报警", ex.Message);
                    }
                }
                // Keeps AlarmsList at no more than 100 entries by removing the oldest from the
                // front. This runs on every call, whether or not a new alarm was shown.
                while (ConfigSetViewModel.Instance.AlarmsList.Count > 100)
                {
                    ConfigSetViewModel.Instance.AlarmsList.RemoveAt(0);
                }
            }));


        }

        //保存护帮训练样本
        private void SaveHoldSample()
        {
            // The setting is read only when the constructor calls this method, so turning
            // IsSaveSample on later has no effect on this page instance.
            if (!ConfigSetViewModel.Instance.IsSaveSample)
            {
                return;
            }

            ThreadStart ts = new ThreadStart(() =>
            {
                // currentFront starts at -1, matching the initial lastFrontHold. The first
                // non-negative index set by PlayVideo therefore triggers a sample, and after that
                // one sample is attempted per change of index.
                int currentFront = -1;
                while (isRunning)
                {
                    string savePath = "_temp.jpg";
                    DateTime sampleTime = DateTime.Now;
                    #region 保存护帮样本
                    if (lastFrontHold != currentFront)
                    {
                        currentFront = lastFrontHold;
                        // The name is
                        // sample\hold_{position}_{direction}_{FrontCamera}_{CurrentPreset[0]}_{time}.jpg.
                        // The "hh" format gives a 12-hour clock with no AM/PM marker.
                        savePath = string.Format("sample\\hold_{0}_{1}_{2}_{3}_{4}.jpg", ConfigSetViewModel.Instance.CurrentPosition, ConfigSetViewModel.Instance.CurrentDirection, ConfigSetViewModel.Instance.FrontCamera, ConfigSetViewModel.Instance.CurrentPreset[0], DateTime.Now.ToString("yyyyMMddhhmmss"));
                    }
                    else
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    #endregion

                    try
                    {
                        // If the player is not running, the thread waits a second and continues.
                        // currentFront already equals lastFrontHold by then, so no sample is taken
                        // for this index unless the index changes again.
                        if (!ucFrontHold.IsRunning)
                        {
                            Thread.Sleep(1000);
                            continue;
                        }
                        Emgu.CV.Mat mat = null;
                        // CapturePicture writes to savePath and returns the frame through mat. A
                        // null result is logged as a failed capture, and the detection branch is
                        // skipped.
                        string saveFile = ucFrontHold.CapturePicture(savePath, out mat);
                        if (saveFile != null)
                        {
                            Emgu.CV.Mat mask = new Mat();
                            // Scale 1 and offset 0 copy the frame into an 8-bit-per-channel Mat.
                            mat.ConvertTo(mask, DepthType.Cv8U, 1, 0);
                            DateTime start = DateTime.Now;
                            #region 本地检测
                            // The steps below run only when DetectType is "Local". With any other
                            // value, the only file is the one CapturePicture wrote.
                            if (ConfigSetViewModel.Instance.DetectType.Equals("Local"))
                            {
                                var outputs = new MCvObjectDetection[0];
                                //在图片上画框画字符
                                CvInvoke.Resize(mask, mask, new Size(mask.Width >> 2, mask.Height >> 2));
                                foreach (var output in outputs)
                                {
                                    if (output.Score > 0)
                                    {
                                        // The label is placed 50 px below the box's top edge.
                                        CvInvoke.PutText(mask, output.ClassId + "_" + output.Score.ToString("f2"), new Point(output.Rect.Left, output.Rect.Top + 50), FontFace.HersheyScriptComplex, 2, new MCvScalar(255, 255, 0), 5);
                                        CvInvoke.Rectangle(mask, new Rectangle(output.Rect.Left, output.Rect.Top, output.Rect.Width, output.Rect.Height), new MCvScalar(255, 255, 0), 3);
                                    }

                                }

                                //空闲时段存盘防止修改
                                if (savePath.Contains("sample"))//只把样本保存到文件
                                {
                                    //没有检测结果时按原名保存
                                    mask.Save(outputs.Length == 0 ? savePath : savePath.Replace(".jpg", "_" + (outputs[0].ClassId == 0 ? "展开" : "收起") + "_" + outputs[0].Score.ToString("f2") + ".jpg"));
                                }
                            }

                            #endregion
                        }
                        else
                        {
                            LocalLog.LogDebug("护帮检测服务", "截图失败", "");
                        }
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("护帮检测服务", "图片保存", ex.Message);
                    }
                    // The thread waits a second after each attempt, so several index changes
                    // within that second lead to a single sample of the latest index.
                    Thread.Sleep(1000);
                }
            });
            Thread thread = new Thread(ts);
            thread.IsBackground = true;
            thread.Start();
        }

        //保存样本
        void SaveLoopSample(int waitTime = 0)
        {
            // Like SaveHoldSample, it does nothing unless IsSaveSample is set, but here the
            // setting is checked on every call.
            if (!ConfigSetViewModel.Instance.IsSaveSample)
            {
                return;
            }
            // Each call starts a one-shot background thread, so the wait below does not block the
            // UI-thread lambda that calls this method.
            ThreadStart ts = new ThreadStart(() =>
            {
                // waitTime is in seconds. The loop-camera lambda passes 1, so the capture happens
                // about a second after Play was called.
                Thread.Sleep(waitTime * 1000);
                // LoopCameara is read after the wait, so the file is named after whichever camera
                // the rotation holds at that moment.
                string savePath = string.Format("sample\\sample_{0}_{1}.jpg", ConfigSetViewModel.Instance.LoopCameara.Ip, DateTime.Now.ToString("yyyyMMddhhmmss"));
                LocalLog.LogDebug("样本保存", "摄像头：" + ConfigSetViewModel.Instance.LoopCameara.Ip, "文件名：" + savePath);
                try
                {
                    // A stopped pane 2 writes no file; this check is made only after the wait.
                    if (!ucVideoPlayer2.IsRunning)
                    {
                        LocalLog.LogDebug("样本保存", "播放器状态", ucVideoPlayer2.IsRunning.ToString());
                        return;
                    }
                    Emgu.CV.Mat mat = null;
                    string saveFile = ucVideoPlayer2.CapturePicture(savePath, out mat);
                    if (saveFile == null)
                    {
                        LocalLog.LogDebug("样本保存", "截图失败", "");
                    }
                }
                catch (Exception ex)
                {
                    LocalLog.LogError("样本保存服务", "图片保存", ex.Message);
                }
            });
            Thread thread = new Thread(ts);
            thread.IsBackground = true;
            thread.Start();
        }


        //播放视频
        void PlayVideo()
        {
            //播放前护帮
            if (ConfigSetViewModel.Instance.FrontNum >= 0)
            {
                // PlayVideo is called from Page_Loaded. Besides the front hold, it starts three
                // more background threads, one each for pane 3, pane 1 and pane 2.
                Camera fcamera = null;
                try
                {
                    // An index past the end of HoldCameras throws here. The catch logs it and the
                    // front hold stays blank, but lastFrontHold is still set below.
                    fcamera = ConfigSetViewModel.Instance.HoldCameras[ConfigSetViewModel.Instance.FrontNum];
                    // The stream that plays is the CameraList entry sharing the hold camera's Ip,
                    // not the HoldCameras entry itself.
                    Camera newCam = ConfigSetViewModel.Instance.CameraList.Where(a => a.Ip.Equals(fcamera.Ip)).FirstOrDefault();
                    // Without a matching camera only the front hold stays blank; the back hold,
                    // alarm, head/tail and loop threads below are still started.
                    if (newCam != null)
                    {
                        LocalLog.LogDebug("播放前护帮摄像头", "Ip=" + newCam.Ip, "");
                        ucFrontHold.Play(newCam);
                    }
                }
                catch (Exception ex)
                {
                    // fcamera is null when FrontNum is past the end of HoldCameras.
                    LocalLog.LogError("视频重新导入", "前护帮视频出错" + fcamera?.StreamType + fcamera?.Url, ex.Message);
                }
                // This is recorded even when playing failed. It wakes the SaveHoldSample thread,
                // and ChangeVideoPlay will not retry this index until FrontNum changes.
                lastFrontHold = ConfigSetViewModel.Instance.FrontNum;
            }

            #region 后护帮播放
            lastTrace[0] = ConfigSetViewModel.Instance.CurrentTrace[0];
            lastTrace[1] = ConfigSetViewModel.Instance.CurrentTrace[1];
            lastTrace[2] = ConfigSetViewModel.Instance.CurrentTrace[2];
            lastTrace[3] = ConfigSetViewModel.Instance.CurrentTrace[3];
            lastPreset[0] = ConfigSetViewModel.Instance.CurrentPreset[0];
            lastPreset[1] = ConfigSetViewModel.Instance.CurrentPreset[1];
            lastPreset[2] = ConfigSetViewModel.Instance.CurrentPreset[2];
            lastPreset[3] = ConfigSetViewModel.Instance.CurrentPreset[3];
            #endregion

            // A negative BackNum leaves lastBackHold at its previous value, -1 on the first call.
            if (ConfigSetViewModel.Instance.BackNum >= 0)
            {
                lastBackHold = ConfigSetViewModel.Instance.BackNum;
            }

            #region 报警备份播放
            try
            {
                // Picks the CameraList entry whose Ip matches AlarmCameraIp as pane 3's first
                // camera. With no match, AlarmCamera keeps whatever it held before.
                foreach (var camera in ConfigSetViewModel.Instance.CameraList)
                {
                    if (camera.Ip.Equals(ConfigSetViewModel.Instance.AlarmCameraIp))
                    {
                        ConfigSetViewModel.Instance.AlarmCamera = camera;
                        ConfigSetViewModel.Instance.AlarmCamera.IsPlay = false;
                        break;
                    }
                }
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    // oldIp starts as that camera's Ip, but state starts at 5, which is neither 1
                    // nor 3, so the first pass still calls Play.
                    string oldIp = ConfigSetViewModel.Instance.AlarmCamera == null ? "" : ConfigSetViewModel.Instance.AlarmCamera.Ip;
                    int state = 5;//播放状态  1成功，2准备播放，3播放成功准备预位，4预位完成，9多视频安全播放特征点，0失败
                    // This loop rechecks the alarm camera every 10 seconds until the page clears
                    // isRunning.
                    while (isRunning)
                    {
                        // With a null AlarmCamera the thread just waits out the 10 seconds and
                        // checks again.
                        if (ConfigSetViewModel.Instance.AlarmCamera != null)
                        {
                            #region 画面切换
                            // state and oldIp are only touched inside this lambda, so although
                            // they are declared on the background thread they are used on the UI
                            // thread.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (Action)(() =>
                            {
                                var tmp = ConfigSetViewModel.Instance.AlarmCamera;
                                // Play is skipped only while the last call succeeded and the Ip is
                                // unchanged. A failed Play (state 5) or a new Ip from
                                // CheckRealAlarm leads to a new attempt on the next 10-second
                                // pass.
                                if ((state == 1 || state == 3) && oldIp.Equals(tmp.Ip)) //播放正常则调过
                                {

                                }
                                else
                                {
                                    // This sleep runs inside the dispatcher lambda, so it holds
                                    // the UI thread for 100 ms.
                                    Thread.Sleep(100);
                                    state = ucVideoPlayer3.Play(tmp) ? 1 : 5;
                                    oldIp = tmp.Ip;
                                }
                            }));
                            #endregion
                        }
                        Thread.Sleep(10 * 1000);
                    }
                }));
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                LocalLog.LogError("打开视频出错", "报警视频", ex.Message);
            }
            #endregion

            #region 机头机尾
            ThreadStart ts = new ThreadStart(() =>
            {
                // Starting true means the head camera is shown first when both ends are
                // configured.
                bool isHead = true;
                while (isRunning)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (Action)(() =>
                    {
                        try
                        {
                            lock (headLock)
                            {
                                // If either end is missing, neither is played and the label shows
                                // 无配置信息. The alternation continues regardless.
                                if (ConfigSetViewModel.Instance.HeadCamera == null || ConfigSetViewModel.Instance.TailCamera == null)
                                {
                                    tbVideo2.Text = "无配置信息";
                                }
                                else
                                {
                                    if (isHead)
                                    {
                                        ConfigSetViewModel.Instance.HeadTailCamera = ConfigSetViewModel.Instance.HeadCamera;
                                        tbVideo2.Text = "机头";
                                    }
                                    else
                                    {
                                        ConfigSetViewModel.Instance.HeadTailCamera = ConfigSetViewModel.Instance.TailCamera;
                                        tbVideo2.Text = "机尾";
                                    }

                                    // A camera that is not Valid is skipped for this turn. Pane 1
                                    // keeps showing the previous camera while the label already
                                    // names the other end.
                                    if (ConfigSetViewModel.Instance.HeadTailCamera.Status == (int)CameraStatus.Valid)
                                    {
                                        ucVideoPlayer1.Play(ConfigSetViewModel.Instance.HeadTailCamera);
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Core.IO.LocalLog.LogError("机头机尾视频出错", tbVideo2.Text, ex.Message);
                        }
                    }));
                    // Flipping the flag here, outside the lambda, alternates head and tail once
                    // per VideoInterval1 seconds.
                    isHead = !isHead;

                    // The interval is re-read on every pass, so a changed setting applies from the
                    // next wait. A value of 0 gives Sleep(0), and passes then follow without
                    // delay.
                    Thread.Sleep(ConfigSetViewModel.Instance.VideoInterval1 * 1000);
                }
            });
            Thread thread0 = new Thread(ts);
            thread0.IsBackground = true;
            thread0.Start();
            #endregion

            #region 显示轮询信息
            ThreadStart tsLoop = new ThreadStart(() =>
            {
                // Index into CameraList of the camera to show. It is incremented on this thread
                // after queuing and read inside the queued lambda.
                int order = 0;
                while (isRunning)
                {
                    int ret = 5;
                    try
                    {
                        // While paused, order still advances every interval, so resuming continues
                        // at a later camera rather than where the rotation stopped.
                        if (isLoop)
                        {
                            lock (loopLock)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (Action)(() =>
                                {
                                    // The wrap writes the same captured variable the thread
                                    // increments, so once order reaches CameraList.Count the
                                    // rotation starts again from the front of the list.
                                    if (order >= ConfigSetViewModel.Instance.CameraList.Count)
                                    {
                                        order = 0;
                                    }
                                    // An empty CameraList makes LoopCameara null and leaves pane 2
                                    // untouched.
                                    ConfigSetViewModel.Instance.LoopCameara = ConfigSetViewModel.Instance.CameraList.Count > 0 ? ConfigSetViewModel.Instance.CameraList[order] : null;
                                    if (ConfigSetViewModel.Instance.LoopCameara != null)
                                    {
                                        // Only Valid cameras are played and sampled. Any other
                                        // camera shows 通信故障, and pane 2 is not switched to it.
                                        if (ConfigSetViewModel.Instance.LoopCameara.Status == (int)CameraStatus.Valid)
                                        {
                                            ucVideoPlayer2.SetPlayState("");
                                            ucVideoPlayer2.Play(ConfigSetViewModel.Instance.LoopCameara);
                                            ret = 1;
                                            // Starts a one-shot capture of pane 2 about a second
                                            // later, if IsSaveSample is set.
                                            SaveLoopSample(1); //轮询播放样本保存
                                        }
                                        else
                                        {
                                            ucVideoPlayer2.SetPlayState("通信故障");

                                        }
                                    }
                                }));

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("轮循视频出错", order + "/" + ConfigSetViewModel.Instance.CameraList.Count, ex.Message);
                    }
                    order++;
                    // Each camera stays for VideoInterval2 seconds, re-read on every pass.
                    Thread.Sleep(ConfigSetViewModel.Instance.VideoInterval2 * 1000);
                }
            });
            Thread thread1 = new Thread(tsLoop);
            thread1.IsBackground = true;
            thread1.Start();

            #endregion
        }

        /// <summary>
        /// Runs when the page's Loaded event fires. The players' ActualWidth and ActualHeight are
        /// stored before PlayVideo starts its threads, and every Loaded event starts another set of
        /// them.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ImageBrush ib = new ImageBrush();
            // One ImageBrush instance is shared as the background of all six menu grids.
            ib.ImageSource = new BitmapImage(new Uri("config/button1.jpg", UriKind.Relative));
            ib.Stretch = Stretch.Fill;//使用整个容器
            gridConfig.Background = ib;
            gridWarningQuery.Background = ib;
            gridStop.Background = ib;
            gridShowType.Background = ib;
            gridFlush.Background = ib;
            gridDeviceAdmin.Background = ib;
            ConfigSetViewModel.Instance.FrontHoldVideoWidth = ucFrontHold.ActualWidth;
            ConfigSetViewModel.Instance.FrontHoldVideoHeight = ucFrontHold.ActualHeight;
            ConfigSetViewModel.Instance.AlarmVideoWidth = ucVideoPlayer1.ActualWidth;
            ConfigSetViewModel.Instance.AlarmVideoHeight = ucVideoPlayer1.ActualHeight;
            PlayVideo();
        }

        //变换视频播放
        void ChangeVideoPlay()
        {
            #region 视频播放开始
            {
                //首次播放或监控参数改变播放
                // A FrontNum outside HoldCameras (-1 when there is no front hold) plays nothing.
                if (lastFrontHold != ConfigSetViewModel.Instance.FrontNum && ConfigSetViewModel.Instance.FrontNum >= 0 && ConfigSetViewModel.Instance.FrontNum < ConfigSetViewModel.Instance.HoldCameras.Count)
                {
                    // Called from the watch thread's lambda on the UI thread when position or
                    // direction changed. It plays the front hold only when FrontNum moved to a new
                    // index inside HoldCameras.
                    var fcamera = ConfigSetViewModel.Instance.HoldCameras[ConfigSetViewModel.Instance.FrontNum];
                    try
                    {
                        // As in PlayVideo, the camera that plays is the CameraList entry with the
                        // hold camera's Ip.
                        Camera newCam = ConfigSetViewModel.Instance.CameraList.Where(a => a.Ip.Equals(fcamera.Ip)).FirstOrDefault();
                        if (newCam == null)
                        {
                            ucFrontHold.SetPlayState("视频不存在");
                            // This return leaves the whole method: lastFrontHold is not updated
                            // and the back-hold bookkeeping below is skipped. The next change of
                            // position or direction therefore tries again.
                            return;
                        }
                        LocalLog.LogDebug("护帮检测服务", "播放前护帮视频:" + newCam.StreamType, newCam.Ip);
                        ucFrontHold.Play(newCam);
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("护帮检测服务", "前护帮视频出错" + fcamera.StreamType + fcamera.Url, ex.Message);
                    }
                    try
                    {
                        if (ConfigSetViewModel.Instance.IsAutoPreset)
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("护帮检测服务", "前护帮监控转向", ex.Message);
                    }
                    // Set once the lookup succeeded, even if Play threw. That moves the
                    // SaveHoldSample thread on to a new sample.
                    lastFrontHold = ConfigSetViewModel.Instance.FrontNum;
                }
            }
            #endregion
            #region 后护帮播放
            {
                lastTrace[0] = ConfigSetViewModel.Instance.CurrentTrace[0];
                lastTrace[1] = ConfigSetViewModel.Instance.CurrentTrace[1];
                lastTrace[2] = ConfigSetViewModel.Instance.CurrentTrace[2];
                lastTrace[3] = ConfigSetViewModel.Instance.CurrentTrace[3];
                lastPreset[0] = ConfigSetViewModel.Instance.CurrentPreset[0];
                lastPreset[1] = ConfigSetViewModel.Instance.CurrentPreset[1];
                lastPreset[2] = ConfigSetViewModel.Instance.CurrentPreset[2];
                lastPreset[3] = ConfigSetViewModel.Instance.CurrentPreset[3];
            }
            //后护帮不进行播放
            if (lastBackHold != ConfigSetViewModel.Instance.BackNum)
            {
                // BackNum is -1 when there is no back hold.
                var fcamera = ConfigSetViewModel.Instance.BackNum >= 0 && ConfigSetViewModel.Instance.BackNum < ConfigSetViewModel.Instance.HoldCameras.Count ? ConfigSetViewModel.Instance.HoldCameras[ConfigSetViewModel.Instance.BackNum] : null;
                try
                {

                }
                catch (Exception ex)
                {
                    LocalLog.LogError("护帮检测服务", "后护帮监控转向", ex.Message);
                }
                lastBackHold = ConfigSetViewModel.Instance.BackNum;
            }
            #endregion
        }

        /// <summary>
        /// One handler serves every menu grid and dispatches on the grid's Name; a sender that is
        /// not a Grid is ignored. The navigating cases find the hosting Frame, save settings, stop
        /// the hold server and all players, and clear isRunning so this page's loops stop at their
        /// next check.
        /// </summary>
        private void Menu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid)
            {
                Grid grid = sender as Grid;


                switch (grid.Name)
                {
                    case "gridConfig":
                        {
                            Frame pageFrame = null;
                            DependencyObject parent = VisualTreeHelper.GetParent(this);
                            // Walks up the visual tree and stops at the first ancestor that is a
                            // Frame; if none is found, pageFrame stays null.
                            while (parent != null && pageFrame == null)
                            {
                                pageFrame = parent as Frame;
                                parent = VisualTreeHelper.GetParent(parent);
                            }
                            SetParam.ConfigSetSave();
                            Init.StopHoldServer();
                            CloseAllVideo(true); //停止视频播放
                            LogLogic.AddOperatorLog("用户操作", "系统设置", "系统设置");
                            pageFrame.Navigate(new Uri("/View/ConfigSet.xaml", UriKind.Relative));
                        }
                        break;
                    // Leads to the same WarningAdmin page as gridWarningQuery, but with a
                    // different operator-log entry.
                    case "gridDataQuery":
                        {
                            Frame pageFrame = null;
                            DependencyObject parent = VisualTreeHelper.GetParent(this);
                            while (parent != null && pageFrame == null)
                            {
                                pageFrame = parent as Frame;
                                parent = VisualTreeHelper.GetParent(parent);
                            }
                            SetParam.ConfigSetSave();
                            Init.StopHoldServer();
                            CloseAllVideo(true); //停止视频播放
                            LogLogic.AddOperatorLog("用户操作", "数据查询", "数据查询");
                            pageFrame.Navigate(new Uri("/View/WarningAdmin.xaml", UriKind.Relative));
                        }
                        break;
                    case "gridWarningQuery":
                        {
                            Frame pageFrame = null;
                            DependencyObject parent = VisualTreeHelper.GetParent(this);
                            while (parent != null && pageFrame == null)
                            {
                                pageFrame = parent as Frame;
                                parent = VisualTreeHelper.GetParent(parent);
                            }
                            SetParam.ConfigSetSave();
                            CloseAllVideo(true); //停止视频播放
                            Init.StopHoldServer();
                            LogLogic.AddOperatorLog("用户操作", "数据查询", "报警查询");
                            // This case sets Frame.Source instead of calling Navigate, and it
                            // stops the players before the hold server, the reverse of the other
                            // navigating cases.
                            pageFrame.Source = new Uri("/View/WarningAdmin.xaml", UriKind.Relative);
                        }
                        break;
                    case "gridStop":
                        // Toggles the data sender: it is stopped when isRunning reports it
                        // running, and otherwise started on LocalPort. The page's own video
                        // threads are not affected.
                        if (ConfigSetViewModel.Instance.DataSenderServer.isRunning)
                        {
                            ConfigSetViewModel.Instance.DataSenderServer.Stop();
                            LogLogic.AddOperatorLog("用户操作", "服务管理", "停止服务");
                            ConfigSetViewModel.Instance.ShownDataSendMsg("服务已经停止！", 100);
                        }
                        else
                        {
                            LogLogic.AddOperatorLog("用户操作", "服务管理", "启动服务");
                            ConfigSetViewModel.Instance.DataSenderServer.Start(ConfigSetViewModel.Instance.LocalPort);
                            ConfigSetViewModel.Instance.ShownDataSendMsg("服务已经启动...", 100);
                        }
                        break;
                    case "gridKeyboard":
                        break;
                    case "gridDeviceAdmin":
                        {
                            Frame pageFrame = null;
                            DependencyObject parent = VisualTreeHelper.GetParent(this);
                            while (parent != null && pageFrame == null)
                            {
                                pageFrame = parent as Frame;
                                parent = VisualTreeHelper.GetParent(parent);
                            }
                            SetParam.ConfigSetSave();
                            Init.StopHoldServer();
                            CloseAllVideo(true); //停止视频播放
                            LogLogic.AddOperatorLog("用户操作", "设备管理", "摄像头管理");
                            pageFrame.Navigate(new Uri("/View/CameraAdmin.xaml", UriKind.Relative));
                        }
                        break;
                    case "gridShowType":
                        if (gridLog.Visibility == Visibility.Visible)
                        {
                            gridLog.Visibility = Visibility.Hidden;
                            gridVideo.Visibility = Visibility.Visible;
                            tbShowSwitch.Text = "显示日志";
                            ConfigSetViewModel.Instance.IsTopmost = true;
                        }
                        else
                        {
                            gridLog.Visibility = Visibility.Visible;
                            gridVideo.Visibility = Visibility.Hidden;
                            tbShowSwitch.Text = "显示视频";
                            ConfigSetViewModel.Instance.IsTopmost = false;
                        }
                        break;
                    case "gridFlush":
                        // Only stops the players; isRunning stays true. Panes 1 and 2 are played
                        // again on the next head/tail or loop pass. Pane 3 restarts only after its
                        // 10-second check sees a new Ip, and the front hold only when
                        // ChangeVideoPlay finds a new FrontNum.
                        ucFrontHold.Stop();
                        ucVideoPlayer1.Stop();
                        ucVideoPlayer2.Stop();
                        ucVideoPlayer3.Stop();
                        break;
                    case "gridClose":
                        popupAlarmPicture.IsOpen = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Scrolls the strip one step toward newer alarms. Slots 2 to 4 take the contents of the
        /// slot above, slot 1 is redrawn from AlarmsList, and slot 5 is left as it was.
        /// </summary>
        void ShowUp()
        {
            try
            {
                realAlarmCount = ConfigSetViewModel.Instance.AlarmsList.Count;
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


                // The index is computed before PolyUp lowers the position. With 10 alarms and
                // position 1 it is 10 - 1 = 9, the newest entry.
                var alarms = ConfigSetViewModel.Instance.AlarmsList[realAlarmCount - currentAlarmPosition];
                // Unlike CheckRealAlarm, only the base64 Image is used here, with no fallback to
                // the Picture file.
                Bitmap bit = PictureProcess.decodeBase64ToImage(alarms.Image);
                if (bit != null)
                {
                    alarm_1.Image = bit;
                    Pen pen = new Pen(System.Drawing.Color.Red, 3);
                    Graphics gs = Graphics.FromImage(alarm_1.Image);
                    var data = alarms.Boxes;
                    // "hold" alarms read a BoxesItem list from Boxes. Other alarms whose Boxes
                    // text contains "name" read an AlarmBoxes list, and the rest read the
                    // RealAlarmDataZA object in Message. This comparison is case-sensitive, unlike
                    // the ToLower check in CheckRealAlarm.
                    if (alarms.AlarmType.Equals("hold"))
                    {
                        var rects = JsonConvert.DeserializeObject<List<BoxesItem>>(data);
                        foreach (var rect in rects)
                        {
                            Rectangle rect2 = new Rectangle((int)(rect.x * alarm_1.Image.Width), (int)(rect.y * alarm_1.Image.Height), (int)(rect.w * alarm_1.Image.Width), (int)(rect.h * alarm_1.Image.Height));
                            gs.DrawRectangle(pen, rect2);
                        }
                    }
                    else
                    {
                        if (data.Contains("name"))
                        {
                            var rects = JsonConvert.DeserializeObject<List<AlarmBoxes>>(data);
                            foreach (var rect in rects)
                            {
                                Rectangle rect2 = new Rectangle((int)(rect.x * alarm_1.Image.Width), (int)(rect.y * alarm_1.Image.Height), (int)(rect.w * alarm_1.Image.Width), (int)(rect.h * alarm_1.Image.Height));
                                gs.DrawRectangle(pen, rect2);
                            }
                        }
                        else
                        {
                            var datas = JsonConvert.DeserializeObject<RealAlarmDataZA>(alarms.Message);
                            for (int i = 0; i < datas.total; i++)
                            {
                                Rectangle rect = new Rectangle((int)(datas.data[i].x * alarm_1.Image.Width), (int)(datas.data[i].y * alarm_1.Image.Height), (int)(datas.data[i].w * alarm_1.Image.Width), (int)(datas.data[i].h * alarm_1.Image.Height));

                                gs.DrawRectangle(pen, rect);
                            }
                        }
                    }

                }

                tbAlarmTime1.Text = alarms.Time.Substring(5);
                tbAlarmType1.Text = alarms.AlarmDesc;
                tbAlarmCamera1.Text = alarms.Camera;

            }
            catch (Exception ex)
            {
                LocalLog.LogError("护帮检测服务出错", "报警上翻", ex.Message);
            }
        }
        /// <summary>
        /// Scrolls one step toward older alarms. Slots 1 to 3 take the contents of the slot below,
        /// slot 4 is redrawn from an older entry, and slot 5 is not changed.
        /// </summary>
        void ShowDown()
        {
            try
            {
                realAlarmCount = ConfigSetViewModel.Instance.AlarmsList.Count;
                alarm_1.Image = alarm_2.Image;
                tbAlarmTime1.Text = tbAlarmTime2.Text;
                tbAlarmType1.Text = tbAlarmType2.Text;
                tbAlarmCamera1.Text = tbAlarmCamera2.Text;

                alarm_2.Image = alarm_3.Image;
                tbAlarmTime2.Text = tbAlarmTime3.Text;
                tbAlarmType2.Text = tbAlarmType3.Text;
                tbAlarmCamera2.Text = tbAlarmCamera3.Text;

                alarm_3.Image = alarm_4.Image;
                tbAlarmTime3.Text = tbAlarmTime4.Text;
                tbAlarmType3.Text = tbAlarmType4.Text;
                tbAlarmCamera3.Text = tbAlarmCamera4.Text;

                // The older entry that comes into the bottom slot 4 is taken at Count -
                // currentAlarmPosition - 5, before the position is incremented. With 10 alarms and
                // position 0, index 5 is shown.
                var alarms = ConfigSetViewModel.Instance.AlarmsList[realAlarmCount - currentAlarmPosition - 5];
                Bitmap bit = PictureProcess.decodeBase64ToImage(alarms.Image);
                if (bit != null)
                {
                    alarm_4.Image = bit;
                    Pen pen = new Pen(System.Drawing.Color.Red, 3);
                    Graphics gs = Graphics.FromImage(alarm_4.Image);
                    var data = alarms.Boxes;
                    // Boxes are chosen by the same rules as in ShowUp, but drawn onto slot 4.
                    if (alarms.AlarmType.Equals("hold"))
                    {
                        var rects = JsonConvert.DeserializeObject<List<BoxesItem>>(data);
                        foreach (var rect in rects)
                        {
                            Rectangle rect2 = new Rectangle((int)(rect.x * alarm_4.Image.Width), (int)(rect.y * alarm_4.Image.Height), (int)(rect.w * alarm_4.Image.Width), (int)(rect.h * alarm_4.Image.Height));
                            gs.DrawRectangle(pen, rect2);
                        }
                    }
                    else
                    {
                        if (data.Contains("name"))
                        {
                            var rects = JsonConvert.DeserializeObject<List<AlarmBoxes>>(data);
                            foreach (var rect in rects)
                            {
                                Rectangle rect2 = new Rectangle((int)(rect.x * alarm_4.Image.Width), (int)(rect.y * alarm_4.Image.Height), (int)(rect.w * alarm_4.Image.Width), (int)(rect.h * alarm_4.Image.Height));
                                gs.DrawRectangle(pen, rect2);
                            }
                        }
                        else
                        {
                            var datas = JsonConvert.DeserializeObject<RealAlarmDataZA>(alarms.Message);
                            for (int i = 0; i < datas.total; i++)
                            {
                                Rectangle rect = new Rectangle((int)(datas.data[i].x * alarm_4.Image.Width), (int)(datas.data[i].y * alarm_4.Image.Height), (int)(datas.data[i].w * alarm_4.Image.Width), (int)(datas.data[i].h * alarm_4.Image.Height));

                                gs.DrawRectangle(pen, rect);
                            }
                        }
                    }

                }

                tbAlarmTime4.Text = alarms.Time.Substring(5);
                tbAlarmType4.Text = alarms.AlarmDesc;
                tbAlarmCamera4.Text = alarms.Camera;

            }
            catch (Exception ex)
            {
                LocalLog.LogError("护帮检测服务出错", "报警上翻", ex.Message);
            }
        }

        /// <summary>
        /// 关闭所有视频
        /// </summary>
        private void CloseAllVideo(bool isExit = false)
        {
            // Stops all four players whatever isExit is.
            ucFrontHold.Stop();

            ucVideoPlayer1.Stop();
            ucVideoPlayer2.Stop();
            ucVideoPlayer3.Stop();
            // With isExit true, every background loop ends at its next check. With the default
            // false the flag is set true, but no thread is restarted here.
            isRunning = !isExit;
        }

        private void popupAlarm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            popupAlarmPicture.IsOpen = false;
        }

        /// <summary>
        /// Forwards the same flag to all four players.
        /// </summary>
        public void PopupShow(bool isShow)
        {
            ucFrontHold.PopupShow(isShow);
            ucVideoPlayer1.PopupShow(isShow);
            ucVideoPlayer2.PopupShow(isShow);
            ucVideoPlayer3.PopupShow(isShow);
        }

        /// <summary>
        /// Each AlarmPicN handler shows its slot's current picture in the popup. It does nothing
        /// for an empty slot or for a sender that is not a WinForms PictureBox. The popup is given
        /// the same Bitmap object as the slot.
        /// </summary>
        private void AlarmPic1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var pic = sender as System.Windows.Forms.PictureBox;
            if (pic == null || alarm_1.Image == null)
            {
                return;
            }
            alarmPic.Image = alarm_1.Image;
            popupAlarmPicture.IsOpen = true;
        }
        private void AlarmPic2_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var pic = sender as System.Windows.Forms.PictureBox;
            if (pic == null || alarm_2.Image == null)
            {
                return;
            }
            alarmPic.Image = alarm_2.Image;
            popupAlarmPicture.IsOpen = true;
        }
        private void AlarmPic3_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var pic = sender as System.Windows.Forms.PictureBox;
            if (pic == null || alarm_3.Image == null)
            {
                return;
            }
            alarmPic.Image = alarm_3.Image;
            popupAlarmPicture.IsOpen = true;
        }
        private void AlarmPic4_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var pic = sender as System.Windows.Forms.PictureBox;
            if (pic == null || alarm_4.Image == null)
            {
                return;
            }
            alarmPic.Image = alarm_4.Image;
            popupAlarmPicture.IsOpen = true;
        }
        private void AlarmPic5_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var pic = sender as System.Windows.Forms.PictureBox;
            if (pic == null || alarm_5.Image == null)
            {
                return;
            }
            alarmPic.Image = alarm_5.Image;
            popupAlarmPicture.IsOpen = true;
        }

        /// <summary>
        /// Steps up only while the strip is scrolled down. ShowUp reads the position before the
        /// decrement.
        /// </summary>
        private void PolyUp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (currentAlarmPosition >= 1)
            {
                ShowUp();
                currentAlarmPosition--;
            }
        }
        /// <summary>
        /// Steps down while more than four entries lie past the current position. With 10 alarms
        /// the position can rise from 0 to 6, and the last step, from 5 to 6, draws index 10 - 5 -
        /// 5 = 0 into slot 4.
        /// </summary>
        private void PolyDown_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (currentAlarmPosition < ConfigSetViewModel.Instance.AlarmsList.Count - 4)
            {
                ShowDown();
                currentAlarmPosition++;
            }
        }

        /// <summary>
        /// The arrow is highlighted on hover and gets its resting colour back on leave; the down
        /// arrow does the same.
        /// </summary>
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
        /// Pauses or resumes the loop-camera rotation. The label shows &gt;&gt;&gt; while the
        /// rotation runs and ... while it is paused.
        /// </summary>
        private void Loop_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isLoop = !isLoop;
            if (isLoop)
            {
                tbLoop.Text = ">>>";
            }
            else
            {
                tbLoop.Text = "...";
            }
        }
        private void Page_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        private void Page_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        private void ucFrontHold_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Each save button captures its own pane into ./sampel, naming the file with the pane
        /// number, the camera assigned to that pane (HeadTailCamera, LoopCameara or AlarmCamera)
        /// and a 12-hour timestamp. The returned Mat is not used.
        /// </summary>
        private void SavePicture_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                Mat mat;
                switch (btn.Name)
                {
                    case "btSave1":
                        ucVideoPlayer1.CapturePicture("./sampel/play1_" + ConfigSetViewModel.Instance.HeadTailCamera.Ip + "_" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".jpg", out mat);
                        break;
                    case "btSave2":
                        ucVideoPlayer2.CapturePicture("./sampel/play2_" + ConfigSetViewModel.Instance.LoopCameara.Ip + "_" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".jpg", out mat);
                        break;
                    case "btSave3":
                        ucVideoPlayer3.CapturePicture("./sampel/play3_" + ConfigSetViewModel.Instance.AlarmCamera.Ip + "_" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".jpg", out mat);
                        break;
                    default:
                        break;
                }
            }
        }
    }


}
