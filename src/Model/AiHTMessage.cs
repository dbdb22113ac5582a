using System;
using System.Collections.Generic;
using WebSocket4Net;

namespace AiVideoSystem.Model
{
    #region WebSocket

    /// <summary>
    /// One frame envelope shared by requests, replies and notices. The defaults describe a
    /// successful request, so a new instance reads Code "200".
    /// </summary>
    public class AiHTParam : Core.WPF.Binding.BindableBase
    {
        private string _type = "request";
        /// <summary>
        /// 类型(请求 request 响应 response 通知 notice)
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        private string _method = "";
        /// <summary>
        /// 请求类型
        /// </summary>
        public string Method
        {
            get { return _method; }
            set { SetProperty(ref _method, value); }
        }

        private int _seq = 0;
        /// <summary>
        /// 请求序号
        /// </summary>
        public int Seq
        {
            get { return _seq; }
            set { SetProperty(ref _seq, value); }
        }

        /// <summary>
        /// Held as text. Callers compare it with "200" and "600" as strings.
        /// </summary>
        private string _code = "200";
        /// <summary>
        /// 响应代码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value); }
        }

        /// <summary>
        /// Raw JSON of the body object, which is parsed again for each method.
        /// </summary>
        private string _body = string.Empty;
        /// <summary>
        /// 内容体
        /// </summary>
        public string Body
        {
            get { return _body; }
            set { SetProperty(ref _body, value); }
        }
    }

    #endregion WebSocket

    #region DevInfo

    /// <summary>
    /// Settings of one channel inside the device info reply.
    /// </summary>
    public class AiHTChnInfo : Core.WPF.Binding.BindableBase
    {
        private string _alarmType = string.Empty;
        /// <summary>
        /// 报警类型
        /// </summary>
        public string AlarmType
        {
            get { return _alarmType; }
            set { SetProperty(ref _alarmType, value); }
        }

        private string _chnId = string.Empty;
        /// <summary>
        /// 通道编号
        /// </summary>
        public string ChnId
        {
            get { return _chnId; }
            set { SetProperty(ref _chnId, value); }
        }

        private bool _enable = false;
        /// <summary>
        /// 使能
        /// </summary>
        public bool Enable
        {
            get { return _enable; }
            set { SetProperty(ref _enable, value); }
        }

        private string _eventType = string.Empty;
        /// <summary>
        /// 事件类型
        /// </summary>
        public string EventType
        {
            get { return _eventType; }
            set { SetProperty(ref _eventType, value); }
        }

        private string _ipcIp = string.Empty;
        /// <summary>
        /// 二代设备IP
        /// </summary>
        public string IpcIp
        {
            get { return _ipcIp; }
            set { SetProperty(ref _ipcIp, value); }
        }

        private string _ipcPassword = string.Empty;
        /// <summary>
        /// 二代设备密码
        /// </summary>
        public string IpcPassword
        {
            get { return _ipcPassword; }
            set { SetProperty(ref _ipcPassword, value); }
        }

        private string _ipcUser = string.Empty;
        /// <summary>
        /// 二代设备用户
        /// </summary>
        public string IpcUser
        {
            get { return _ipcUser; }
            set { SetProperty(ref _ipcUser, value); }
        }

        private bool _online = false;
        /// <summary>
        /// 在线状态
        /// </summary>
        public bool OnLine
        {
            get { return _online; }
            set { SetProperty(ref _online, value); }
        }

        private string _streamUrl = string.Empty;
        /// <summary>
        /// 流URL
        /// </summary>
        public string StreamUrl
        {
            get { return _streamUrl; }
            set { SetProperty(ref _streamUrl, value); }
        }
    }

    /// <summary>
    /// Filled from the GetDeviceInfo body. The version and type defaults remain whenever the body
    /// leaves those fields out.
    /// </summary>
    public class AiHTDevInfo : Core.WPF.Binding.BindableBase
    {
        /// <summary>
        /// Starts as an empty list, so a body without channel info yields zero channels.
        /// </summary>
        private List<AiHTChnInfo> _chnInfo = new List<AiHTChnInfo>();
        /// <summary>
        /// 通道信息
        /// </summary>
        public List<AiHTChnInfo> ChnInfo
        {
            get { return _chnInfo; }
            set { SetProperty(ref _chnInfo, value); }
        }

        private string _algoVer = "V1.0.0";
        /// <summary>
        /// 算法版本
        /// </summary>
        public string AlgoVer
        {
            get { return _algoVer; }
            set { SetProperty(ref _algoVer, value); }
        }

        private string _devId = string.Empty;
        /// <summary>
        /// 设备ID
        /// </summary>
        public string DevId
        {
            get { return _devId; }
            set { SetProperty(ref _devId, value); }
        }

        private string _devType = "AiCam_L";
        /// <summary>
        /// 设备类型
        /// </summary>
        public string DevType
        {
            get { return _devType; }
            set { SetProperty(ref _devType, value); }
        }

        private string _fwVer = "V1.0.0";
        /// <summary>
        /// Firmware版本
        /// </summary>
        public string FwVer
        {
            get { return _fwVer; }
            set { SetProperty(ref _fwVer, value); }
        }

        private string _hw = "V1.0.1";
        /// <summary>
        /// 硬件版本
        /// </summary>
        public string Hw
        {
            get { return _hw; }
            set { SetProperty(ref _hw, value); }
        }

        private string _sw = "V3.0.2";
        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string Sw
        {
            get { return _sw; }
            set { SetProperty(ref _sw, value); }
        }

        private string _modVer = "V1.0.0";
        /// <summary>
        /// 配置文件版本
        /// </summary>
        public string ModVer
        {
            get { return _modVer; }
            set { SetProperty(ref _modVer, value); }
        }

        private string _sn = string.Empty;
        /// <summary>
        /// 设备出厂序列号
        /// </summary>
        public string Sn
        {
            get { return _sn; }
            set { SetProperty(ref _sn, value); }
        }
    }

    /// <summary>
    /// Time fields for a device clock sync. Request sends these values as quoted strings, not
    /// numbers.
    /// </summary>
    public class AiHTDateInfo
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        public string DevId;

        /// <summary>
        /// 年
        /// </summary>
        public int year;

        /// <summary>
        /// 月
        /// </summary>
        public int mon;

        /// <summary>
        /// 日
        /// </summary>
        public int day;

        /// <summary>
        /// 小时
        /// </summary>
        public int hour;

        /// <summary>
        /// 分钟
        /// </summary>
        public int min;

        /// <summary>
        /// 秒
        /// </summary>
        public int sec;
    }

    /// <summary>
    /// Network settings read back from the device. A field the reply leaves out stays null, and
    /// Request still adds that null under its key.
    /// </summary>
    public class AiHTGetNetInfo
    {
        /// <summary>
        /// IP 地址1
        /// </summary>
        public string ip1;
        /// <summary>
        /// Ip 地址2
        /// </summary>
        public string ip2;
        /// <summary>
        /// 子网掩码
        /// </summary>
        public string netmask;
        /// <summary>
        /// 默认网关
        /// </summary>
        public string gateway;
        /// <summary>
        /// DNS 服务器
        /// </summary>
        public string dns;
        /// <summary>
        /// 网卡 MAC 地址
        /// </summary>
        public string mac ;
    }
    /// <summary>
    /// Network settings for one device, named after the SetNetworkParam body fields.
    /// </summary>
    public class AiHTSetNetInfo
    {
        /// <summary>
        /// 成员 设备ID
        /// </summary>
        public string devId;
        /// <summary>
        /// IP 地址1
        /// </summary>
        public string ip1;
        /// <summary>
        /// IP地址2
        /// </summary>
        public string ip2;
        /// <summary>
        /// 子网掩码
        /// </summary>
        public string netmask;
        /// <summary>
        /// 默认网关
        /// </summary>
        public string gateway;
        /// <summary>
        /// DNS 服务器
        /// </summary>
        public string dns;
    }
    /// <summary>
    /// Run figures exactly as the device sends them. They are kept as strings and no units are
    /// converted.
    /// </summary>
    public class AiHTDevRunInfo
    {
        /// <summary>
        /// 设备运行时间
        /// </summary>
        public string dayTime;
        /// <summary>
        /// CPU 利用率
        /// </summary>
        public string cpuUsage;
        /// <summary>
        /// 内存利用率
        /// </summary>
        public string ramUsage;
        /// <summary>
        /// 文件系统利用率
        /// </summary>
        public string diskUsage;
        /// <summary>
        /// 路由器温度
        /// </summary>
        public string temp;
    }
    /// <summary>
    /// One alarm event of a channel. Time, box, zone and line values stay as the device's own
    /// strings.
    /// </summary>
    public class AiHTAlarmInfo
    {
        /// <summary>
        ///通道 Id
        /// </summary>
        public string chnId;
        /// <summary>
        /// 开始时间
        /// </summary>
        public string startTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public string stopTime ;
        /// <summary>
        /// 报警类型
        /// </summary>
        public string alarmType;
        /// <summary>
        /// 图片 Id
        /// </summary>
        public string alarmImageId ;
        /// <summary>
        /// 描述
        /// </summary>
        public string desc;
        /// <summary>
        /// 报警严重级别
        /// </summary>
        public int alarmGrade;
        /// <summary>
        /// 人数
        /// </summary>
        public int peolpeCount ;
        /// <summary>
        /// 人头坐标
        /// </summary>
        public string boxes ;
        /// <summary>
        /// 步数
        /// </summary>
        public int steps ;
        /// <summary>
        /// 报警区域
        /// </summary>
        public string zones;
        /// <summary>
        /// 报警警戒线
        /// </summary>
        public string lines;
    }
    /// <summary>
    /// Shared by the protection and online status replies, each of which reads only one field. A
    /// field left out of the reply stays 0, which Request reports as disarmed or offline.
    /// </summary>
    public class AiHTOnlyInfo
    {
        /// <summary>
        /// 使能开关
        /// </summary>
        public int enable;
        /// <summary>
        /// 在线状态
        /// </summary>
        public int online ;
    }
    #endregion //DevInfo

    /// <summary>
    /// One alarm configuration row for display binding.
    /// </summary>
    public class Alarm : Core.WPF.Binding.BindableBase
    {
        private string _id = string.Empty;
        /// <summary>
        /// ID
        /// </summary>
        public string ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// 通道编号
        /// </summary>
        private string _code = string.Empty;
        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value); }
        }

        private string _name = string.Empty;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _type = string.Empty;
        /// <summary>
        /// 类型
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        private string _level = string.Empty;
        /// <summary>
        /// 等级
        /// </summary>
        public string Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        private string _wave = string.Empty;
        /// <summary>
        /// 波段
        /// </summary>
        public string Wave
        {
            get { return _wave; }
            set { SetProperty(ref _wave, value); }
        }

        private bool _isreport = false;
        /// <summary>
        /// 上报
        /// </summary>
        public bool IsReport
        {
            get { return _isreport; }
            set { SetProperty(ref _isreport, value); }
        }

        private string _phone = string.Empty;
        /// <summary>
        /// 电话
        /// </summary>
        public string Phone
        {
            get { return _phone; }
            set { SetProperty(ref _phone, value); }
        }
    }
}
