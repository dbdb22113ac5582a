/*
 * Holds the application's shared settings and run-time state in one instance, created lazily and
 * reached through Instance. Each value is exposed as a bindable property whose setter goes through
 * SetProperty of BindableBase. Several setters derive other properties. ProgramType sets
 * IsPreview, and CurrentDirection feeds Direction's display text. FrontNum, BackNum and the Trace
 * properties turn zero-based indexes into one-based camera numbers, the status setters refresh a
 * colour, and CurrentVideoCount recomputes PageCount. Two background threads start here:
 * StartClock refreshes Now and trims the logs that the Shown methods prepend to under msgLock, and
 * StartCheckRegist re-queries registration through QueryRegist every second; Delay and DoEvents
 * give a wait that keeps the calling thread's dispatcher running.
 */
namespace AiVideoSystem.ViewModel
{
    using AiVideoSystem.Controller;
    using AiVideoSystem.Model;
    using Core.Register;
    using Core.WPF.Binding;
    using Fleck;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    internal class ConfigSetViewModel : BindableBase
    {
        #region "Declare"

        /// <summary>
        /// Lock object taken only by the Instance getter, so that threads racing on first access
        /// still build a single instance.
        /// </summary>
        private static readonly object Padlock = new object();
        /// <summary>
        /// Marked volatile so that a thread passing the unlocked null check in Instance sees a
        /// reference fully published by the thread that built it.
        /// </summary>
        private static volatile ConfigSetViewModel _instance;
        private string _title = "";
        private string _title1 = "";
        private bool _istopmost = true;
        private string _dbServer = "localhost";
        private bool _isautoclean = false;
        /// <summary>
        /// The start values are plain field initialisers and do not run the ProgramType setter, so
        /// IsPreview starts false here even though any non-"Server" type sets it true once assigned
        /// through the property.
        /// </summary>
        private string _programtype = "Client";
        private bool _ispreview = false;
        /// <summary>
        /// Public fields such as this one, HoldType, LastHoldCount, LastCameraCount and the video
        /// size fields are written directly and do not go through SetProperty, so bindings are not
        /// told when they change.
        /// </summary>
        public string Menu = "";
        private int _userID = 0;
        private string _userName = "未登陆";
        private string _userRole = string.Empty;
        private DateTime _now = DateTime.Now;
        /// <summary>
        /// Set true by the StartClock thread itself and read as that thread's loop condition;
        /// writing false from elsewhere ends the loop after its current one-second sleep.
        /// </summary>
        private bool _isClockWorking;
        private int _pageheight = 1020;
        private int _localport = 8218;
        private int _queryinterval = 1000;
        private int _sealinterval = 60000;
        private int _seq = 1;
        private bool _isusevoice = false;
        private bool _isloadvoice = false;
        private string _registerType = "2";
        private string _machineCode;
        [NonSerialized]
        private bool _isActivated;
        [NonSerialized]
        private string _activatedStatus;
        [NonSerialized]
        private bool _isShowActivated;
        [NonSerialized]
        private int _ignoreCount = 0;
        public string HoldType = "";
        private List<HoldAnalysis> _holdAnalysesList = new List<HoldAnalysis>();
        private int _holdcount = 40;
        public int LastHoldCount = 0;
        private int _holdcameracount = 20;
        public int LastCameraCount = 0;
        private int _currenthold = -1;
        private int _currentdirection = -1;
        private string _direction = "未启动";
        private int _workdirection = 0;
        private bool _isautopreset = false;
        private int _frontnum = -1;
        /// <summary>
        /// Status code mapped to a colour by FrontColor; the start value 2 gives "Red", which is
        /// why _frontcolor starts as "Red".
        /// </summary>
        private int _frontstatus = 2;
        /// <summary>
        /// Kept only so FrontStatus has a field to pass to SetProperty for change detection; the
        /// FrontColor getter never reads it and always computes from _frontstatus.
        /// </summary>
        private string _frontcolor = "Red";
        private string _frontip = string.Empty;
        private double _frontholdvidewWidth = 0;
        public double FrontHoldVideoHeight = 0;
        private List<RectangleFrame> _frontholdlist = new List<RectangleFrame>();
        public double BackHoldVideoWidth = 0;
        public double BackHoldVideoHeight = 0;
        private List<RectangleFrame> _backholdlist = new List<RectangleFrame>();
        public double AlarmVideoWidth = 0;
        public double AlarmVideoHeight = 0;
        private int _backnum = -1;
        private string _backip = string.Empty;
        private int _backstatus = 2;
        private string _backcolor = "Red";
        public bool IsCheckBack = true;
        private int _frontcamera = -1;
        private int _reserveposition = 5;
        private int _backcamera = -1;
        private List<PositionCamera> _positionCameras = new List<PositionCamera>();
        /// <summary>
        /// Four zero-based trace indexes, each read and written through one of Trace1 to Trace4;
        /// the start value -1 corresponds to camera number 0 in _tracecamera.
        /// </summary>
        private int[] _currnettrace = new[] { -1, -1, -1, -1 };
        /// <summary>
        /// Four one-based camera numbers kept in step by the Trace setters as index + 1, so the
        /// start value 0 matches the -1 indexes above.
        /// </summary>
        private int[] _tracecamera = new[] { 0, 0, 0, 0 };
        private string _angleorpreset = "Preset";
        private int[] _currentpreset = new[] { 0, 0, 0, 0 };
        private int _holdpreset = 2;
        private int _idlepreset = 1;
        private List<Camera> _holdcameras = new List<Camera>();
        public Dictionary<string, int> CheckIndex = new Dictionary<string, int>();
        public Dictionary<string, Dictionary<int, string>> ChnHoldDict = new Dictionary<string, Dictionary<int, string>>();
        private float _threshold = 0.8f;
        public string DetectType = "Device";
        private int _alarmconfirmtime = 300;
        private int _alarmleavetime = 300;
        private int _hatclothes = 3;
        private int _allvideocount = 8;
        private int _currentpage = 1;
        private int _pagecount = 0;
        private int _beltcount = 1;
        private int _videocount = 1;
        public List<string> VideoList = new List<string>();
        private bool _isrunning = false;
        private string _streamserver = "0.0.0.0";
        private string _textlistenswitch = "停止侦听";
        private UserControl _uc = null;
        private UserControl _ucmsgbox = null;
        private bool _issavesample = false;
        public ucPlayer UcFrontPlayer = null;
        public ucPlayer UcBackPlayer = null;

        private GridLength _listWidth = new GridLength(300, GridUnitType.Pixel);
        private GridLength _listheight = new GridLength(380, GridUnitType.Pixel);
        private int _loglevel = 0;


        private string _recivemsg = string.Empty;
        private string _sendermsg = string.Empty;
        private string _shownmsg = string.Empty;
        private Camera _selectedcamera = null;
        private List<Camera> _cameraselected = new List<Camera>();
        private string _uploadmsg = string.Empty;
        public Dictionary<string, Dictionary<string, Camera>> ChnCameraDict = new Dictionary<string, Dictionary<string, Camera>>();
        private List<RealAlarms> _alarmslist = new List<RealAlarms>();
        private List<RectangleFrame> _alarmpositionlist1 = new List<RectangleFrame>();
        private List<RectangleFrame> _alarmpositionlist2 = new List<RectangleFrame>();
        private List<RectangleFrame> _alarmpositionlist3 = new List<RectangleFrame>();
        public Camera LastCamera1 = null;
        public Camera LastCamera2 = null;
        public Camera LastCamera3 = null;
        public Camera HeadCamera = null;
        public Camera TailCamera = null;
        private string _headvideo = string.Empty;
        private string _tailvideo = string.Empty;
        private string _alarmvideo = string.Empty;
        private Camera _headcamera = null;
        private Camera _alarmcamera = null;
        private Camera _loopcamera = null;
        private int _videointerval = 2000;
        private List<Camera> _hostcameras = new List<Camera>();
        private List<Camera> _cameralist = new List<Camera>();
        public List<string> BeltVideoList = new List<string>();
        private List<Camera> _beltcameralists = new List<Camera>();
        private List<AnalysisHost> _beltAnalysislists = new List<AnalysisHost>();
        private object _controlPanel;
        private bool _isautoupload = false;
        private bool _isuploading = false;
        private string _minedid = string.Empty;
        private string _minedstatus = string.Empty;
        private string _token = string.Empty;
        private string _uploadserver = string.Empty;
        private string _uploadport = string.Empty;
        private string _uploaduser = string.Empty;
        private string _uploadpasswd = string.Empty;
        private string _uploadmethod = string.Empty;
        private string _uploadkey = string.Empty;
        private List<AnalysisHost> _analysislists = new List<AnalysisHost>();
        public int AnalysisHostCount = 0;
        private int _interval = 30;
        private int _videointerval1 = 30;
        private int _videointerval2 = 30;
        private bool _isupdatecamera = false;
        /// <summary>
        /// Keyed by socket connection with a string value; TypeSocketIpDict below holds the same
        /// kind of connections grouped under two levels of string keys.
        /// </summary>
        private Dictionary<IWebSocketConnection, string> _sckettypedict = new Dictionary<IWebSocketConnection, string>();
        private Dictionary<string, Dictionary<string, IWebSocketConnection>> _typesocketipdict = new Dictionary<string, Dictionary<string, IWebSocketConnection>>();
        public DataClientModel DataReciveServer = new DataClientModel();
        public DataServiceModel DataSenderServer = new DataServiceModel();
        public ElectronicSeal DataElectronicServer = new ElectronicSeal();
        public bool IsInitSDK = false;
        private string _playmode = "Auto";
        private Camera _currentcamera = null;
        private System.Windows.Forms.Panel _camerapic = null;
        private bool _isshow = false;
        private Message _currentmessage = new Message();
        private Alarm _currentalarm = new Alarm();
        private bool _isshowwarning = false;
        private int _ptzspeed = 1;
        private int _ptzaddress = 1;
        private string _transip = "192.168.0.7";
        private int _transport = 1;
        private string _context;
        /// <summary>
        /// Captured once from Environment.CurrentDirectory when the singleton is built; later
        /// changes to the process's current directory are not reflected here.
        /// </summary>
        public System.IO.DirectoryInfo LibDirectory = new System.IO.DirectoryInfo(Environment.CurrentDirectory);

        #endregion

        #region "Singleton"

        /// <summary>
        /// 私有构造方法
        /// 防止实例化
        /// </summary>
        private ConfigSetViewModel()
        {
        }

        /// <summary>
        /// 单例模式线程安全，类型安全
        /// </summary>
        public static ConfigSetViewModel Instance
        {
            // Double-checked locking: the outer check skips the lock once the instance exists, and
            // the inner check stops a thread that waited on Padlock from building a second
            // instance after another thread already did.
            get
            {
                if (_instance == null)
                {
                    lock (Padlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ConfigSetViewModel();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        #region "Basic"

        public string Title
        {
            get { return _title; }
            set
            {
                SetProperty(ref _title, value);
            }
        }

        public string SubTitle1
        {
            get { return _title1; }
            set
            {
                SetProperty(ref _title1, value);
            }
        }

        public bool IsTopmost
        {
            get { return _istopmost; }
            set
            {
                SetProperty(ref _istopmost, value);
            }
        }

        public string DBServer
        {
            get { return _dbServer; }
            set
            {
                SetProperty(ref _dbServer, value);
            }
        }

        public bool IsAutoClean
        {
            get { return _isautoclean; }
            set
            {
                SetProperty(ref _isautoclean, value);
            }
        }

        public string ProgramType
        {
            get { return _programtype; }
            set
            {
                // The comparison is case-sensitive: only the exact text "Server" turns preview
                // off, and any other value, "server" included, turns it on. IsPreview is set after
                // the type is stored, and a later direct write to IsPreview stands until
                // ProgramType is assigned again.
                SetProperty(ref _programtype, value);
                if (_programtype.Equals("Server"))
                {
                    IsPreview = false;
                }
                else
                {
                    IsPreview = true;
                }
            }
        }

        public bool IsPreview
        {
            get { return _ispreview; }
            set
            {
                SetProperty(ref _ispreview, value);
            }
        }

        public int UserID
        {
            get { return _userID; }
            set
            {
                SetProperty(ref _userID, value);
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                SetProperty(ref _userName, value);
            }
        }

        public string UserRole
        {
            get { return _userRole; }
            set
            {
                SetProperty(ref _userRole, value);
            }
        }

        public DateTime Now
        {
            get { return _now; }
            set
            {
                SetProperty(ref _now, value);
            }
        }

        public bool IsClockWorking
        {
            get { return _isClockWorking; }
            set
            {
                SetProperty(ref _isClockWorking, value);
            }
        }

        /// <summary>
        /// 启动时钟显示的线程
        /// </summary>
        public void StartClock()
        {
            // Returns at once when the flag is already true, so a call made while the loop runs
            // does not start a second thread; the flag itself is set by the new thread, not by
            // this method.
            if (IsClockWorking) { return; }

            var job = new System.Threading.ThreadStart(() =>
            {
                IsClockWorking = true;
                while (IsClockWorking)
                {
                    // Now is set before the one-second sleep, so the bound time is refreshed about
                    // once per second.
                    Now = System.DateTime.Now;
                    System.Threading.Thread.Sleep(1000);
                    // Trims under msgLock, the lock that ShownDataSendMsg and ShownDataReciveMsg
                    // take, so a trim cannot interleave with a prepend. New entries go at the
                    // front, so keeping the first 1024 characters keeps the newest text: a log
                    // that has grown to 4100 characters is cut to its latest 1024.
                    lock (msgLock)
                    {
                        if (DataSenderMsg.Length > 4096) { DataSenderMsg = DataSenderMsg.Substring(0, 1024); }
                        if (DataReciveMsg.Length > 4096) { DataReciveMsg = DataReciveMsg.Substring(0, 1024); }
                    }
                }
            });

            // A background thread, so this endless loop does not keep the process alive when the
            // application closes.
            var thread = new System.Threading.Thread(job) { IsBackground = true };
            thread.Start();
        }

        public int PageHeight
        {
            get { return _pageheight; }
            set
            {
                SetProperty(ref _pageheight, value);
            }
        }

        public int LocalPort
        {
            get { return _localport; }
            set
            {
                SetProperty(ref _localport, value);
            }
        }

        public int QueryInerval
        {
            get { return _queryinterval; }
            set
            {
                SetProperty(ref _queryinterval, value);
            }
        }

        public int SealInerval
        {
            get { return _sealinterval; }
            set
            {
                SetProperty(ref _sealinterval, value);
            }
        }

        public int Seq
        {
            get { return _seq; }
            set
            {
                SetProperty(ref _seq, value);
            }
        }

        public bool IsUseVoice
        {
            get { return _isusevoice; }
            set
            {
                SetProperty(ref _isusevoice, value);
            }
        }

        public bool IsLoadVoice
        {
            get { return _isloadvoice; }
            set
            {
                SetProperty(ref _isloadvoice, value);
            }
        }

        public string RegisterType
        {
            get { return _registerType; }
            set
            {
                SetProperty(ref _registerType, value);
            }
        }

        public string MachineCode
        {
            get { return _machineCode; }
            set
            {
                SetProperty(ref _machineCode, value);
            }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                SetProperty(ref _isActivated, value);
            }
        }

        public string ActivatedStatus
        {
            get { return _activatedStatus; }
            set
            {
                SetProperty(ref _activatedStatus, value);
            }
        }

        public bool IsShowActivated
        {
            get { return _isShowActivated; }
            set
            {
                SetProperty(ref _isShowActivated, value);
            }
        }

        /// <summary>
        /// 忽略心跳检测
        /// </summary>
        public void Ignore()
        {
            // Hides the prompt at once and moves the StartCheckRegist counter one step ahead, so
            // the next re-evaluation comes one tick sooner: a count of 10 becomes 11 and reaches
            // 25 after 14 more ticks instead of 15.
            IsShowActivated = false;
            _ignoreCount++;
        }

        /// <summary>
        /// 查询注册信息
        /// </summary>
        public void QueryRegist()
        {
            // First query: the exact text "FOREVER" means permanent activation; any other result
            // is tried as a date. An empty or unparsable result falls through to the second query
            // below.
            string result = Register.GetResult("示例企业", "REGISTER_KEY_PLACEHOLDER", 4000, false);

            if (result == "FOREVER")
            {
                IsActivated = true;
                ActivatedStatus = "已激活（永久有效）";
            }
            else
            {
                DateTime expired;

                if (!string.IsNullOrEmpty(result) && DateTime.TryParse(result, out expired))
                {
                    // The test is strictly greater, so a date equal to or before DateTime.Now
                    // counts as expired and clears IsActivated.
                    if (expired > DateTime.Now)
                    {
                        IsActivated = true;
                        ActivatedStatus = "已激活（有效期至" + expired.ToString() + "）";
                    }
                    else
                    {
                        IsActivated = false;
                        ActivatedStatus = "已过期（有效期至" + expired.ToString() + "） 请重新激活！";
                    }
                }
                else
                {
                    // Second query with different arguments, read only as a date. A "FOREVER"
                    // result here is not matched and ends as unauthorised; a future date gives the
                    // trial state and a past one the trial-expired state.
                    result = Register.GetResult("示例企业", "REGISTER_KEY_PLACEHOLDER", 300, true);

                    if (!string.IsNullOrEmpty(result) && DateTime.TryParse(result, out expired))
                    {
                        if (expired > DateTime.Now)
                        {
                            IsActivated = true;
                            ActivatedStatus = "试用许可（试用期至" + expired.ToString() + "）";
                        }
                        else
                        {
                            IsActivated = false;
                            ActivatedStatus = "试用过期（试用期至" + expired.ToString() + "）请购买激活！";
                        }
                    }
                    else
                    {
                        // Reached only when neither query returned a parsable date.
                        IsActivated = false;
                        ActivatedStatus = "未授权 请购买激活！";
                    }
                }
            }
        }

        /// <summary>
        /// 开启注册心跳检测线程
        /// </summary>
        public void StartCheckRegist()
        {
            // The loop has no exit and runs until the process ends. Each pass sleeps a second,
            // then calls QueryRegist, so IsActivated and ActivatedStatus are refreshed about once
            // per second plus the time of the query.
            var job = new System.Threading.ThreadStart(() =>
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(1000);
                    QueryRegist();
                    // 25s为周期的心跳闪烁
                    if (_ignoreCount % 25 == 0)
                    {
                        // The counter starts at 0, so the first pass sets the prompt state
                        // straight away and then every 25th pass does. IsShowActivated becomes the
                        // opposite of IsActivated, so an activated copy clears the prompt and an
                        // unactivated one shows it again even after Ignore hid it.
                        _ignoreCount = 0;
                        IsShowActivated = !IsActivated;
                    }
                    _ignoreCount++;
                }
            });
            var thread = new System.Threading.Thread(job) { IsBackground = true };
            thread.Start();
        }
        /// <summary>
        /// Waits without blocking the dispatcher. It compares Environment.TickCount against the
        /// start value and calls DoEvents on each pass, so rendering, input and queued work keep
        /// running during the wait. It returns once at least milliSecond milliseconds have passed;
        /// 0 or a negative value returns at once.
        /// </summary>
        public void Delay(int milliSecond)
        {
            int start = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - start) < milliSecond) //毫秒
            {
                DoEvents(); //窗口消息处理
            }
        }
        /// <summary>
        /// Runs one nested dispatcher loop on the calling thread's dispatcher. The posted callback
        /// has Background priority and sets Continue to false, so PushFrame returns once that
        /// callback runs, after the work queued at higher priorities has been handled.
        /// Dispatcher.CurrentDispatcher belongs to the current thread, so this processes UI work
        /// only when called on the UI thread.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame(true);
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.SendOrPostCallback(delegate (object arg)
            {
                DispatcherFrame f = arg as DispatcherFrame;
                f.Continue = false; //信号关闭                   
            }), frame);
            Dispatcher.PushFrame(frame);//启动信号开关循环
        }

        #endregion

        #region"RunTimeParam"

        /// <summary>
        /// For this and the other list and dictionary properties, SetProperty notifies only when
        /// the whole collection is replaced; Add or Remove on the existing instance raises no
        /// change.
        /// </summary>
        public List<HoldAnalysis> HoldAnalysesList
        {
            get { return _holdAnalysesList; }
            set
            {
                SetProperty(ref _holdAnalysesList, value);
            }
        }

        public int HoldCount
        {
            get { return _holdcount; }
            set
            {
                SetProperty(ref _holdcount, value);
            }
        }

        public int HoldCameraCount
        {
            get { return _holdcameracount; }
            set
            {
                SetProperty(ref _holdcameracount, value);
            }
        }

        public int CurrentPosition
        {
            get { return _currenthold; }
            set
            {
                SetProperty(ref _currenthold, value);
            }
        }

        public int CurrentDirection
        {
            get { return _currentdirection; }
            set
            {
                SetProperty(ref _currentdirection, value);
                // Passes the numeric direction on as text so that the Direction setter maps it;
                // for example -1 becomes "-1", which matches no case and gives the default text.
                Direction = _currentdirection.ToString();
            }
        }

        public string Direction
        {
            get { return _direction; }
            set
            {
                // Only the codes "1", "2" and "0" select their own texts. Any other value,
                // including one of the display texts, stores the default text, so the getter
                // returns display text rather than the code that was set.
                switch (value)
                {
                    case "1":
                        SetProperty(ref _direction, "左牵");
                        break;

                    case "2":
                        SetProperty(ref _direction, "右牵");
                        break;

                    case "0":
                        SetProperty(ref _direction, "停机");
                        break;

                    default:
                        SetProperty(ref _direction, "未启动");
                        break;
                }
            }
        }

        public int WorkDirection
        {
            get { return _workdirection; }
            set
            {
                SetProperty(ref _workdirection, value);
            }
        }

        public bool IsAutoPreset
        {
            get { return _isautopreset; }
            set
            {
                SetProperty(ref _isautopreset, value);
            }
        }

        public int FrontNum
        {
            get { return _frontnum; }
            set
            {
                SetProperty(ref _frontnum, value);
                // Turns the zero-based index into a one-based camera number: index 0 gives camera
                // 1, and -1 gives 0.
                FrontCamera = value + 1;
                // The IP is copied only for an index inside HoldCameras. For -1 or an index past
                // the end, FrontCameraIp keeps its previous value, and a later change to
                // HoldCameras does not refresh it.
                if (value >= 0 && HoldCameras.Count > value)
                {
                    FrontCameraIp = HoldCameras[value].Ip;
                }
            }
        }

        public int FrontStatus
        {
            get { return _frontstatus; }
            set
            {
                SetProperty(ref _frontstatus, value);
                // FrontColor follows the status, so a change of colour is announced as well.
                SetProperty(ref _frontcolor, FrontColor, "FrontColor");
            }
        }

        public string FrontCameraIp
        {
            get { return _frontip; }
            set
            {
                SetProperty(ref _frontip, value);
            }
        }

        public double FrontHoldVideoWidth
        {
            get
            {
                return _frontholdvidewWidth;
            }
            set
            {
                SetProperty(ref _frontholdvidewWidth, value);
            }
        }

        public List<RectangleFrame> FrontHoldList
        {
            get
            {
                return _frontholdlist;
            }
            set
            {
                SetProperty(ref _frontholdlist, value);
            }
        }

        public List<RectangleFrame> BackHoldList
        {
            get
            {
                return _backholdlist;
            }
            set
            {
                SetProperty(ref _backholdlist, value);
            }
        }

        public string FrontColor
        {
            get
            {
                // Status 1 gives Gray, 2 Red and 3 Yellow; every other value, 0 and negatives
                // included, gives Lime.
                switch (_frontstatus)
                {
                    case 1:
                        return "Gray";
                    case 2:
                        return "Red";
                    case 3:
                        return "Yellow";
                    default:
                        return "Lime";
                }
            }
        }

        public int BackNum
        {
            get { return _backnum; }
            set
            {
                SetProperty(ref _backnum, value);
                // Same derivation as FrontNum: BackCamera becomes index + 1, and BackCameraIp is
                // copied from HoldCameras only when the index is inside the list.
                BackCamera = value + 1;
                if (value >= 0 && HoldCameras.Count > value)
                {
                    BackCameraIp = HoldCameras[value].Ip;
                }
            }
        }

        public string BackCameraIp
        {
            get { return _backip; }
            set
            {
                SetProperty(ref _backip, value);
            }
        }

        public int BackStatus
        {
            get { return _backstatus; }
            set
            {
                SetProperty(ref _backstatus, value);
                // The status is stored first so that BackColor computes from the new value. The
                // colour is passed under the name "BackColor" so that bindings to that property
                // are told of the change.
                SetProperty(ref _backcolor, BackColor, "BackColor");
            }
        }

        public string BackColor
        {
            get
            {
                switch (_backstatus)
                {
                    case 1:
                        return "Gray";
                    case 2:
                        return "Red";
                    case 3:
                        return "Yellow";
                    default:
                        return "Lime";
                }
            }
        }

        public int FrontCamera
        {
            get { return _frontcamera; }
            set
            {
                SetProperty(ref _frontcamera, value);
            }
        }

        public int ReservePosition
        {
            get { return _reserveposition; }
            set
            {
                SetProperty(ref _reserveposition, value);
            }
        }

        public int BackCamera
        {
            get { return _backcamera; }
            set
            {
                SetProperty(ref _backcamera, value);
            }
        }

        public List<PositionCamera> PositionCameras
        {
            get { return _positionCameras; }
            set
            {
                SetProperty(ref _positionCameras, value);
            }
        }

        /// <summary>
        /// Replacing the whole array changes what Trace1 to Trace4 read, but it does not run their
        /// setters, so TraceCamera1 to TraceCamera4 keep their old numbers.
        /// </summary>
        public int[] CurrentTrace
        {
            get { return _currnettrace; }
            set
            {
                SetProperty(ref _currnettrace, value);
            }
        }

        public int Trace1
        {
            get
            {
                return _currnettrace[0];
            }
            set
            {
                // The array element is passed by reference, so SetProperty compares and writes the
                // slot inside _currnettrace directly; the matching camera number is then set to
                // index + 1. Trace2 to Trace4 do the same for slots 1 to 3.
                SetProperty(ref _currnettrace[0], value);
                TraceCamera1 = value + 1;
            }
        }

        public int Trace2
        {
            get
            {
                return _currnettrace[1];
            }
            set
            {
                SetProperty(ref _currnettrace[1], value);
                TraceCamera2 = value + 1;
            }
        }

        public int Trace3
        {
            get
            {
                return _currnettrace[2];
            }
            set
            {
                SetProperty(ref _currnettrace[2], value);
                TraceCamera3 = value + 1;
            }
        }

        public int Trace4
        {
            get
            {
                return _currnettrace[3];
            }
            set
            {
                SetProperty(ref _currnettrace[3], value);
                TraceCamera4 = value + 1;
            }
        }

        public int TraceCamera1
        {
            get
            {
                return _tracecamera[0];
            }
            set
            {
                SetProperty(ref _tracecamera[0], value);
            }
        }

        public int TraceCamera2
        {
            get
            {
                return _tracecamera[1];
            }
            set
            {
                SetProperty(ref _tracecamera[1], value);
            }
        }

        public int TraceCamera3
        {
            get
            {
                return _tracecamera[2];
            }
            set
            {
                SetProperty(ref _tracecamera[2], value);
            }
        }

        public int TraceCamera4
        {
            get
            {
                return _tracecamera[3];
            }
            set
            {
                SetProperty(ref _tracecamera[3], value);
            }
        }

        public string LocationType
        {
            get { return _angleorpreset; }
            set
            {
                SetProperty(ref _angleorpreset, value);
            }
        }

        public int[] CurrentPreset
        {
            get { return _currentpreset; }
            set
            {
                SetProperty(ref _currentpreset, value);
            }
        }

        public int HoldPreset
        {
            get { return _holdpreset; }
            set
            {
                SetProperty(ref _holdpreset, value);
            }
        }

        public int IdlePreset
        {
            get { return _idlepreset; }
            set
            {
                SetProperty(ref _idlepreset, value);
            }
        }

        /// <summary>
        /// FrontNum and BackNum index into this list to pick camera IPs, so it should be filled
        /// before those indexes are set.
        /// </summary>
        public List<Camera> HoldCameras
        {
            get { return _holdcameras; }
            set
            {
                SetProperty(ref _holdcameras, value);
            }
        }

        public float Threshold
        {
            get { return _threshold; }
            set
            {
                SetProperty(ref _threshold, value);
            }
        }

        public int AlarmConfirmTime
        {
            get { return _alarmconfirmtime; }
            set
            {
                SetProperty(ref _alarmconfirmtime, value);
            }
        }

        public int AlarmLeaveTime
        {
            get { return _alarmleavetime; }
            set
            {
                SetProperty(ref _alarmleavetime, value);
            }
        }

        public int HatClothes
        {
            get { return _hatclothes; }
            set
            {
                SetProperty(ref _hatclothes, value);
            }
        }

        public int AllVideoCount
        {
            get { return _allvideocount; }
            set
            {
                SetProperty(ref _allvideocount, value);
            }
        }

        public int CurrentPage
        {
            get { return _currentpage; }
            set
            {
                SetProperty(ref _currentpage, value);
            }
        }

        public int PageCount
        {
            get { return _pagecount; }
            set
            {
                SetProperty(ref _pagecount, value);
            }
        }

        public int CurrentBeltCount
        {
            get { return _beltcount; }
            set
            {
                SetProperty(ref _beltcount, value);
            }
        }

        public int CurrentVideoCount
        {
            get { return _videocount; }
            set
            {
                SetProperty(ref _videocount, value);
                // Integer division: with AllVideoCount 8, a count of 3 gives PageCount 2 and a
                // count of 8 gives 1. PageCount is recomputed only here and not when AllVideoCount
                // changes.
                PageCount = AllVideoCount / value;
            }
        }

        public bool IsRunning
        {
            get { return _isrunning; }
            set
            {
                SetProperty(ref _isrunning, value);
                // Keeps the switch text in step with the flag: true shows the stop text and false
                // the start text.
                if (_isrunning) { TextListenSwitch = "停止侦听"; }
                else { TextListenSwitch = "开始侦听"; }
            }
        }

        public string StreamServer
        {
            get { return _streamserver; }
            set
            {
                SetProperty(ref _streamserver, value);
            }
        }

        public string TextListenSwitch
        {
            get { return _textlistenswitch; }
            set
            {
                SetProperty(ref _textlistenswitch, value);
            }
        }

        public UserControl ucControl
        {
            get { return _uc; }
            set
            {
                SetProperty(ref _uc, value);
            }
        }

        public UserControl ucMsgBox
        {
            get { return _ucmsgbox; }
            set
            {
                SetProperty(ref _ucmsgbox, value);
            }
        }

        /// <summary>
        /// Each call builds a new ucMessageBox from the arguments and replaces ucMsgBox with it,
        /// which notifies the bound view of the new box.
        /// </summary>
        public void MessageBoxShow(string messageTip, CustomMessageBoxButton messageBoxButton, MessageEvents eventname = MessageEvents.None, object obj = null)
        {
            ucMsgBox = new ucMessageBox(messageTip, messageBoxButton, eventname, obj);
        }

        /// <summary>
        /// Short form with an OK button, no event and no payload object.
        /// </summary>
        public void MessageBoxShow(string messageTip)
        {
            ucMsgBox = new ucMessageBox(messageTip, CustomMessageBoxButton.OK, MessageEvents.None, null);
        }

        public bool IsSaveSample
        {
            get { return _issavesample; }
            set
            {
                SetProperty(ref _issavesample, value);
            }
        }

        public GridLength ListWidth
        {
            get
            {
                return _listWidth;
            }
            set
            {
                SetProperty(ref _listWidth, value);
            }
        }

        public GridLength ListHeight
        {
            get
            {
                return _listheight;
            }
            set
            {
                SetProperty(ref _listheight, value);
            }
        }

        public int LogLevel
        {
            get { return _loglevel; }
            set
            {
                SetProperty(ref _loglevel, value);
            }
        }

        public string DataReciveMsg
        {
            get { return _recivemsg; }
            set
            {
                SetProperty(ref _recivemsg, value);
            }
        }

        public string DataSenderMsg
        {
            get { return _sendermsg; }
            set
            {
                SetProperty(ref _sendermsg, value);
            }
        }

        public string ShownMsg
        {
            get { return _shownmsg; }
            set
            {
                SetProperty(ref _shownmsg, value);
            }
        }

        public string Context
        {
            get { return _context; }
            set
            {
                SetProperty(ref _context, value);
            }
        }

        public Camera SelectedCamera
        {
            get { return _selectedcamera; }
            set
            {
                SetProperty(ref _selectedcamera, value);
            }
        }

        public List<Camera> CameraSelected
        {
            get { return _cameraselected; }
            set
            {
                SetProperty(ref _cameraselected, value);
            }
        }

        public string UploadMsg { get { return _uploadmsg; } set { SetProperty(ref _uploadmsg, value); } }
        public List<RealAlarms> AlarmsList
        {
            get { return _alarmslist; }
            set
            {
                SetProperty(ref _alarmslist, value);
            }
        }

        public List<RectangleFrame> AlarmPositionList1
        {
            get { return _alarmpositionlist1; }
            set
            {
                SetProperty(ref _alarmpositionlist1, value);
            }
        }

        public List<RectangleFrame> AlarmPositionList2
        {
            get { return _alarmpositionlist2; }
            set
            {
                SetProperty(ref _alarmpositionlist2, value);
            }
        }

        public List<RectangleFrame> AlarmPositionList3
        {
            get { return _alarmpositionlist3; }
            set
            {
                SetProperty(ref _alarmpositionlist3, value);
            }
        }


        public string HeadCameraIp
        {
            get { return _headvideo; }
            set
            {
                SetProperty(ref _headvideo, value);
            }
        }

        public string TailCameraIp
        {
            get { return _tailvideo; }
            set
            {
                SetProperty(ref _tailvideo, value);
            }
        }

        public string AlarmCameraIp
        {
            get { return _alarmvideo; }
            set
            {
                SetProperty(ref _alarmvideo, value);
            }
        }

        public Camera HeadTailCamera
        {
            get { return _headcamera; }
            set
            {
                SetProperty(ref _headcamera, value);
            }
        }

        public Camera AlarmCamera
        {
            get { return _alarmcamera; }
            set
            {
                SetProperty(ref _alarmcamera, value);
            }
        }

        public Camera LoopCameara
        {
            get { return _loopcamera; }
            set
            {
                SetProperty(ref _loopcamera, value);
            }
        }

        public int VideoInterval
        {
            get { return _videointerval; }
            set
            {
                SetProperty(ref _videointerval, value);
            }
        }
        /// <summary>
        /// 头部巡检相机
        /// </summary>
        public List<Camera> HostCameras
        {
            get { return _hostcameras; }
            set
            {
                SetProperty(ref _hostcameras, value);
            }
        }
        /// <summary>
        /// 机头所有相机
        /// </summary>
        public List<Camera> CameraList
        {
            get { return _cameralist; }
            set
            {
                SetProperty(ref _cameralist, value);
            }
        }
        /// <summary>
        /// 运输带巡检相机
        /// </summary>
        public List<Camera> BeltCameraLists
        {
            get { return _beltcameralists; }
            set
            {
                SetProperty(ref _beltcameralists, value);
            }
        }
        /// <summary>
        /// 运输带巡检分析动态链接库
        /// </summary>
        public List<AnalysisHost> BeltAnalysisLists
        {
            get { return _beltAnalysislists; }
            set
            {
                SetProperty(ref _beltAnalysislists, value);
            }
        }
        /// <summary>
        /// 当前用户控件
        /// </summary>
        public object ControlPanel
        {
            get { return _controlPanel; }
            set
            {
                SetProperty(ref _controlPanel, value);
            }
        }
        /// <summary>
        /// 自动上传
        /// </summary>
        public bool IsAutoUpload
        {
            get { return _isautoupload; }
            set
            {
                SetProperty(ref _isautoupload, value);
            }
        }
        /// <summary>
        /// 正在上传
        /// </summary>
        public bool IsUploading
        {
            get { return _isuploading; }
            set
            {
                SetProperty(ref _isuploading, value);
            }
        }

        public string MineId
        {
            get { return _minedid; }
            set
            {
                SetProperty(ref _minedid, value);
            }
        }

        public string MineStatus
        {
            get { return _minedstatus; }
            set
            {
                SetProperty(ref _minedstatus, value);
            }
        }

        public string Token
        {
            get { return _token; }
            set
            {
                SetProperty(ref _token, value);
            }
        }

        public string UploadServer
        {
            get { return _uploadserver; }
            set
            {
                SetProperty(ref _uploadserver, value);
            }
        }

        public string UploadPort
        {
            get { return _uploadport; }
            set
            {
                SetProperty(ref _uploadport, value);
            }
        }

        public string UploadUser
        {
            get { return _uploaduser; }
            set
            {
                SetProperty(ref _uploaduser, value);
            }
        }

        public string UploadPasswd
        {
            get { return _uploadpasswd; }
            set
            {
                SetProperty(ref _uploadpasswd, value);
            }
        }

        public string UploadMethod
        {
            get { return _uploadmethod; }
            set
            {
                SetProperty(ref _uploadmethod, value);
            }
        }

        public string UploadKey
        {
            get { return _uploadkey; }
            set
            {
                SetProperty(ref _uploadkey, value);
            }
        }
        /// <summary>
        /// 分析主机动态库列表
        /// </summary>
        public List<AnalysisHost> AnalysisLists
        {
            get { return _analysislists; }
            set
            {
                SetProperty(ref _analysislists, value);
            }
        }

        public int Interval
        {
            get { return _interval; }
            set
            {
                SetProperty(ref _interval, value);
            }
        }

        public int VideoInterval1
        {
            get { return _videointerval1; }
            set
            {
                SetProperty(ref _videointerval1, value);
            }
        }

        public int VideoInterval2
        {
            get { return _videointerval2; }
            set
            {
                SetProperty(ref _videointerval2, value);
            }
        }

        public bool IsUpdateCamera
        {
            get { return _isupdatecamera; }
            set
            {
                SetProperty(ref _isupdatecamera, value);
            }
        }

        public Dictionary<IWebSocketConnection, string> SocketTypeDict
        {
            get { return _sckettypedict; }
            set
            {
                SetProperty(ref _sckettypedict, value);
            }
        }

        public Dictionary<string, Dictionary<string, IWebSocketConnection>> TypeSocketIpDict
        {
            get { return _typesocketipdict; }
            set
            {
                SetProperty(ref _typesocketipdict, value);
            }
        }

        public string PlayMode
        {
            get { return _playmode; }
            set
            {
                SetProperty(ref _playmode, value);
            }
        }

        public Camera CurrentCamera
        {
            get { return _currentcamera; }
            set
            {
                SetProperty(ref _currentcamera, value);
                // When the new camera is null, reading Ip throws and the empty catch swallows the
                // exception, so CurrentCamera becomes null while TransIp keeps the last IP.
                try
                {
                    TransIp = _currentcamera.Ip;
                }
                catch (Exception)
                {

                }
            }
        }

        public System.Windows.Forms.Panel CameraPic
        {
            get { return _camerapic; }
            set
            {
                SetProperty(ref _camerapic, value);
            }
        }

        public bool IsShow
        {
            get { return _isshow; }
            set
            {
                SetProperty(ref _isshow, value);
            }
        }

        public Message CurrentMessage
        {
            get { return _currentmessage; }
            set
            {
                SetProperty(ref _currentmessage, value);
            }
        }

        public Alarm CurrentAlarm
        {
            get { return _currentalarm; }
            set
            {
                SetProperty(ref _currentalarm, value);
            }
        }

        public bool IsShowWarning
        {
            get { return _isshowwarning; }
            set
            {
                SetProperty(ref _isshowwarning, value);
            }
        }

        public int PtzSpeed
        {
            get { return _ptzspeed; }
            set
            {
                SetProperty(ref _ptzspeed, value);
            }
        }

        public int PtzAddress
        {
            get { return _ptzaddress; }
            set
            {
                SetProperty(ref _ptzaddress, value);
            }
        }

        public string TransIp
        {
            get { return _transip; }
            set
            {
                SetProperty(ref _transip, value);
            }
        }

        public int TransPort
        {
            get { return _transport; }
            set
            {
                SetProperty(ref _transport, value);
            }
        }

        /// <summary>
        /// Plain public dictionaries keyed by PictureBox and by int; they are not properties and
        /// raise no change notification.
        /// </summary>
        public Dictionary<System.Windows.Forms.PictureBox, string> PicturePlayList = new Dictionary<System.Windows.Forms.PictureBox, string>();
        public Dictionary<int, PlayParam> HandlePlayList = new Dictionary<int, PlayParam>();

        // 发送、接收日志的读改写在此锁内进行
        private readonly object msgLock = new object();

        /// <summary>
        /// Prepends a timestamped line, separated by "\r", only when level is at least LogLevel.
        /// With the default level 100 and LogLevel 0 every call is logged, while a LogLevel above
        /// 100 hides calls made at the default level. Runs under msgLock so it cannot interleave
        /// with the clock thread's trim.
        /// </summary>
        public void ShownDataSendMsg(string msg, int level = 100)
        {
            lock (msgLock) { if (level >= LogLevel) { DataSenderMsg = DateTime.Now.ToString() + "\t" + msg + "\r" + DataSenderMsg; } }
        }

        public void ShownDataReciveMsg(string msg, int level = 100)
        {
            lock (msgLock) { if (level >= LogLevel) { DataReciveMsg = DateTime.Now.ToString() + "\t" + msg + "\r" + DataReciveMsg; } }
        }

        /// <summary>
        /// Filters and prepends in the same way as the two methods above, but it takes no msgLock,
        /// and the clock thread never shortens UploadMsg.
        /// </summary>
        public void ShownUploadMsg(string msg, int level = 100)
        {
            if (level >= LogLevel) { UploadMsg = DateTime.Now.ToString() + "\t" + msg + "\r" + UploadMsg; }
        }


        #endregion

        #region "TimeParams"

        private int _inerval = 1000;
        private int _alarminerval = 30;

        public int Inerval
        {
            get { return _inerval; }
            set
            {
                SetProperty(ref _inerval, value);
            }
        }

        public int AlarmInerval
        {
            get { return _alarminerval; }
            set
            {
                SetProperty(ref _alarminerval, value);
            }
        }

        /// <summary>
        /// Plain public field outside SetProperty, so changing it does not notify bindings.
        /// </summary>
        public int ChartYAxisWidth = 30;
        private int _blockMinWidht = 150;
        private int _blockMinheight = 100;

        public int BlockMinWidth
        {
            get { return _blockMinWidht; }
            set
            {
                SetProperty(ref _blockMinWidht, value);
            }
        }

        public int BlockMinHeight
        {
            get { return _blockMinheight; }
            set
            {
                SetProperty(ref _blockMinheight, value);
            }
        }

        #endregion
    }
}
