/*
 * Hosts a video tile whose overlay popup shows detection boxes taken from shared lists in
 * ConfigSetViewModel. The Id dependency property names the tile. DrawRectStart sets it and uses it
 * to pick which list to poll, and Control_SizeChanged uses it to choose which size fields it
 * writes back. Background threads with no exit do the periodic work. One, started in the
 * constructor, counts idle seconds for the status text. One more starts per DrawRectStart call and
 * refreshes the overlay through the dispatcher every 50 ms. Clicks on the inner grid are passed to
 * subscribers through Mouse_Click.
 */
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using Core.IO;
using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TextBox = System.Windows.Controls.TextBox;
using Label = System.Windows.Controls.Label;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;

namespace AiVideoSystem.Controller
{
    /// <summary>
    /// ucPictureBox.xaml 的交互逻辑
    /// 视频播放窗口
    /// </summary>
    public partial class ucPictureBox : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Tile name. DrawRectStart matches it case-insensitively, but Control_SizeChanged compares
        /// it exactly with "FrontHold".
        /// </summary>
        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
        public static readonly DependencyProperty IdProperty =
             DependencyProperty.Register("Id", typeof(string), typeof(ucPictureBox), new PropertyMetadata(null));

        /// <summary>
        /// 播放状态文字
        /// </summary>
        public string State
        {
            // Reads and writes the status TextBlock directly, so it must be used on the UI thread.
            get { return tbState.Text; }
            set { tbState.Text = value; }
        }

        //自定义事件 ------------------
        public event EventHandler Mouse_Click;

        //当前播放类型、视频流地址
        private string PlayType = "SDK";
        private string PlayName = String.Empty;
        //空闲时间
        private int IdleTime = 0;

        /// <summary>
        /// 播放状态
        /// </summary>
        public bool IsRunning = false;
        /// <summary>
        /// Popup open state saved by PopupShow(false) and restored by PopupShow(true); starts
        /// false.
        /// </summary>
        bool lastShow = false;

        /// <summary>
        /// 构造函数 
        /// </summary>
        public ucPictureBox()
        {
            InitializeComponent();
            // Opens the overlay at once; a DrawRectStart loop later opens or closes it depending
            // on the boxes.
            popup.IsOpen = true;
            // This is a background thread with no exit, so it keeps running after the control
            // unloads but does not keep the process alive. IdleTime rises by one per second and
            // is reset after more than 60 ticks while IsRunning is true, so for RTSP the replay
            // text appears about once a minute.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                while (true)
                {
                    try
                    {
                        if (IsRunning)
                        {
                            if (IdleTime > 60)
                            {
                                IdleTime = 0;
                                if (PlayType.Equals("RTSP"))
                                {
                                    Application.Current.Dispatcher.BeginInvoke(
                                        System.Windows.Threading.DispatcherPriority.SystemIdle,
                                        new Action(() =>
                                        {
                                            tbState.Text = "重新播放...";
                                        }
                                        ));
                                }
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
            }));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 1、清理
        /// </summary>
        public void Clear()
        {
            // Stops only the idle-time replay check; no thread ends here.
            IsRunning = false;

        }

        /// <summary>
        /// 2、设置播放状态
        /// </summary>
        public void SetPlayState(string state)
        {
            tbState.Text = state;
        }

        /// <summary>
        /// Picks a shared box list by name, then starts a background thread with no exit that
        /// queues a UI update every 50 ms. Unknown names get an empty private list. A null name
        /// throws in ToLower; the error is logged and items stays null, so the loop only does the
        /// periodic clearing. Each call starts one more such loop.
        /// </summary>
        public void DrawRectStart(string listName)
        {
            popup.IsOpen = true;
            Id = listName;
            int count = 0;
            List<RectangleFrame> items = null;
            try
            {
                switch (listName.ToLower())
                {

                    case "fronthold":
                        items = ConfigSetViewModel.Instance.FrontHoldList;
                        break;
                    case "backhold":
                        items = ConfigSetViewModel.Instance.BackHoldList;
                        break;
                    case "video1":
                        items = ConfigSetViewModel.Instance.AlarmPositionList1;
                        break;
                    case "video2":
                        items = ConfigSetViewModel.Instance.AlarmPositionList2;
                        break;
                    case "video3":
                        items = ConfigSetViewModel.Instance.AlarmPositionList3;
                        break;
                    default:
                        items = new List<RectangleFrame>();
                        break;

                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("视频播放控件", "以框列表:" + listName, ex.Message);
            }

            ThreadStart start = new ThreadStart(() =>
            {

                while (true)
                {
                    try
                    {
                        // Controls are touched only inside the dispatcher callback, because this
                        // loop runs off the UI thread.
                        Application.Current.Dispatcher.BeginInvoke(
                                    System.Windows.Threading.DispatcherPriority.SystemIdle,
                                    new Action(() =>
                                    {
                                        if (items != null)
                                        {

                                            // New list copies are assigned on each tick, so both
                                            // controls get a snapshot of the shared list at that
                                            // moment rather than the live list object.
                                            ResultList.ItemsSource = new List<RectangleFrame>(items);
                                            LabelItemsList.ItemsSource = new List<RectangleFrame>(items);
                                            LocalLog.LogDebug("实时画框:" + listName, "框的数量=" + ResultList.Items.Count.ToString(), "listName:" + listName);
                                            // The overlay shows only when there is at least one
                                            // box, the main window is not minimized and IsTopmost
                                            // is set; any other case closes it.
                                            if (ResultList.Items.Count != 0 && Application.Current.MainWindow.WindowState != WindowState.Minimized && ConfigSetViewModel.Instance.IsTopmost)
                                            {
                                                popup.IsOpen = true;
                                            }
                                            else
                                            {
                                                popup.IsOpen = false;
                                            }

                                        }
                                        // count lives in the closure and rises once per callback.
                                        // The test is first true on the twelfth callback (count
                                        // 11), so about every 600 ms at 50 ms per tick. It then
                                        // clears all five shared lists and both item sources,
                                        // whatever listName was chosen. Since items refers to one
                                        // of these lists, it is emptied too.
                                        if (count++ > 10)
                                        {
                                            count = 0;
                                            ConfigSetViewModel.Instance.FrontHoldList.Clear();
                                            ConfigSetViewModel.Instance.BackHoldList.Clear();
                                            ConfigSetViewModel.Instance.AlarmPositionList1.Clear();
                                            ConfigSetViewModel.Instance.AlarmPositionList2.Clear();
                                            ConfigSetViewModel.Instance.AlarmPositionList3.Clear();
                                            ResultList.ItemsSource = null;
                                            LabelItemsList.ItemsSource = null;
                                        }
                                    }
                                    ));
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("视频播放控件", "实时画检测框错误:" + listName, ex.Message);
                    }
                    Thread.Sleep(50);
                }
            });
            Thread thread = new Thread(start) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Binds the given list as it is, without copying, unlike DrawRectStart.
        /// </summary>
        public void DrawDetectBoxes(List<RectangleFrame> boxes)
        {
            DetectList.ItemsSource = boxes;
        }




        /// <summary>
        /// 抓取图像
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>文件全名</returns>
        public string CapturePicture(string fileName, out Mat pic)
        {
            pic = new Mat();
            string fullPath = String.Empty;
            return fullPath;
        }

        /// <summary>
        /// 控件加载时，根据父亲视频尺寸设置弹出框的大小，并上移标识框
        /// </summary>

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // Sizes the popup to the control and moves it up by its own height, so it sits over
            // the control.
            this.popup.Width = this.ActualWidth;
            this.popup.Height = this.ActualHeight;
            //上移标识框高
            this.popup.HorizontalOffset = 0;
            this.popup.VerticalOffset = -(this.popup.Height);
        }



        /// <summary>
        /// Hiding records whether the popup was open; showing restores that state. Example: with
        /// the popup open, PopupShow(false) stores true and closes it, and PopupShow(true) reopens
        /// it. Calling PopupShow(true) first leaves it closed, because lastShow starts false.
        /// </summary>
        public void PopupShow(bool isShow)
        {
            if (isShow)
            {
                this.popup.IsOpen = lastShow;
            }
            else
            {
                lastShow = this.popup.IsOpen;
                this.popup.IsOpen = false;
            }
        }

        /// <summary>
        /// 用户鼠标按下按钮
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Passes clicks to Mouse_Click with this control as sender; with no subscriber it only
            // writes a debug log line.
            if (sender is Grid)
            {
                try
                {
                    if (null != Mouse_Click)
                    {
                        Mouse_Click(this, e);
                    }
                    else
                    {
                        LocalLog.LogDebug("视频播放控件", "鼠标事件出错", "自定义事件为空");
                    }

                }
                catch (Exception ex)
                {
                    LocalLog.LogError("视频播放控件", "鼠标事件出错", ex.Message);

                }
            }
        }
        public void SetBackground(string color = "#0f183d")
        {
            BrushConverter converter = new BrushConverter();
            Brush brush = (Brush)converter.ConvertFromString(color);

        }

        private void Control_UnLoaded(object sender, RoutedEventArgs e)
        {
            // Stops the idle replay check; the background loops keep running.
            IsRunning = false;
        }

        private void Control_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the exact Id "FrontHold" updates the front-hold size; any other Id, null
            // included, writes the alarm video size.
            if (Id is string && this.Id.Equals("FrontHold"))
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
}
