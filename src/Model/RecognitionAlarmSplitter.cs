/*
 * Declares the message shapes exchanged with recognition devices: a general alarm, coal volume,
 * laser ranging, device info, channel analysis and protection switches, online status, and the
 * alarm payload with its boxes, zones and lines. Each shape carries a type, method and seq header
 * with a body, and some add a top-level code and reason. Switch bodies use an int enable or state
 * flag, where the comments mark 0 as off and 1 as on. Channel ids are strings in this group,
 * unlike the int chn of the hold messages.
 */
using AiVideoSystem.ViewModel;
using System.Collections.Generic;
namespace AiVideoSystem.Model
{
    #region 通用报警
    /// <summary>
    /// 通用报警
    /// </summary>
    public class SetCrossAlarm
    {
        public string type;
        public string method;
        public int seq;
        public SetCrossAlarmBody body;

    }

    public class SetCrossAlarmBody
    {
        public int state;
    }

    internal class CrossAlarm
    {
        public string type;
        public string method;
        public int seq;
        public CrossAlarmBody body;
        /// <summary>
        /// code and reason sit at the top level beside body, as in CoalValue and LaserRangingRet.
        /// </summary>
        public int code;
        public string reason;

    }

    internal class CrossAlarmBody
    {
        /// <summary>
        /// ip, address and time are all strings; the same trio opens CoalValueBody and
        /// LaserRangingRetBody.
        /// </summary>
        public string ip;
        public string address;
        public string time;
        public string alarmDescribe;

    }
    #endregion


    #region 煤量
    //启动或者关闭模块
    public class SetCoalValue
    {
        public string type;
        public string method;
        public int seq;
        public SetCoalValueBody body;
    }
    public class SetCoalValueBody
    {
        public int state;// 0 关闭 1 开启
    }

    internal class CoalValue
    {
        public string type;
        public string method;
        public int seq;
        public CoalValueBody body;
        public int code;
        public string reason;
    }

    //煤量数据上报
    internal class CoalValueBody
    {
        public string ip;
        public string address;
        public string time;
        public float coalVolume;// 落煤量 t/l
        /// <summary>
        /// Seconds since the Unix epoch need a long, since an int tops out at 2,147,483,647
        /// seconds.
        /// </summary>
        public long beltTs;//皮带机采样时间 Unix时间戳精确到秒
        public float beltVolume;// 皮带机煤量 t
        public float beltSpd;//皮带机运行速度 m/s
    }
    #endregion

    #region 激光测距
    //启动或者停止模块
    public class SetLaserRanging
    {
        public string type;
        public string method;
        public int seq;
        public SetLaserRangingBody body;
    }

    public class SetLaserRangingBody
    {
        public int state;//0 关闭 1 开启

    }


    //激光测距数据上报
    internal class LaserRangingRet
    {
        public string type;
        public string method;
        public int seq;
        public LaserRangingRetBody body;
        public int code;
        public string reason;
    }

    internal class LaserRangingRetBody
    {
        public string ip;
        public string address;
        public string time;
        /// <summary>
        /// distance and unit arrive as text, matching the string Distance and Unit of the
        /// LaserDistance row.
        /// </summary>
        public string distance;
        public string unit;
    }
    #endregion

    #region 煤量接口

    #region 获取设备配置信息
    internal class GetDeviceInfo
    {
        public string type;
        public string method;
        public int seq;
        /// <summary>
        /// body is fixed to null, so a device-info request carries only its header.
        /// </summary>
        public string body = null;
    }


    internal class GetDeviceInfoResult
    {
        public string type;
        public string method;
        public int seq;
        /// <summary>
        /// code appears here and again inside the body, which also repeats type, method and seq.
        /// </summary>
        public int code;
        public GetDeviceInfoResultBody body;
    }

    internal class GetDeviceInfoResultBody
    {
        public string type;
        public string method;
        public int seq;
        public int code;
        public string sw;
        public string hw;
        public string algoVer;
        public string modVer;
        public string fwVer;
        public string devType;	
        public string sn;	
        public string devId;
        /// <summary>
        /// chnInfo has no initializer, so it is null until filled.
        /// </summary>
        public List<ChnInfo> chnInfo;
    }

    internal class ChnInfo
    {
        public string alarmType;
        public string chnId;
        /// <summary>
        /// enable and online are int flags, not bools, so values other than 0 and 1 pass through
        /// unchecked.
        /// </summary>
        public int enable;
        public string eventType;
        public string ipcIp;		
        public string ipcPassword;	
        public string ipcUser;	
        public int online;
        public string streamUrl;	
    }
    #endregion



    #region 设置通道分析功能
    internal class SetAlarmInfo
    {
        public string type;
        public string method;
        public int seq;
        public SetAlarmInfoBody body;
    }

      internal class SetAlarmInfoBody
    {
        /// <summary>
        /// chnId is a string here, while the hold-task bodies use an int chn.
        /// </summary>
        public string chnId;
        public int enable;
    }

    #endregion

    #region 设置扒口保护功能
    internal class SetProtection
    {
        public string type;
        public string method;
        public int seq;
        public SetProtectionBody body;
    }

    internal class SetProtectionBody
    {
        /// <summary>
        /// Unlike SetAlarmInfoBody, this body also names the device through devId.
        /// </summary>
        public string devId;
        public string chnId;
        public int enable;
    }

    #endregion


    #region 获取扒口保护状态
    internal class GetProtection
    {
        public string type;
        public string method;
        public int seq;
        public GetProtectionBody body;
    }

    internal class GetProtectionBody
    {
        public string chnId;
    }

    internal class GetProtectionResult
    {
        public string type;
        public string method;
        public int seq;
        public GetProtectionResultBody body;
    }

    /// <summary>
    /// The reply body holds only enable with no chnId, leaving the header's seq as the field shared
    /// with the GetProtection that asked.
    /// </summary>
    internal class GetProtectionResultBody
    {
        public int enable;
    }
    #endregion

    #region 扒口保护通道状态变化
    internal class ProtectionStateChange
    {
        public string type;
        public string method;
        public int seq;
        public ProtectionStateChangeBody body;
    }
    /// <summary>
    /// 扒口保护通道状态变化
    /// </summary>
    internal class ProtectionStateChangeBody
    {
        public string chnId;
        public int enable;
    }
    #endregion

    #region IPC连接状态变化
    /// <summary>
    /// IPC连接状态变化
    /// </summary>
    internal class ChnOnlineStatus
    {
        public string type;
        public string method;
        public int seq;
        public ChnOnlineStatusBody body;
    }
    internal class ChnOnlineStatusBody
    {
        public string chnId;
        public int online;
    }
    #endregion

    #region 激光测距值上报
    /// <summary>
    /// 激光测距值上报
    /// </summary>
    internal class LaserRanging
    {
        public string type;
        public string method;
        public int seq;
        public LaserRangingBody body;
    }

    internal class LaserRangingBody
    {
        public string chnId;
        /// <summary>
        /// This distance is keyed by chnId and comes without the unit, ip and time that
        /// LaserRangingRetBody carries.
        /// </summary>
        public string distance;
    }
    #endregion

    #region 上报落煤量、皮带煤量、皮带运行速度
    /// <summary>
    /// 上报落煤量、皮带煤量、皮带运行速度
    /// </summary>
    internal class CoalSpdValue
    {
        public string type;
        public string method;
        public int seq;
        public CoalSpdValueBody body;
    }
    /// <summary>
    /// Same coal and belt values as CoalValueBody, but keyed by chnId instead of ip, address and
    /// time, with an added belt volume state flag.
    /// </summary>
    internal class CoalSpdValueBody
    {
        public string chnId;
        public float coalVolume;// 落煤量 t/l
        public long beltTs;//皮带机采样时间 Unix时间戳精确到秒
        public float beltVolume;// 皮带机煤量 t
        public int beltVolumeState;//皮带机煤量状态 0：正常 1：异常
        public float beltSpd;//皮带机运行速度 m/s
    }
    #endregion

    #region 报警数据结构
    /// <summary>
    /// 报警数据结构
    /// </summary>
    internal class AlarmExtern
    {
        public string chnId;
        public string startTime;
        public string stopTime;
        public string alarmType;
        public string alarmImageId;
        public string desc;
        public int alarmGrade;
        /// <summary>
        /// The field keeps the spelling peolpeCount and holds the count as a string.
        /// </summary>
        public string peolpeCount;
        /// <summary>
        /// boxes has no initializer, so it, zones and lines are null until assigned.
        /// </summary>
        public List<AlarmBoxes> boxes;
        public int steps;
        /// <summary>
        /// zones and lines are nested point lists rather than AlarmZone or AlarmLine objects; each
        /// inner list holds the points of one shape.
        /// </summary>
        public List<List<AlarmPoint>> zones;
        public List<List<AlarmPoint>> lines;
    }

    #region 识别结果矩形框数据
    /// <summary>
    /// 识别结果矩形框数据
    /// </summary>
    internal class AlarmBoxes
    {
        /// <summary>
        /// Same members as BoxesItem in the hold messages, but Score and the coordinates are float
        /// rather than double.
        /// </summary>
        public string name;
        public float Score;
        public int id;
        /// <summary>
        /// nclass alone is a property; the other members are plain fields.
        /// </summary>
        public int nclass { get; set; }
        public float x;
        public float y;
        public float w;
        public float h;

    }
    #endregion

    #region 配置的多边形区域
    /// <summary>
    /// 配置的多边形区域
    /// </summary>
    internal class AlarmZone
    {
        public List<AlarmPoint> zone;
    }
    #endregion

    #region 配置的线段区域
    /// <summary>
    /// 配置的线段区域
    /// </summary>
    internal class AlarmLine
    {
        /// <summary>
        /// p1 and p2 are the two endpoints of one segment.
        /// </summary>
        public AlarmPoint p1;
        public AlarmPoint p2;
    }
    #endregion

    #region 多边形和线段区域坐标点
    /// <summary>
    /// 多边形和线段区域坐标点
    /// </summary>
    internal class AlarmPoint
    {
        public float x;
        public float y;
    }
    #endregion
    #endregion

    #endregion

    internal class MyCanvas
    {
    }
}
