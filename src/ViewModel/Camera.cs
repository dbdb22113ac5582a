/*
 * Defines the bindable view-model objects for a camera video system; each property setter goes
 * through BindableBase.SetProperty, so a binding is notified when the value is replaced. Camera
 * holds a camera's connection settings, its analysis-host settings and its UI state flags, and
 * builds its CameraOperation on construction. PanelCamera and PictureCamera pair a WinForms
 * control hosted in WPF with a Camera slot and play/select flags. Area, Line and PositionCamera
 * hold drawn geometry and pan-tilt data; JSONFormat converts objects and area lists with
 * Newtonsoft.Json. AnalysisHost groups per-channel dictionaries with a WebSocket, and
 * ChartViewModel hands out one lazily created shared instance holding chart values.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Drawing;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Core.WPF.Binding;
using AiVideoSystem.Model;

namespace AiVideoSystem.ViewModel
{
    /// <summary>
    /// 摄像机
    /// </summary>
    public class Camera : BindableBase
    {
        /// <summary>
        /// Public field rather than a property, so replacing it raises no change notification; the
        /// constructor fills it, so it is non-null after construction unless something assigns null
        /// later.
        /// </summary>
        public CameraOperation Player;
        public Camera()
        {
            // Field initializers run before this constructor body, so CameraOperation receives a
            // Camera whose backing fields already hold their defaults, for example Port "8000" and
            // Status 2.
            Player = new CameraOperation(this);
        }
        // ID
        private int _id = 0;
        public int Id
        {
            get { return _id; }
            // The string passed to SetProperty names the changed property; it must be kept equal
            // to the property name when renaming, or a binding on the new name will not refresh.
            set { SetProperty(ref _id, value, "Id"); }
        }
        // 编码
        private string _code = "";
        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value, "Code"); }
        }
        // 名称
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name"); }
        }
        // 描述
        private string _description = string.Empty;
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }
        // 状态
        private int _status = 2;
        /// <summary>
        /// New cameras start with Status 2, not 0.
        /// </summary>
        public int Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value, "Status"); }
        }
        // IP
        private string _ip = string.Empty;
        public string Ip
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value, "Ip"); }
        }
        // Port
        private string _port = "8000";
        /// <summary>
        /// Port is kept as text with default "8000"; nothing here checks that it is numeric or in
        /// the 0–65535 range.
        /// </summary>
        public string Port
        {
            get { return _port; }
            set { SetProperty(ref _port, value, "Port"); }
        }
        // User
        private string _user = string.Empty;
        public string User
        {
            get { return _user; }
            set { SetProperty(ref _user, value, "User"); }
        }
        // Passwd
        private string _pwd = string.Empty;
        public string Passwd
        {
            get { return _pwd; }
            set { SetProperty(ref _pwd, value, "Passwd"); }
        }
        // UID
        private string _uid = string.Empty;
        public string Uid
        {
            get { return _uid; }
            set { SetProperty(ref _uid, value, "Uid"); }
        }
        // URL
        private string _url = string.Empty;
        public string Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value, "Url"); }
        }
        // StreamType
        private string _streamtype = string.Empty;
        public string StreamType
        {
            get { return _streamtype; }
            set { SetProperty(ref _streamtype, value, "StreamType"); }
        }
        // Chanel
        private int _chanel = 0;
        /// <summary>
        /// Chanel, OnvifChn and Chn are three independent integers, each defaulting to 0; no code
        /// in this class keeps them in step.
        /// </summary>
        public int Chanel
        {
            get { return _chanel; }
            set { SetProperty(ref _chanel, value, "Chanel"); }
        }
        // OnvifChn
        private int _onvifchn = 0;
        public int OnvifChn
        {
            get { return _onvifchn; }
            set { SetProperty(ref _onvifchn, value, "OnvifChn"); }
        }
        // Chn
        private int _chn = 0;
        public int Chn
        {
            get { return _chn; }
            set { SetProperty(ref _chn, value, "Chn"); }
        }
        // Type
        private string _type = string.Empty;
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value, "Type"); }
        }
        // 用途
        private string _purpose = string.Empty;
        public string Purpose
        {
            get { return _purpose; }
            set { SetProperty(ref _purpose, value, "Purpose"); }
        }
        // AICamera
        private bool _isaicamera = false;
        public bool IsAICamera
        {
            get { return _isaicamera; }
            set { SetProperty(ref _isaicamera, value, "IsAICamera"); }
        }
        // HostCode
        private string _hostcode = string.Empty;
        public string HostCode
        {
            get { return _hostcode; }
            set { SetProperty(ref _hostcode, value, "HostCode"); }
        }
        // HostIp
        private string _hostip = string.Empty;
        public string HostIp
        {
            get { return _hostip; }
            set { SetProperty(ref _hostip, value, "HostIp"); }
        }
        // HostPort
        private string _hostport = "8208";
        /// <summary>
        /// Defaults to "8208", the same default as AnalysisHost's port field.
        /// </summary>
        public string HostPort
        {
            get { return _hostport; }
            set { SetProperty(ref _hostport, value, "HostPort"); }
        }
        // HostUser
        private string _hostuser = string.Empty;
        public string HostUser
        {
            get { return _hostuser; }
            set { SetProperty(ref _hostuser, value, "HostUser"); }
        }
        // HostPasswd
        private string _hostpasswd = string.Empty;
        public string HostPasswd
        {
            get { return _hostpasswd; }
            set { SetProperty(ref _hostpasswd, value, "HostPasswd"); }
        }
        // Address
        private string _address = string.Empty;
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value, "Address"); }
        }
        // X
        private int _x = 0;
        /// <summary>
        /// X and Y are integers defaulting to 0.
        /// </summary>
        public int X
        {
            get { return _x; }
            set { SetProperty(ref _x, value, "X"); }
        }
        // Y
        private int _y = 0;
        public int Y
        {
            get { return _y; }
            set { SetProperty(ref _y, value, "Y"); }
        }
        // 监听声音
        private bool _isvoice = false;
        public bool IsVoice
        {
            get { return _isvoice; }
            set { SetProperty(ref _isvoice, value, "IsVoice"); }
        }
        // 所属部门
        private string _department = "";
        public string Department
        {
            get { return _department; }
            set { SetProperty(ref _department, value, "Department"); }
        }
        // 在线状态
        private bool _line = false;
        /// <summary>
        /// Inside Camera the name Line resolves to this bool property, so code in this class that
        /// needs the Line segment class must qualify it with its namespace.
        /// </summary>
        public bool Line
        {
            get { return _line; }
            set { SetProperty(ref _line, value, "Line"); }
        }
        // EventType
        private string _eventtype = "RQ_000";
        /// <summary>
        /// EventType and alarmType start with different fixed codes, "RQ_000" and "RQ_001".
        /// </summary>
        public string EventType
        {
            get { return _eventtype; }
            set { SetProperty(ref _eventtype, value, "EventType"); }
        }
        // AlarmType
        private string _alarmtype = "RQ_001";
        /// <summary>
        /// The property name starts with a lowercase letter and its notification string is
        /// "alarmType", so a binding path must use exactly that casing.
        /// </summary>
        public string alarmType
        {
            get { return _alarmtype; }
            set { SetProperty(ref _alarmtype, value, "alarmType"); }
        }
        // 边框
        private string _rect = "LightGray";
        /// <summary>
        /// Holds a colour name as text, default "LightGray", not a rectangle; a binding that feeds
        /// it to a brush depends on the text being a valid colour name.
        /// </summary>
        public string Rect
        {
            get { return _rect; }
            set { SetProperty(ref _rect, value, "Rect"); }
        }
        // 是否已初始化
        bool _isinit = false;
        public bool IsInit
        {
            get { return _isinit; }
            set { SetProperty(ref _isinit, value, "IsInit"); }
        }
        // 是否播放
        bool _isplay = false;
        public bool IsPlay
        {
            get { return _isplay; }
            set { SetProperty(ref _isplay, value, "IsPlay"); }
        }
        // 是否回放
        bool _isreplay = false;
        public bool IsReplay
        {
            get { return _isreplay; }
            set { SetProperty(ref _isreplay, value, "IsReplay"); }
        }
        // 是否在线
        bool _isonline = false;
        public bool IsOnline
        {
            get { return _isonline; }
            set { SetProperty(ref _isonline, value, "IsOnline"); }
        }
        // 是否完成
        bool _isfinished = true;
        /// <summary>
        /// IsFinished, IsAdd and IsUpdate start true, while the other state flags start false.
        /// </summary>
        public bool IsFinished
        {
            get { return _isfinished; }
            set { SetProperty(ref _isfinished, value, "IsFinished"); }
        }
        // 是否选中
        bool _ischecked = false;
        public bool IsChecked
        {
            get { return _ischecked; }
            set { SetProperty(ref _ischecked, value, "IsChecked"); }
        }
        // 是否显示
        bool _isshow = false;
        public bool IsShow
        {
            get { return _isshow; }
            set { SetProperty(ref _isshow, value, "IsShow"); }
        }
        // 是否添加
        bool _isaddd = true;
        public bool IsAdd
        {
            get { return _isaddd; }
            set { SetProperty(ref _isaddd, value, "IsAdd"); }
        }
        // 是否已更新
        bool _isupdate = true;
        public bool IsUpdate
        {
            get { return _isupdate; }
            set { SetProperty(ref _isupdate, value, "IsUpdate"); }
        }
        // 智能分析摄像机智能返回信息
        public string BeltMessage = string.Empty;
        /// <summary>
        /// BeltMessage and BeltBitmap are plain fields, so assigning them raises no change
        /// notification; BeltBitmap is null until a caller assigns an image.
        /// </summary>
        public Bitmap BeltBitmap = null;

    }

    #region = Panel Camera =
    /// <summary>
    /// Ties a WinForms Panel and its WindowsFormsHost to a camera slot; the constructor leaves
    /// camera null, so code that reads it must assign it first.
    /// </summary>
    public class PanelCamera
    {
        public Panel panel;
        public WindowsFormsHost wfh;
        public Camera camera;
        public bool isPlaying;
        public bool isSelected;
        public int id;
        public PanelCamera(WindowsFormsHost _wfh, Panel _panel, int _id = 0)
        {
            panel = _panel;
            wfh = _wfh;
            isPlaying = false;
            isSelected = false;
            id = _id;
        }
        public void Stop()
        {

        }
    }
    #endregion

    #region = Picture Camera =
    /// <summary>
    /// Same shape as PanelCamera but wraps a PictureBox; camera is likewise null after
    /// construction.
    /// </summary>
    public class PictureCamera
    {
        public PictureBox pictureBox;
        public WindowsFormsHost wfh;
        public Camera camera;
        public bool isPlaying;
        public bool isSelected;
        public int id;
        public PictureCamera(WindowsFormsHost _wfh, PictureBox _picturebox, int _id = 0)
        {
            pictureBox = _picturebox;
            wfh = _wfh;
            isPlaying = false;
            isSelected = false;
            id = _id;
        }
    }
    #endregion

    #region = 多边形区域 =
    /// <summary>
    /// A polygon region; IsEnd is a plain field, so marking the drawing finished raises no
    /// notification.
    /// </summary>
    public class Area : BindableBase
    {
        public Area() { }

        // ID
        private int _id = 0;
        public int ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value, "ID"); }
        }

        // 多边形坐标集
        PointCollection _areapoints = new PointCollection();
        /// <summary>
        /// SetProperty runs only when the whole collection is replaced; adding points to the
        /// existing PointCollection does not pass through this setter.
        /// </summary>
        public PointCollection Points
        {
            get { return _areapoints; }
            set { SetProperty(ref _areapoints, value, "Points"); }
        }

        // 绘制完毕
        public bool IsEnd = false;
    }
    #endregion

    #region = 线段 =
    /// <summary>
    /// A segment whose two endpoints both default to (0,0).
    /// </summary>
    public class Line : BindableBase
    {
        public Line() { }

        // 线起点
        System.Windows.Point _p1 = default(System.Windows.Point);
        /// <summary>
        /// Points are written with System.Windows.Point in full because both System.Windows and
        /// System.Drawing are imported and each has a Point type, so the short name would be
        /// ambiguous.
        /// </summary>
        public System.Windows.Point P1
        {
            get { return _p1; }
            set { SetProperty(ref _p1, value, "P1"); }
        }
        // 线终点
        System.Windows.Point _p2 = default(System.Windows.Point);
        public System.Windows.Point P2
        {
            get { return _p2; }
            set { SetProperty(ref _p2, value, "P2"); }
        }
    }
    #endregion

    #region = JSON转换 =
    /// <summary>
    /// Static helpers around Newtonsoft.Json; neither method catches exceptions, so malformed input
    /// propagates to the caller.
    /// </summary>
    public class JSONFormat
    {
        /// <summary>
        /// 对象实体类转Json字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static string Json2String<T>(T entity)
        {
            // 对象转换Json字符串
            string JsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(entity);
            // Serializes with default settings: no indentation, and public fields are written
            // along with public properties.
            return JsonStr;
        }
        /// <summary>
        /// 区域 Json转换为对象
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        public static List<Area> String2Areas(string jsonStr)
        {
            // Regex.Unescape turns escape sequences into literal characters, so text whose quotes
            // arrive escaped, such as [{\"ID\":1}], becomes [{"ID":1}] before parsing; text with
            // no backslashes passes through unchanged, and an invalid escape throws
            // ArgumentException.
            jsonStr = System.Text.RegularExpressions.Regex.Unescape(jsonStr);
            // Deserializes into fresh Area objects through their public setters, so each ID and
            // Points value replaces the constructor defaults.
            List<Area> areas = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Area>>(jsonStr);
            return areas;
        }
    }
    #endregion

    #region = 摄像机云台位置 =
    /// <summary>
    /// Holds a pan-tilt position, its two left and two right limits, and fixed-size trace and
    /// preset tables.
    /// </summary>
    class PositionCamera : BindableBase
    {
        private int _position = 0;       // 位置
        private int _front1 = 0;                    // 左转，前向限位1
        private int _front2 = 0;                   // 左转，前向限位2
        private int _back1 = 0;                   // 右转，后向限位1
        private int _back2 = 0;                   // 右转，后向限位2
        /// <summary>
        /// Both tables start with eight zeroed entries; Trace1 to Trace8 rely on this length.
        /// </summary>
        private int[] _trace = new int[8];          // 轨迹
        private int[] _preset = new int[8];         // 预设位

        // 位置
        public int Position
        {
            get { return _position; }
            set { SetProperty(ref _position, value, "Position"); }
        }
        // 左向前限位1
        public int Left1
        {
            // Property names differ from field names: Left1 and Left2 read _front1 and _front2,
            // and Right1 and Right2 read _back1 and _back2.
            get { return _front1; }
            set { SetProperty(ref _front1, value, "Left1"); }
        }
        // 左向前限位2
        public int Left2
        {
            get { return _front2; }
            set { SetProperty(ref _front2, value, "Left2"); }
        }
        // 右向后限位1
        public int Right1
        {
            get { return _back1; }
            set { SetProperty(ref _back1, value, "Right1"); }
        }
        // 右向后限位2
        public int Right2
        {
            get { return _back2; }
            set { SetProperty(ref _back2, value, "Right2"); }
        }
        // 轨迹组
        public int[] Trace
        {
            get { return _trace; }
            // Replacing the array raises only "Trace", not Trace1 to Trace8; a shorter replacement
            // breaks the indexed properties, for example with a length-4 array Trace5 reads
            // _trace[4] and throws IndexOutOfRangeException.
            set { SetProperty(ref _trace, value, "Trace"); }
        }
        // 1号轨迹
        public int Trace1
        {
            get { return _trace[0]; }
            // The array element is passed by reference, so SetProperty writes into the current
            // array in place; this raises "Trace1" but not "Trace", so a binding on the whole
            // array sees no change.
            set { SetProperty(ref _trace[0], value, "Trace1"); }
        }
        // 2号轨迹
        public int Trace2
        {
            get { return _trace[1]; }
            set { SetProperty(ref _trace[1], value, "Trace2"); }
        }
        // 3号轨迹
        public int Trace3
        {
            get { return _trace[2]; }
            set { SetProperty(ref _trace[2], value, "Trace3"); }
        }
        // 4号轨迹
        public int Trace4
        {
            get { return _trace[3]; }
            set { SetProperty(ref _trace[3], value, "Trace4"); }
        }
        // 5号轨迹
        public int Trace5
        {
            get { return _trace[4]; }
            set { SetProperty(ref _trace[4], value, "Trace5"); }
        }
        // 6号轨迹
        public int Trace6
        {
            get { return _trace[5]; }
            set { SetProperty(ref _trace[5], value, "Trace6"); }
        }
        // 7号轨迹
        public int Trace7
        {
            get { return _trace[6]; }
            set { SetProperty(ref _trace[6], value, "Trace7"); }
        }
        // 8号轨迹
        public int Trace8
        {
            get { return _trace[7]; }
            set { SetProperty(ref _trace[7], value, "Trace8"); }
        }
        // 预设位
        public int[] Preset
        {
            // Preset has no per-index properties, so writing its elements directly raises no
            // notification; only replacing the array does.
            get { return _preset; }
            set { SetProperty(ref _preset, value, "Preset"); }
        }
    }
    #endregion

    #region = 分析主机ViewModel =
    /// <summary>
    /// Describes one analysis host; property values live in the backing fields declared after the
    /// properties, and the connection fields above them are plain public fields with no
    /// notification.
    /// </summary>
    class AnalysisHost : BindableBase
    {
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name"); }
        }
        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value, "Code"); }
        }
        public string Ip
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value, "Ip"); }
        }
        public string Port
        {
            get { return _port; }
            set { SetProperty(ref _port, value, "Port"); }
        }
        public string User
        {
            get { return _user; }
            set { SetProperty(ref _user, value, "User"); }
        }
        public string Passwd
        {
            get { return _passwd; }
            set { SetProperty(ref _passwd, value, "Passwd"); }
        }
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value, "Status"); }
        }
        /// <summary>
        /// Lowercase-first name with the matching notification string "isOnline", which binding
        /// paths must match exactly.
        /// </summary>
        public bool isOnline
        {
            get { return _online; }
            set { SetProperty(ref _online, value, "isOnline"); }
        }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }
        public string Brand
        {
            get { return _brand; }
            set { SetProperty(ref _brand, value, "Brand"); }
        }
        public string Purpose
        {
            get { return _purpose; }
            set { SetProperty(ref _purpose, value, "Purpose"); }
        }
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value, "Address"); }
        }
        // 通道IP字典
        public Dictionary<int, string> ChanelIpList
        {
            // ChanelIpList, ChanelLine and ChanelEnable are keyed by an integer channel, while
            // Chanels is keyed by string, so a lookup across them needs a key conversion.
            get { return _chanelips; }
            set { SetProperty(ref _chanelips, value, "ChanelIpList"); }
        }
        // 通道摄像机字典
        public Dictionary<string, Camera> Chanels
        {
            // Notifications fire only when a whole dictionary is replaced; Add, Remove or indexer
            // writes on the existing dictionary go unnoticed by bindings.
            get { return _chanels; }
            set { SetProperty(ref _chanels, value, "Chanels"); }
        }
        // 通道在线状态字典
        public Dictionary<int, bool> ChanelLine
        {
            get { return _chanelline; }
            set { SetProperty(ref _chanelline, value, "ChanelLine"); }
        }
        // 通道开启状态字典
        public Dictionary<int, bool> ChanelEnable
        {
            get { return _chanelenable; }
            set { SetProperty(ref _chanelenable, value, "ChanelEnable"); }
        }
        // 连接类型（Websocket...）
        public string Type;
        // Websocket
        public WebSocket4Net.WebSocket WebSocket;
        // LocalPort
        public Int32 LocalPort;
        // 能力信息
        public List<ChnInfo> ChnInfo;

        private string _name = "";
        private string _code = "";
        private string _ip = "0.0.0.0";
        private string _port = "8208";
        private string _user = string.Empty;
        private string _passwd = string.Empty;
        private string _status = "1";
        private bool _online = false;
        private string _description = string.Empty;
        private string _brand = string.Empty;
        private string _purpose = string.Empty;
        private string _address = string.Empty;
        /// <summary>
        /// All four dictionaries start empty, so the getters return a usable object unless a setter
        /// later assigns null.
        /// </summary>
        private Dictionary<int, string> _chanelips = new Dictionary<int, string>();
        private Dictionary<string, Camera> _chanels = new Dictionary<string, Camera>();
        private Dictionary<int, bool> _chanelline = new Dictionary<int, bool>();
        private Dictionary<int, bool> _chanelenable = new Dictionary<int, bool>();
    }
    #endregion

    #region = 图表ViewModel =
    class ChartViewModel : BindableBase
    {
        /// <summary>
        /// Marked volatile so that a thread reading instance outside the lock sees a fully
        /// constructed object, which the double-checked creation below depends on.
        /// </summary>
        private static volatile ChartViewModel instance;
        private static readonly object obj = new object();
        private ObservableCollection<KeyValuePair<string, double>> valuelist = new ObservableCollection<KeyValuePair<string, double>>();

        /// <summary>
        /// The constructor is public, so callers can still create other instances besides the
        /// shared one returned by Instance.
        /// </summary>
        public ChartViewModel() { }
        // 单例
        public static ChartViewModel Instance
        {
            get
            {
                // First check skips the lock on every read once the instance exists.
                if (instance == null)
                {
                    lock (obj)
                    {
                        try
                        {
                            // Second check inside the lock: if two threads both pass the outer
                            // check, only the first to enter creates the instance and the second
                            // finds it already set.
                            if (instance == null)
                            {
                                instance = new ChartViewModel();
                            }
                        }
                        catch (Exception ex)
                        {
                            // On failure the error is logged and instance stays null, so this call
                            // returns null and the next read tries to create it again.
                            Core.IO.LocalLog.LogError("图表初始化", "捕获到Exception", ex.Message);
                        }
                    }
                }
                return ChartViewModel.instance;
            }
            // Replaces the shared instance without taking the lock and without notification;
            // assigning null makes the next read create a fresh instance.
            set { ChartViewModel.instance = value; }
        }

        /// <summary>
        /// 数值集
        /// </summary>
        /// <param name="value"></param>
        public ObservableCollection<KeyValuePair<string, double>> ValueList
        {
            // Each pair is a label and its numeric value; adding or removing items raises the
            // collection's own change events, while replacing the collection raises "ValueList".
            get { return valuelist; }
            set { SetProperty(ref valuelist, value, "ValueList"); }
        }

    }
    #endregion
}
