/*
 * Holds one alarm record as bindable properties covering the camera, the AI detection, notice and
 * upload state, and load, plate and counting figures. Each property is a private backing field
 * with a getter and a setter that passes through SetProperty. The class holds no logic of its own
 * and checks no value. Nearly every text field starts as string.Empty rather than null, so readers
 * can call string members before anything is assigned. Counts, weights and speeds are kept as
 * strings, so any parsing or formatting happens in the code that fills or reads them.
 */
using Core.WPF.Binding;

namespace AiVideoSystem.Model
{
    /// <summary>
    /// This class has no access modifier, so it is internal and usable only inside this assembly.
    /// </summary>
    class RealAlarms : BindableBase
    {
        /// <summary>
        /// Id starts at 0 until a caller assigns one. Nothing here keeps ids unique.
        /// </summary>
        private int _id = 0;

        /// <summary>
        /// ID
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                // Every setter in this class follows this pattern. The value goes through
                // SetProperty from BindableBase instead of straight into the field, so any change
                // notification that base class raises reaches bound views.
                SetProperty(ref _id, value);
            }
        }

        private string _cameraname = string.Empty;

        /// <summary>
        /// 摄像头名称
        /// </summary>
        public string CameraName
        {
            get { return _cameraname; }
            set
            {
                SetProperty(ref _cameraname, value);
            }
        }

        private string _status = string.Empty;


        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value);
            }
        }

        /// <summary>
        /// Camera and CameraName are separate strings. Nothing in this class keeps them consistent
        /// with each other or with CameraIp and Address.
        /// </summary>
        private string _camera = string.Empty;

        /// <summary>
        /// 相机
        /// </summary>
        public string Camera
        {
            get { return _camera; }
            set
            {
                SetProperty(ref _camera, value);
            }
        }

        private string _position = string.Empty;

        /// <summary>
        /// 位置
        /// </summary>
        public string Position
        {
            get { return _position; }
            set
            {
                SetProperty(ref _position, value);
            }
        }

        /// <summary>
        /// AiCode and AiName are stored independently, so setting one never updates the other.
        /// </summary>
        private string _aicode = string.Empty;

        /// <summary>
        /// AI代码
        /// </summary>
        public string AiCode
        {
            get { return _aicode; }
            set
            {
                SetProperty(ref _aicode, value);
            }
        }

        private string _ainame = string.Empty;

        /// <summary>
        /// AI名称
        /// </summary>
        public string AiName
        {
            get { return _ainame; }
            set
            {
                SetProperty(ref _ainame, value);
            }
        }

        /// <summary>
        /// Unlike its neighbours, this field starts as the text "0" rather than empty. An unset
        /// channel therefore still reads as a digit string and parses to 0.
        /// </summary>
        private string _aichanel = "0";

        /// <summary>
        /// AI通道
        /// </summary>
        public string AiChanel
        {
            get { return _aichanel; }
            set
            {
                SetProperty(ref _aichanel, value);
            }
        }

        /// <summary>
        /// Type and AlarmType are two separate strings, and no link between them is enforced here.
        /// </summary>
        private string _type = string.Empty;

        /// <summary>
        /// 类别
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
        /// Time and the other time fields are plain strings, so their format is whatever the writer
        /// supplies. No parsing or validation happens on set.
        /// </summary>
        private string _time = string.Empty;

        /// <summary>
        /// 时间
        /// </summary>
        public string Time
        {
            get { return _time; }
            set
            {
                SetProperty(ref _time, value);
            }
        }

        private string _message = string.Empty;

        /// <summary>
        /// 基本内容信息
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                SetProperty(ref _message, value);
            }
        }

        /// <summary>
        /// Picture and Image are independent, so either can be empty while the other is set.
        /// </summary>
        private string _picture = string.Empty;
        /// <summary>
        /// 图片地址
        /// </summary>
        public string Picture
        {
            get { return _picture; }
            set
            {
                SetProperty(ref _picture, value);
            }
        }

        private string _image = string.Empty;

        /// <summary>
        /// 视频切片
        /// </summary>
        public string Image
        {
            get { return _image; }
            set
            {
                SetProperty(ref _image, value);
            }
        }

        /// <summary>
        /// This field pairs with IsNotice below, but the class does not tie them together. A caller
        /// must set both to keep them consistent. For example, IsNotice set to true with an empty
        /// NoticeTime is accepted.
        /// </summary>
        private string _noticetime = string.Empty;


        /// <summary>
        /// 邮件发送时间
        /// </summary>
        public string NoticeTime
        {
            get { return _noticetime; }
            set
            {
                SetProperty(ref _noticetime, value);
            }
        }
        /// <summary>
        /// This starts false, so a fresh record counts as not yet notified.
        /// </summary>
        private bool _isnotice = false;

        /// <summary>
        /// 邮件是否发送
        /// </summary>
        public bool IsNotice
        {
            get { return _isnotice; }
            set
            {
                SetProperty(ref _isnotice, value);
            }
        }
        /// <summary>
        /// This pairs with IsUpload the same way NoticeTime pairs with IsNotice, and neither setter
        /// touches the other.
        /// </summary>
        private string _uploadtime = string.Empty;


        /// <summary>
        /// 上传时间
        /// </summary>
        public string UploadTime
        {
            get { return _uploadtime; }
            set
            {
                SetProperty(ref _uploadtime, value);
            }
        }


        /// <summary>
        /// This starts false, so a new record is not marked for upload until a caller sets it.
        /// </summary>
        private bool _isupload = false;

        /// <summary>
        /// 上传是否允许
        /// </summary>
        public bool IsUpload
        {
            get { return _isupload; }
            set
            {
                SetProperty(ref _isupload, value);
            }
        }
        /// <summary>
        /// Seq is a string, so if two values are compared as strings they order as text; for
        /// example, "10" sorts before "9".
        /// </summary>
        private string _seq = string.Empty;

        /// <summary>
        /// 序列
        /// </summary>
        public string Seq
        {
            get { return _seq; }
            set
            {
                SetProperty(ref _seq, value);
            }
        }




        private string _address = string.Empty;

        /// <summary>
        /// 摄像头地址
        /// </summary>
        public string Address
        {
            get { return _address; }
            set
            {
                SetProperty(ref _address, value);
            }
        }

        /// <summary>
        /// CameraIp is free text, and no address format is checked when it is set.
        /// </summary>
        private string _cameraip = string.Empty;
        /// <summary>
        /// Camera IP
        /// </summary>
        public string CameraIp
        {
            get { return _cameraip; }
            set
            {
                SetProperty(ref _cameraip, value);
            }
        }

        /// <summary>
        /// This is the only int here with a non-zero default, so an unset port reads as 8000, not
        /// 0.
        /// </summary>
        private int _cameraport = 8000;

        /// <summary>
        /// Camera端口
        /// </summary>
        public int CameraPort
        {
            get { return _cameraport; }
            set
            {
                SetProperty(ref _cameraport, value);
            }
        }

        /// <summary>
        /// This field is initialised with "", which is the same value as string.Empty, so it
        /// behaves like the other text fields.
        /// </summary>
        private string _department = "";
        /// <summary>
        /// 科目
        /// </summary>
        public string Department
        {
            get { return _department; }
            set
            {
                SetProperty(ref _department, value);
            }
        }

        private string _alarmtype = string.Empty;

        /// <summary>
        /// 报警类型
        /// </summary>
        public string AlarmType
        {
            get { return _alarmtype; }
            set
            {
                SetProperty(ref _alarmtype, value);
            }
        }

        /// <summary>
        /// StartTime and StopTime carry no ordering rule, so a stop earlier than the start is
        /// accepted.
        /// </summary>
        private string _starttime = string.Empty;
        /// <summary>
        /// 起始时间
        /// </summary>
        public string StartTime
        {
            get { return _starttime; }
            set
            {
                SetProperty(ref _starttime, value);
            }
        }

        private string _stoptime = string.Empty;

        /// <summary>
        /// 结束时间
        /// </summary>
        public string StopTime
        {
            get { return _stoptime; }
            set
            {
                SetProperty(ref _stoptime, value);
            }
        }

        /// <summary>
        /// ImageId is separate from Picture and Image, and nothing here links the id to either of
        /// them.
        /// </summary>
        private string _imageid = string.Empty;

        /// <summary>
        /// 图片编号
        /// </summary>
        public string ImageId
        {
            get { return _imageid; }
            set
            {
                SetProperty(ref _imageid, value);
            }
        }

        private string _alarmdesc = string.Empty;

        /// <summary>
        /// 报警描述
        /// </summary>
        public string AlarmDesc
        {
            get { return _alarmdesc; }
            set
            {
                SetProperty(ref _alarmdesc, value);
            }
        }

        private string _alarmgrade = string.Empty;

        /// <summary>
        /// 报警等级
        /// </summary>
        public string AlarmGrade
        {
            get { return _alarmgrade; }
            set
            {
                SetProperty(ref _alarmgrade, value);
            }
        }



        /// <summary>
        /// Count is text, so a box count of 3 arrives as "3" and needs parsing before arithmetic.
        /// It is not derived from Boxes.
        /// </summary>
        private string _count = string.Empty;

        /// <summary>
        /// 检测到坐标框数量
        /// </summary>
        public string Count
        {
            get { return _count; }
            set
            {
                SetProperty(ref _count, value);
            }
        }

        /// <summary>
        /// Boxes holds the coordinate boxes as one string, unlike HoldAlarm, which keeps a List of
        /// BoxesItem. The layout of the string is up to whoever writes it.
        /// </summary>
        private string _boxes = string.Empty;

        /// <summary>
        /// 坐标框
        /// </summary>
        public string Boxes
        {
            get { return _boxes; }
            set
            {
                SetProperty(ref _boxes, value);
            }
        }

        /// <summary>
        /// Steps is a single string, and no fixed set of values is enforced here.
        /// </summary>
        private string _steps = string.Empty;

        /// <summary>
        /// 阶段
        /// </summary>
        public string Steps
        {
            get { return _steps; }
            set
            {
                SetProperty(ref _steps, value);
            }
        }


        /// <summary>
        /// Zones and Lines each hold names as a single string. If several names are stored, the
        /// separator is chosen by the writer.
        /// </summary>
        private string _zones = string.Empty;

        /// <summary>
        /// 区域名称
        /// </summary>
        public string Zones
        {
            get { return _zones; }
            set
            {
                SetProperty(ref _zones, value);
            }
        }


        private string _lines = string.Empty;

        /// <summary>
        /// 过境线名称
        /// </summary>
        public string Lines
        {
            get { return _lines; }
            set
            {
                SetProperty(ref _lines, value);
            }
        }


        /// <summary>
        /// PerVolume, Volume, Speed and VolumeTs are all strings, so no relation among them is
        /// computed or checked here.
        /// </summary>
        private string _pervolume = string.Empty;

        /// <summary>
        /// 每桶重量
        /// </summary>
        public string PerVolume
        {
            get { return _pervolume; }
            set
            {
                SetProperty(ref _pervolume, value);
            }
        }

        private string _volume = string.Empty;

        /// <summary>
        /// 装车重量
        /// </summary>
        public string Volume
        {
            get { return _volume; }
            set
            {
                SetProperty(ref _volume, value);
            }
        }

        private string _speed = string.Empty;

        /// <summary>
        /// 装车速度
        /// </summary>
        public string Speed
        {
            get { return _speed; }
            set
            {
                SetProperty(ref _speed, value);
            }
        }

        private string _volumets = string.Empty;

        /// <summary>
        /// 装车桶数
        /// </summary>
        public string VolumeTs
        {
            get { return _volumets; }
            set
            {
                SetProperty(ref _volumets, value);
            }
        }

        /// <summary>
        /// Distance is text, and no unit is stored beside it.
        /// </summary>
        private string _distance = string.Empty;

        /// <summary>
        /// 保持警戒距离
        /// </summary>
        public string Distance
        {
            get { return _distance; }
            set
            {
                SetProperty(ref _distance, value);
            }
        }

        /// <summary>
        /// Unit is kept apart from the weight strings, so a reader must pair it with PerVolume and
        /// Volume itself.
        /// </summary>
        private string _unit = string.Empty;

        /// <summary>
        /// 重量单位
        /// </summary>
        public string Unit
        {
            get { return _unit; }
            set
            {
                SetProperty(ref _unit, value);
            }
        }

        /// <summary>
        /// Plate and PlateType are independent strings, so a type can be set while the plate is
        /// empty.
        /// </summary>
        private string _plate = string.Empty;

        /// <summary>
        /// 车牌
        /// </summary>
        public string Plate
        {
            get { return _plate; }
            set
            {
                SetProperty(ref _plate, value);
            }
        }

        private string _platetype = string.Empty;

        /// <summary>
        /// 车牌类型
        /// </summary>
        public string PlateType
        {
            get { return _platetype; }
            set
            {
                SetProperty(ref _platetype, value);
            }
        }

        /// <summary>
        /// CarCount and PeopleCount are strings like Count. An empty value fails int.Parse while
        /// "0" parses to 0, so a caller that parses them must handle the empty start value.
        /// </summary>
        private string _carcount = string.Empty;

        /// <summary>
        /// 车辆数量
        /// </summary>
        public string CarCount
        {
            get { return _carcount; }
            set
            {
                SetProperty(ref _carcount, value);
            }
        }

        private string _peoplecount = string.Empty;

        /// <summary>
        /// 行人数量
        /// </summary>
        public string PeopleCount
        {
            get { return _peoplecount; }
            set
            {
                SetProperty(ref _peoplecount, value);
            }
        }

    }
}
