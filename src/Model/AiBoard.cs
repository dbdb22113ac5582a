/*
 * Holds one AI board's settings and UI state as bindable properties, so WPF views can show and
 * edit a board. Each property keeps its own backing field and writes it only through the base
 * SetProperty. StatusColor is the one member with no field: it is worked out from the status code
 * each time it is read. The area and line lists start empty, and the color and flag fields start
 * with fixed defaults, so a newly built board has a usable state before any values are loaded.
 */
using System.Collections.Generic;
using Core.WPF.Binding;
using AiVideoSystem.ViewModel;
using System;

namespace AiVideoSystem.Model
{

    /// <summary>
    /// AI盒子
    /// 主要对应T_AI_BOARD
    /// </summary>
    class AiBoard : BindableBase
    {
        /// <summary>
        /// The fields below are read and written only through the properties that follow, so a
        /// change made through a property goes through SetProperty; code inside the class that
        /// writes a field directly skips that step.
        /// </summary>
        private int _id;
        private string _code;
        private int _status;
        private string _name;
        private string _description;
        private string _type;
        private string _purpose;
        private string _ip;
        private int _port;
        private string _loginname;
        private string _passwd;
        private bool _isvoice;
        private string _url;
        private string _arealist;
        /// <summary>
        /// Both lists start empty instead of null, so callers can enumerate or add to them on a new
        /// board. List&lt;T&gt; raises no change events, though: adding or removing items does not
        /// notify bindings, and only assigning a new list through the setter does.
        /// </summary>
        private List<Area> _areas = new List<Area>();
        private List<Line> _lines = new List<Line>();
        //维护周期
        private string _maintaincycle = string.Empty;
        //维护时间
        private string _maintaintime = string.Empty;
        /// <summary>
        /// Holds a color name as plain text, the same form StatusColor returns, and starts as
        /// LightGray until a caller assigns another.
        /// </summary>
        private string _rect = "LightGray";
        /// <summary>
        /// IsInit, IsChecked and IsOnline start false, while IsAdd, IsUpdate, IsFinished and
        /// IsRunning start true, so a new board counts as finished and running before anything has
        /// set them.
        /// </summary>
        private bool _isinit = false;
        private bool _ischecked = false;
        private bool _isaddd = true;
        private bool _isupdate = true;
        private bool _isonline = false;
        private bool _isfinished = true;
        private bool _isrunning = true;

        /// <summary>
        /// 数据库唯一标识
        /// </summary>
        public int ID
        {
            get { return _id; }
            set
            {
                // Every setter in the class follows this pattern: the backing field is passed by
                // ref to the base SetProperty, which decides whether to store the value and
                // notify.
                SetProperty(ref _id, value);
            }
        }
        /// <summary>
        /// 编码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set
            {
                SetProperty(ref _code, value);
            }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public int Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value);
            }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
            }
        }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                SetProperty(ref _description, value);
            }
        }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type
        {
            get { return _type; }
            set
            {
                SetProperty(ref _type, value);
            }
        }
        /// <summary>
        /// 用途
        /// </summary>
        public string Purpose
        {
            get { return _purpose; }
            set
            {
                SetProperty(ref _purpose, value);
            }
        }
        /// <summary>
        /// IP
        /// </summary>
        public string IP
        {
            get { return _ip; }
            set
            {
                SetProperty(ref _ip, value);
            }
        }
        /// <summary>
        /// 端口
        /// </summary>
        public int Port
        {
            get { return _port; }
            set
            {
                SetProperty(ref _port, value);
            }
        }
        /// <summary>
        /// 用户名
        /// </summary>
        public string LoginName
        {
            get { return _loginname; }
            set
            {
                SetProperty(ref _loginname, value);
            }
        }
        /// <summary>
        /// 密码
        /// </summary>
        public string Passwd
        {
            get { return _passwd; }
            set
            {
                SetProperty(ref _passwd, value);
            }
        }
        /// <summary>
        /// 是否有声音
        /// </summary>
        public bool IsVoice
        {
            get { return _isvoice; }
            set
            {
                SetProperty(ref _isvoice, value);
            }
        }
        /// <summary>
        /// Url and AreaList have no summary of their own; they are stored strings passed through as
        /// given.
        /// </summary>
        public string Url
        {
            get { return _url; }
            set
            {
                SetProperty(ref _url, value);
            }
        }
        /// <summary>
        /// This text is kept apart from the Areas list, and nothing in this class converts between
        /// the two, so updating one leaves the other unchanged.
        /// </summary>
        public string AreaList
        {
            get { return _arealist; }
            set
            {
                SetProperty(ref _arealist, value);
            }
        }

        /// <summary>
        /// 品字区域
        /// </summary>
        public List<Area> Areas
        {
            get { return _areas; }
            set
            {
                SetProperty(ref _areas, value);
            }
        }

        /// <summary>
        /// 绊线区域
        /// </summary>
        public List<Line> Lines
        {
            get { return _lines; }
            set
            {
                SetProperty(ref _lines, value);
            }
        }

        /// <summary>
        /// 维护周期
        /// </summary>
        public string MaintainCycle
        {
            get { return _maintaincycle; }
            set
            {
                SetProperty(ref _maintaincycle, value);
            }
        }

        /// <summary>
        /// 维护时间
        /// </summary>
        public string MaintainTime
        {
            get { return _maintaintime; }
            set
            {
                SetProperty(ref _maintaintime, value);
            }
        }

        public string Rect
        {
            get { return _rect; }
            set
            {
                SetProperty(ref _rect, value);
            }
        }

        /// <summary>
        /// Read-only and computed on every read from _status, with no backing field. For example,
        /// status 2 gives "Red", status 3 gives "Yellow", and 0, 4 or any other value outside 1 to
        /// 3 falls to "Lime".
        /// </summary>
        public string StatusColor
        {
            get
            {
                switch (_status)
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

        public bool IsInit
        {
            get { return _isinit; }
            set
            {
                SetProperty(ref _isinit, value);
            }
        }

        public bool IsChecked
        {
            get { return _ischecked; }
            set
            {
                SetProperty(ref _ischecked, value);
            }
        }

        /// <summary>
        /// Backed by the field _isaddd, which starts true.
        /// </summary>
        public bool IsAdd
        {
            get { return _isaddd; }
            set
            {
                SetProperty(ref _isaddd, value);
            }
        }

        public bool IsUpdate
        {
            get { return _isupdate; }
            set
            {
                SetProperty(ref _isupdate, value);
            }
        }

        /// <summary>
        /// The flag is held as given; in the shown code nothing in this class changes it by itself.
        /// </summary>
        public bool IsOnline
        {
            get { return _isonline; }
            set
            {
                SetProperty(ref _isonline, value);
            }
        }

        public bool IsFinished
        {
            get { return _isfinished; }
            set
            {
                SetProperty(ref _isfinished, value);
            }
        }

        public bool IsRunning
        {
            get { return _isrunning; }
            set
            {
                SetProperty(ref _isrunning, value);
            }
        }
    }
}
