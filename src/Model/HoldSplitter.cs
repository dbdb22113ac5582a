/*
 * Declares the data shapes for the roadheader lens-check link, plus HoldAnalysis, a per-device
 * record of one connection. Each message class carries a type, method and seq header with a typed
 * body, and HoldReturn adds a top-level code and reason. Under Newtonsoft's default mapping,
 * imported here, each public field name is its JSON key, so renaming one changes the wire format.
 */
using AiVideoSystem.ViewModel;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace AiVideoSystem.Model
{
    public class HoldAnalysis
    {
        public bool IsCheck = false;
        public string Ip;
        public string Type;
        public int Port;
        public int FrontChn;
        public int BackChn;
        public WebSocket4Net.WebSocket WebSocket;
        public System.DateTime ConnectTime;
        public int LocalPort;
        /// <summary>
        /// Both dictionaries are created empty with the record, so entries can be added without a
        /// null check; their keys are ints.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> HoldDict = new Dictionary<int, string>();
        public System.Collections.Generic.Dictionary<int, Camera> CameraDict = new Dictionary<int, Camera>();

    }

    #region 掘进机透镜检测

    /// <summary>
    /// 下位机上报的掘进机定位信息
    /// </summary>
    public class PutPosition
    {
        public string type;
        public string method;
        public int seq;
        public PutPositionBody body;
    }

    public class PutPositionBody
    {
        /// <summary>
        /// postion keeps this spelling because the field name is the key it binds to.
        /// </summary>
        public int postion;
        public int direction;
        public int state;//0 开始 1结束
    }


    /// <summary>
    /// 服务端响应掘进机透镜状态变化
    /// </summary>
    internal class HoldReturn
    {
        public string type;
        public string method;
        public int seq;
        public HoldReturnBody body;
        public int code;
        public string reason;
    }

    internal class HoldReturnBody
    {
        public int hold;
        public int state;
        public string time;
        public string alarmDescribe;
    }


    /// <summary>
    /// 掘进机透镜状态变化
    /// </summary>
    internal class SetHoldState
    {
        public string type;
        public string method;
        public int seq;
        public SetHoldStateBody body;
    }

    internal class SetHoldStateBody
    {
        public int chn;
        /// <summary>
        /// Capitalised State is written out under that exact key; Newtonsoft matches names
        /// case-insensitively only when reading.
        /// </summary>
        public int State;
    }


    /// <summary>
    /// 发送配置
    /// </summary>
    internal class RequestHoldTask
    {
        public string type;
        public string method;
        public int seq;
        public RequestHoldTaskBody body;
    }

    internal class RequestHoldTaskBody
    {
        public int enable;
        public float thresh;
        public int chn;
        public int source;
        public string uuid;
        public string uri;
        public int alarmConfirmTime;
        public int alarmLeaveTime;
    }


    /// <summary>
    /// 掘进机透镜检测结果上报
    /// </summary>
    internal class HoldResult
    {
        public string type;
        public string method;
        public int seq;
        public HoldResultBody body;
    }
    internal class HoldResultBody
    {
        public int chn;
        public int alarm;
        public int state;
        public string time;
        public string alarmDescribe;
        /// <summary>
        /// Boxes stays null if the report has no boxes key, so test it before iterating.
        /// </summary>
        public List<BoxesItem> Boxes;
    }

    public class BoxesItem
    {
        public string name;
        public double Score;
        public int id;
        /// <summary>
        /// nclass is an auto-property while its neighbours are fields; Newtonsoft handles both the
        /// same way.
        /// </summary>
        public int nclass { get; set; }
        public double x;
        public double y;
        public double w;
        public double h;
    }
    #endregion
}
