/*
 * Runs a Fleck WebSocket server for downstream clients and, alongside it, WebSocket4Net client
 * connections to the configured analysis servers. Clients register by method: PutPosition tags
 * them HOLD, SetCrossAlarm tags them ALARM, SetCoalValue COAL and SetLaserRanging LASER. A
 * PutPosition call maps the machine position and direction to front and back cameras, picks the
 * analysis server for each, and records which client asked in PortWebSocketDict. Analysis server
 * replies come as JSON in two formats or as binary frames; they are handled on pool threads, drawn
 * as boxes, deduplicated per hold through AlarmHolds, stored as RealAlarms and sent back to that
 * client. Separate polling loops read new alarm, coal and laser rows through AiLogic and push them
 * to every client whose type string holds the matching tag. Replies are only accepted once cv has
 * put a connection into SocketDict and ListeningHoldDetection has set curFrontIp, curFChannel and
 * PortWebSocketDict.
 */
using AiVideoSystem.Logic;
using AiVideoSystem.Model;
using AiVideoSystem.View;
using Core.DB;
using Core.IO;
using Fleck;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using WebSocket4Net;

namespace AiVideoSystem.ViewModel
{
    /// <summary>
    /// Mutable state is kept in instance and static fields and in ConfigSetViewModel.Instance, and
    /// is read and written from the Fleck handlers, from background threads and from thread-pool
    /// work items.
    /// </summary>
    class DataServiceModel
    {
        /// <summary>
        /// Holds connections from OnOpen until OnClose or a rejected message removes them; Stop()
        /// walks this list to shut clients down.
        /// </summary>
        private List<IWebSocketConnection> allSockets = new List<IWebSocketConnection>();
        /// <summary>
        /// Hold numbers, as strings, that have already raised an alarm during the current travel
        /// direction. A hold in this list is reported once and then skipped. ListeningHoldDetection
        /// empties it whenever the direction changes, and CloseWebSocketHoldDetection removes
        /// entries from it.
        /// </summary>
        private List<string> AlarmHolds = new List<string>();
        /// <summary>
        /// Set to true by ListeningHoldDetection once the cameras and connections are resolved; set
        /// back to false by CloseWebSocketHoldDetection and by any client OnClose.
        /// </summary>
        public bool isRunning = false;
        /// <summary>
        /// Used to turn the text trailer of binary frames, and null-data diagnostics, into strings.
        /// </summary>
        private Encoding gb2312 = Encoding.GetEncoding("gb2312");
        /// <summary>
        /// Key is the local port of an outgoing analysis-server connection
        /// (HoldAnalysis.LocalPort). Value is the downstream client that last sent PutPosition for
        /// that server. Each new PutPosition replaces the entry, so alarms from that server go only
        /// to the most recent requester.
        /// </summary>
        private Dictionary<int, IWebSocketConnection> PortWebSocketDict = new Dictionary<int, IWebSocketConnection>();
        /// <summary>
        /// Sequence number for RequestHoldTask messages; it goes up by one for each task sent.
        /// </summary>
        private int seq = 1;
        /// <summary>
        /// Starts at -1, so the first call to ListeningHoldDetection with any direction other than
        /// -1 clears AlarmHolds.
        /// </summary>
        private int lastDirection = -1;
        /// <summary>
        /// IPs of the analysis servers that handle the current front and back cameras. Replies from
        /// any other server IP are dropped by both message handlers.
        /// </summary>
        private string curFrontIp = "";
        private string curBackIp = "";
        /// <summary>
        /// Size of the text trailer at the end of every tag-1 binary frame; DecodeWarningPic takes
        /// the last ExternLen bytes as text and writes the rest as the image.
        /// </summary>
        private int ExternLen = 8192;
        //侦听服务，停止时关闭侦听
        private WebSocketServer server = null;

        /// <summary>
        /// Starts, or restarts, the downstream listener on the given port. A running server is
        /// disposed first so the port can be bound again. Each accepted connection gets its own
        /// OnOpen, OnClose and OnMessage handlers.
        /// </summary>
        public void Start(int port)
        {
            // Sets the Fleck library's global log level, so every server instance logs at debug
            // level.
            FleckLog.Level = LogLevel.Debug;
            if (server != null)
            {
                server.Dispose();
            }
            server = new WebSocketServer("ws://0.0.0.0:" + port);
            // The lambda runs once for each new connection and captures that connection as socket
            // for the handlers below.
            server.Start(socket =>
            {
                //建立连接
                socket.OnOpen = () =>
                {
                    //UI通知
                    ConfigSetViewModel.Instance.ShownDataSendMsg("有客户端连接成功!", 2);
                    //记录日志
                    LocalLog.LogDebug("WebSocket服务端", "有客户端连接接入", "IP:" + socket.ConnectionInfo.ClientIpAddress);

                    // A client is only added here; it becomes a target for pushed data once a
                    // later message registers it in SocketTypeDict.
                    allSockets.Add(socket);
                };
                //关闭连接
                socket.OnClose = () =>
                {
                    //停止检测
                    isRunning = false;
                    //UI通知
                    ConfigSetViewModel.Instance.ShownDataSendMsg("客户端连接关闭!", 2);
                    //记录日志
                    LocalLog.LogDebug("WebSocket服务端", "客户端连接关闭", "IP:" + socket.ConnectionInfo.ClientIpAddress);
                    //如果是护帮，关闭护帮服务端
                    Stop(socket);
                    //移除
                    allSockets.Remove(socket);
                    // Stop(socket) removes the entry only after Close returns, so this second
                    // check covers the case where Close threw and Stop caught it.
                    if (ConfigSetViewModel.Instance.SocketTypeDict.ContainsKey(socket))
                    {
                        ConfigSetViewModel.Instance.SocketTypeDict.Remove(socket);
                    }
                };
                //收到消息
                socket.OnMessage = message =>
                {
                    // Created before the try so the send after the catch always has an object. If
                    // parsing throws, the client receives whatever was built so far, which may be
                    // an empty {}.
                    JObject response = new JObject();
                    try
                    {
                        //UI通知
                        ConfigSetViewModel.Instance.ShownDataSendMsg("客户端发来信息:" + message.Replace("\r", ""), 1);
                        //记录日志
                        LocalLog.LogDebug("WebSocket服务端", "客户端发来信息[" + socket.ConnectionInfo.ClientIpAddress + "]", message);

                        // A cheap substring test done before parsing: the words may appear
                        // anywhere, even inside values. A message that fails it gets code 800,
                        // loses its registration and gets no further reply, because the return
                        // skips the send at the end.
                        if (!message.Contains("type") || !message.Contains("method"))
                        {
                            var error = new JObject();
                            error.Add(new JProperty("code", 800));
                            error.Add(new JProperty("reason", "数据格式不正确"));
                            // Convert.ToString on a JObject gives indented, multi-line JSON; the
                            // Replace calls remove the line breaks so each reply goes out as one
                            // line, with the indent spaces left in.
                            socket.Send(Convert.ToString(error).Replace("\r\n", "").Replace("\n\r", ""));
                            // Stop(socket) closes the connection only when it is registered in
                            // SocketTypeDict.
                            Stop(socket);
                            allSockets.Remove(socket);
                            if (ConfigSetViewModel.Instance.SocketTypeDict.ContainsKey(socket))
                            {
                                ConfigSetViewModel.Instance.SocketTypeDict.Remove(socket);
                            }
                            return;
                        }

                        //远程传输数据
                        //处理客户端上传的煤机位置信息
                        var obj = JObject.Parse(message);
                        // Reset so that the reply below holds only fields from the parsed message.
                        // A JObject.Parse failure on non-JSON text jumps to the catch instead.
                        response = new JObject();
                        // The real key check on the parsed object. When type or method is missing,
                        // obj["method"] and obj["seq"] may be null tokens, and the reply carries
                        // them as JSON null.
                        if (!obj.ContainsKey("type") || !obj.ContainsKey("method"))
                        {
                            response.Add(new JProperty("code", 800));
                            response.Add(new JProperty("reason", "非法数据"));
                            response.Add(new JProperty("type", "response"));
                            response.Add(new JProperty("method", obj["method"]));
                            response.Add(new JProperty("seq", obj["seq"]));
                            response.Add(new JProperty("body", " "));
                        }
                        else
                        {
                            // Dispatches on method. Every known method answers code 200 with the
                            // request's method and seq echoed back, then tags the socket in
                            // SocketTypeDict.
                            switch (obj["method"].ToString())
                            {
                                // Both spellings lead to the same handling.
                                case "PutPostion":
                                case "PutPosition":
                                    //开始监测
                                    PutPosition pp = JsonConvert.DeserializeObject<PutPosition>(message);
                                    //如果（煤机位置信息）开始监测
                                    if (pp.body.state == 1)
                                    {
                                        //服务端
                                        ThreadStart work = delegate
                                        {
                                            try
                                            {
                                                ListeningHoldDetection(pp.body.postion, pp.body.direction, socket);
                                            }
                                            catch (Exception ex)
                                            {
                                                LocalLog.LogError(ex.StackTrace, "开始侦听", ex.Message);
                                            }
                                        };
                                        // Detection runs on a background thread so this handler
                                        // can reply at once. ListeningHoldDetection may sleep-free
                                        // but touches shared state, and any exception it throws is
                                        // only logged.
                                        Thread thread1 = new Thread(work);
                                        thread1.IsBackground = true;
                                        thread1.Start();
                                    }
                                    else//如果（煤机位置信息）停止监测
                                    {
                                        // Any state other than 1 counts as stop: a disable task is
                                        // sent for the current cameras and the front and back
                                        // analysis connections are closed.
                                        LocalLog.LogDebug("WebSocket服务端", "停止侦听", "停止侦听");
                                        //护帮客户端连接
                                        CloseWebSocketHoldDetection();
                                    }
                                    //返回
                                    response.Add(new JProperty("type", "response"));
                                    response.Add(new JProperty("method", obj["method"]));
                                    response.Add(new JProperty("seq", obj["seq"]));
                                    response.Add(new JProperty("body", " "));
                                    response.Add(new JProperty("code", 200));
                                    response.Add(new JProperty("reason", " "));
                                    // The tag is appended to a comma-separated type string unless
                                    // Contains already finds it. Example: a socket that first sent
                                    // SetCrossAlarm holds "ALARM"; after PutPosition it holds
                                    // "ALARM,HOLD". The polling loops later test membership with
                                    // the same Contains.
                                    if (ConfigSetViewModel.Instance.SocketTypeDict.ContainsKey(socket))
                                    {
                                        if (!ConfigSetViewModel.Instance.SocketTypeDict[socket].Contains("HOLD"))
                                        {
                                            ConfigSetViewModel.Instance.SocketTypeDict[socket] += ",HOLD";
                                        }
                                    }
                                    else
                                    {
                                        ConfigSetViewModel.Instance.SocketTypeDict.Add(socket, "HOLD");
                                    }
                                    // This one-entry map is only stored when no "HOLD" entry
                                    // exists yet, and then it seeds that entry with this client.
                                    Dictionary<string, IWebSocketConnection> SocketIpDict = new Dictionary<string, IWebSocketConnection>();
                                    SocketIpDict.Add(socket.ConnectionInfo.ClientIpAddress, socket);
                                    // TypeSocketIpDict maps type to client IP to socket. An IP
                                    // that is already present keeps the socket first stored for
                                    // it, so a later connection from the same IP does not replace
                                    // it.
                                    if (ConfigSetViewModel.Instance.TypeSocketIpDict.ContainsKey("HOLD"))
                                    {
                                        if (!ConfigSetViewModel.Instance.TypeSocketIpDict["HOLD"].ContainsKey(socket.ConnectionInfo.ClientIpAddress))
                                        {
                                            ConfigSetViewModel.Instance.TypeSocketIpDict["HOLD"].Add(socket.ConnectionInfo.ClientIpAddress, socket);
                                        }
                                    }
                                    else
                                    {
                                        ConfigSetViewModel.Instance.TypeSocketIpDict.Add("HOLD", SocketIpDict);
                                    }
                                    break;
                                // Tags the client ALARM, which makes ListeningAlarmDetection push
                                // CrossAlarm notices to it.
                                case "SetCrossAlarm":
                                    //报警
                                    SetCrossAlarm ca = JsonConvert.DeserializeObject<SetCrossAlarm>(message);
                                    //返回
                                    response.Add(new JProperty("type", "response"));
                                    response.Add(new JProperty("method", obj["method"]));
                                    response.Add(new JProperty("seq", obj["seq"]));
                                    response.Add(new JProperty("body", " "));
                                    response.Add(new JProperty("code", 200));
                                    response.Add(new JProperty("reason", " "));
                                    if (ConfigSetViewModel.Instance.SocketTypeDict.ContainsKey(socket))
                                    {
                                        if (!ConfigSetViewModel.Instance.SocketTypeDict[socket].Contains("ALARM"))
                                        {
                                            ConfigSetViewModel.Instance.SocketTypeDict[socket] += ",ALARM";
                                        }
                                    }
                                    else
                                    {
                                        ConfigSetViewModel.Instance.SocketTypeDict.Add(socket, "ALARM");
                                    }
                                    break;
                                // Tags the client COAL, the tag that ListeningCoalDetection looks
                                // for.
                                case "SetCoalValue":
                                    SetCoalValue cv = JsonConvert.DeserializeObject<SetCoalValue>(message);
                                    //返回
                                    response.Add(new JProperty("type", "response"));
                                    response.Add(new JProperty("method", obj["method"]));
                                    response.Add(new JProperty("seq", obj["seq"]));
                                    response.Add(new JProperty("body", " "));
                                    response.Add(new JProperty("code", 200));
                                    response.Add(new JProperty("reason", " "));
                                    if (ConfigSetViewModel.Instance.SocketTypeDict.ContainsKey(socket))
                                    {
                                        if (!ConfigSetViewModel.Instance.SocketTypeDict[socket].Contains("COAL"))
                                        {
                                            ConfigSetViewModel.Instance.SocketTypeDict[socket] += ",COAL";
                                        }
                                    }
                                    else
                                    {
                                        ConfigSetViewModel.Instance.SocketTypeDict.Add(socket, "COAL");
                                    }
                                    break;
                                // Tags the client LASER, the tag that ListeningLaserDetection
                                // looks for.
                                case "SetLaserRanging":
                                    SetLaserRanging lr = JsonConvert.DeserializeObject<SetLaserRanging>(message);
                                    //返回
                                    response.Add(new JProperty("type", "response"));
                                    response.Add(new JProperty("method", obj["method"]));
                                    response.Add(new JProperty("seq", obj["seq"]));
                                    response.Add(new JProperty("body", " "));
                                    response.Add(new JProperty("code", 200));
                                    response.Add(new JProperty("reason", " "));
                                    if (ConfigSetViewModel.Instance.SocketTypeDict.ContainsKey(socket))
                                    {
                                        if (!ConfigSetViewModel.Instance.SocketTypeDict[socket].Contains("LASER"))
                                        {
                                            ConfigSetViewModel.Instance.SocketTypeDict[socket] += ",LASER";
                                        }
                                    }
                                    else
                                    {
                                        ConfigSetViewModel.Instance.SocketTypeDict.Add(socket, "LASER");
                                    }
                                    break;
                                // Unknown methods get code 600 and the client is tagged OTHER, a
                                // tag that none of the push loops match.
                                default:
                                    //返回
                                    response.Add(new JProperty("type", "response"));
                                    response.Add(new JProperty("method", obj["method"]));
                                    response.Add(new JProperty("seq", obj["seq"]));
                                    response.Add(new JProperty("body", " "));
                                    response.Add(new JProperty("code", 600));
                                    response.Add(new JProperty("reason", "暂时不支持"));
                                    ConfigSetViewModel.Instance.SocketTypeDict.Add(socket, "OTHER");
                                    break;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Parse and handling errors are only logged; the reply below is still
                        // sent.
                        LocalLog.LogError(ex.StackTrace, "接收到煤机位置信息", ex.Message);
                    }

                    // The UI copy is compact JSON from SerializeObject, while the wire copy is the
                    // indented text flattened onto one line.
                    ConfigSetViewModel.Instance.ShownDataSendMsg("返回客户端数据：[" + JsonConvert.SerializeObject(response) + "]", 1);
                    string str = Convert.ToString(response);
                    socket.Send(str.Replace("\r\n", "").Replace("\n\r", ""));
                };
            });
        }

        //停止实时监控
        public void Stop()
        {

            // Shuts down every registered client, sends a hold-task stop when a client is tagged
            // HOLD, then disposes the listener. Sockets in allSockets that never registered are
            // not closed here. After the first HOLD client, CloseWebSocketHoldDetection finds
            // webSocketFront already null and sends nothing more.
            try
            {
                foreach (var socket in allSockets)
                {
                    if (ConfigSetViewModel.Instance.SocketTypeDict.ContainsKey(socket))
                    {
                        if (ConfigSetViewModel.Instance.SocketTypeDict[socket].Contains("HOLD"))
                        {
                            CloseWebSocketHoldDetection();
                        }
                        socket.Close();
                        ConfigSetViewModel.Instance.SocketTypeDict.Remove(socket);
                    }
                }
                // Cleared so that a later Start creates a new server instead of disposing this one
                // again.
                if (server != null)
                {
                    server.Dispose();
                    server = null;
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError(ex.StackTrace, "侦听服务关闭", ex.Message);
            }
        }
        //停止实时监控
        public void Stop(IWebSocketConnection socket)
        {
            // Per-client form of Stop: only a client present in SocketTypeDict is closed and
            // unregistered, and the hold task is stopped only when its tags include HOLD.
            try
            {
                if (ConfigSetViewModel.Instance.SocketTypeDict.ContainsKey(socket))
                {
                    if (ConfigSetViewModel.Instance.SocketTypeDict[socket].Contains("HOLD"))
                    {
                        CloseWebSocketHoldDetection();
                    }
                    socket.Close();
                    ConfigSetViewModel.Instance.SocketTypeDict.Remove(socket);
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError(ex.StackTrace, "单个侦听服务关闭", ex.Message);
            }
        }

        /// <summary>
        /// Analysis-server connections picked by ListeningHoldDetection for the current front and
        /// back cameras. They point to the same objects as the matching HoldAnalysis.WebSocket, and
        /// CloseWebSocketHoldDetection sets them to null after use.
        /// </summary>
        public static WebSocket4Net.WebSocket webSocketFront = null;
        public static WebSocket4Net.WebSocket webSocketBack = null;

        //已连接的分析服务端，键是WebSocket,值是对应的护帮端
        private static Dictionary<WebSocket4Net.WebSocket, HoldAnalysis> SocketDict = new Dictionary<WebSocket4Net.WebSocket, HoldAnalysis>();


        // 启动连接分析服务端的线程
        public void HoldStart()
        {
            // cv loops until IsRunning turns false; as a background thread it does not keep the
            // process alive.
            ThreadStart work = new ThreadStart(cv);
            Thread thread = new Thread(work);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Callback shaped for ThreadPool.RegisterWaitForSingleObject. The state argument is
        /// expected to be the RegisteredWaitHandle; on a signal, rather than a timeout, it
        /// unregisters so the callback does not fire again.
        /// </summary>
        public static void WaitProc(object state, bool timedOut)
        {
            if (!timedOut)
            {
                var waitObject = (RegisteredWaitHandle)state;
                if (waitObject != null)
                    waitObject.Unregister(null);
            }
            // 这个语句在触发或者超时都会执行
            LocalLog.LogDebug("线程池处理", "退出", (timedOut ? "超时触发" : "信号触发"));
        }

        //关闭与分析服务端的连接
        public void HoldStop()
        {
            // Closes every analysis connection and clears the reference. If IsRunning is still
            // true, cv creates a fresh connection on its next pass; the old object stays as a key
            // in SocketDict.
            foreach (HoldAnalysis ha in ConfigSetViewModel.Instance.HoldAnalysesList)
            {
                if (ha.WebSocket != null)
                {
                    ha.WebSocket.Close();
                    ha.WebSocket = null;
                }
            }
        }

        //实时监控连接服务端
        private int MaxThreadCount;
        /// <summary>
        /// Connection supervisor. Every 60 seconds it visits each configured HoldAnalysis, creates
        /// missing connections, retires connections that are too old, and reopens closed ones.
        /// </summary>
        private void cv()
        {
            int MinThreadCount;
            // Only the first out value, the maximum worker-thread count, is logged; the second
            // receives the completion-port maximum.
            ThreadPool.GetMaxThreads(out MaxThreadCount, out MinThreadCount);
            LocalLog.LogDebug("连接服务端", "服务器个数:" + ConfigSetViewModel.Instance.HoldAnalysesList.Count, "线程池最大线程数：" + MaxThreadCount);
            // IsRunning is checked once per pass, so after it turns false the loop can run up to
            // one more 60-second sleep before it ends.
            while (ConfigSetViewModel.Instance.IsRunning)
            {
                //创建WebSocket
                for (int i = 0; i < ConfigSetViewModel.Instance.HoldAnalysesList.Count; i++)
                {
                    try
                    {
                        HoldAnalysis ha = ConfigSetViewModel.Instance.HoldAnalysesList[i];

                        string url = string.Format("ws://{0}:{1}", ha.Ip, ha.Port);
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("连接分析服务端：[" + url + "]", 1);
                        LocalLog.LogDebug("连接服务端", "检查连接:" + url, "连接状态:" + (ha.WebSocket == null ? "Null" : ha.WebSocket.State.ToString()));
                        if (ha.WebSocket == null)
                        {
                            // A new connection sends a ping every 60000 ms and uses a 40960-byte
                            // receive buffer. ConnectTime records when it was made, for the age
                            // limits applied in the else branch.
                            ha.WebSocket = new WebSocket4Net.WebSocket(url);
                            ha.WebSocket.AutoSendPingInterval = 60000;
                            ha.WebSocket.ReceiveBufferSize = 40960;
                            ha.ConnectTime = System.DateTime.Now;
                            ha.WebSocket.Opened += new EventHandler(WebSocket4Net_Opened);
                            ha.WebSocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(websocket_Error);
                            ha.WebSocket.Closed += new EventHandler(websocket_Closed);
                            //按分析服务端类型接收消息
                            if (ha.Type.ToUpper().Equals("ZA") || ha.Type.ToUpper().Equals("YY"))
                            {
                                ha.WebSocket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(WebSocket4Net_HoldReceivedZA);
                            }
                            else
                            {
                                ha.WebSocket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(WebSocket4Net_HoldReceivedHT);
                            }
                            ha.WebSocket.DataReceived += new EventHandler<DataReceivedEventArgs>(WebSocket4Net_DataReceived);
                            // Open is asynchronous, so the loop below polls LocalEndPoint, which
                            // stays null until the TCP connection exists.
                            ha.WebSocket.Open();
                            // Trace of the wait: the check runs after each 1 s sleep with waitTime
                            // 0, 1, … 6 failing the > 6 test; on the eighth sleep waitTime is 7,
                            // so the code gives up after about 8 seconds and closes the socket.
                            int waitTime = 0;
                            try
                            {
                                while (ha.WebSocket != null && ha.WebSocket.LocalEndPoint == null)
                                {
                                    Thread.Sleep(1000);
                                    if (waitTime++ > 6)
                                    {
                                        ConfigSetViewModel.Instance.ShownDataReciveMsg("未连接上服务器：[" + url + "]", 2);
                                        LocalLog.LogDebug("连接服务端", "未连接上服务器", url);
                                        if (ha.WebSocket != null)
                                        {
                                            ha.WebSocket.Close();
                                        }
                                        break;
                                    }
                                }
                                // Only a connection that has a local endpoint is kept: its local
                                // port is stored as LocalPort and it is added to SocketDict, which
                                // both message handlers need in order to accept its data.
                                // Otherwise the reference is cleared so the next pass tries again.
                                if (ha.WebSocket != null)
                                {
                                    if (ha.WebSocket.LocalEndPoint != null)
                                    {
                                        ha.LocalPort = ((IPEndPoint)ha.WebSocket.LocalEndPoint).Port;
                                        SocketDict.Add(ha.WebSocket, ha);
                                        LocalLog.LogDebug("连接服务端", "Url = " + url, "连接结果 = " + ha.WebSocket.State.ToString());
                                    }
                                    else
                                    {
                                        ha.WebSocket = null;
                                    }
                                }
                                else
                                {
                                    LocalLog.LogDebug("连接服务端", "连接失败", url);
                                }
                            }
                            catch (Exception e)
                            {
                                LocalLog.LogError("连接服务端", "连接[" + url + "]失败", e.Message);
                            }
                        }
                        else
                        {
                            // Handling of an existing connection. Connecting for more than 600 s
                            // since ConnectTime means it is dropped. Open for more than 3600 s
                            // means it is closed and dropped, so a fresh one is made on the
                            // following pass, 60 s later. Closing or Closed means Open is called
                            // again on the same object, and ConnectTime is not reset. Any other
                            // state means it is disposed and dropped.
                            WebSocketState ws = ha.WebSocket.State;
                            switch (ws)
                            {
                                case WebSocketState.None:
                                    break;
                                case WebSocketState.Connecting:
                                    if ((System.DateTime.Now - ha.ConnectTime).TotalSeconds > 600)
                                    {
                                        LocalLog.LogDebug("连接服务端", "Connecting 600s", ha.WebSocket.State.ToString());
                                        ha.WebSocket.Close();
                                        ha.WebSocket.Dispose();
                                        ha.WebSocket = null;
                                    }
                                    break;
                                case WebSocketState.Open:
                                    if ((System.DateTime.Now - ha.ConnectTime).TotalSeconds > 3600)
                                    {
                                        LocalLog.LogDebug("连接服务端", "关闭重新连接", ha.WebSocket.State.ToString());
                                        ha.WebSocket.Close();
                                        ha.WebSocket.Dispose();
                                        ha.WebSocket = null;
                                    }
                                    break;
                                case WebSocketState.Closing:
                                    LocalLog.LogDebug("连接服务端", "Closing", ha.WebSocket.State.ToString());
                                    ha.WebSocket.Open();
                                    break;
                                case WebSocketState.Closed:
                                    LocalLog.LogDebug("连接服务端", "Closed 重新连接", ha.WebSocket.State.ToString());
                                    ha.WebSocket.Open();
                                    break;
                                default:
                                    LocalLog.LogDebug("连接服务端", "Default 重新建立", ha.WebSocket.State.ToString());
                                    ha.WebSocket.Dispose();
                                    ha.WebSocket = null;
                                    break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LocalLog.LogError("连接服务端", "创建连接失败", e.Message);
                    }
                }
                // 60000 ms between passes over the server list.
                Thread.Sleep(60000);
            }
        }

        //远程监控启动
        public string ListeningHoldDetection(int position, int direction, IWebSocketConnection sockerServer)
        {
            // Maps the machine position and direction to the four hold cameras and publishes them
            // in ConfigSetViewModel.Instance. It then picks the analysis connections for the front
            // and back cameras and links the front server's local port to the requesting client.
            // It returns "" on a lookup failure, "停止" or "未启动" for direction 0 or -1, and "OK"
            // otherwise.
            LocalLog.LogDebug("连接服务端", "煤机位置：" + position.ToString(), "方向：" + direction.ToString());
            //容错
            if (position >= ConfigSetViewModel.Instance.PositionCameras.Count - ConfigSetViewModel.Instance.ReservePosition)
            {
                // Clamps position to the range [ReservePosition, Count − ReservePosition].
                // Example: 100 cameras with reserve 5 turn 98 into 95 and 2 into 5. The upper
                // bound is applied first, so if the range is empty (8 cameras, reserve 5) the
                // lower bound wins: 3 becomes 5.
                position = ConfigSetViewModel.Instance.PositionCameras.Count - ConfigSetViewModel.Instance.ReservePosition;
            }
            if (position <= ConfigSetViewModel.Instance.ReservePosition)
            {
                position = ConfigSetViewModel.Instance.ReservePosition;
            }
            // A change in travel direction starts a new pass, so holds that alarmed during the
            // previous pass may alarm again.
            if (direction != lastDirection)
            {
                AlarmHolds.Clear();
                lastDirection = direction;
            }
            // -1 marks values that were never set when the error log below prints them.
            int frontNum1 = -1, frontNum2 = -1, backNum1 = -1, backNum2 = -1;
            try
            {
                // Position is 1-based, so the camera entry is at index position − 1. In the
                // working direction the "1" cameras come first and presets and traces 0–3 are
                // used. Against it the pair order is swapped and presets and traces 4–7 are used.
                // CheckIndex turns each camera identifier string into an index into HoldCameras.
                if (direction == ConfigSetViewModel.Instance.WorkDirection)
                {
                    //前摄像头
                    PositionCamera pc = ConfigSetViewModel.Instance.PositionCameras[position - 1];
                    frontNum1 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Left1.ToString()];
                    frontNum2 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Left2.ToString()];
                    //后摄像头
                    backNum1 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Right1.ToString()];
                    backNum2 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Right2.ToString()];

                    ConfigSetViewModel.Instance.CurrentPreset[0] = ConfigSetViewModel.Instance.PositionCameras[position - 1].Preset[0];
                    ConfigSetViewModel.Instance.CurrentPreset[1] = ConfigSetViewModel.Instance.PositionCameras[position - 1].Preset[1];
                    ConfigSetViewModel.Instance.CurrentPreset[2] = ConfigSetViewModel.Instance.PositionCameras[position - 1].Preset[2];
                    ConfigSetViewModel.Instance.CurrentPreset[3] = ConfigSetViewModel.Instance.PositionCameras[position - 1].Preset[3];

                    ConfigSetViewModel.Instance.Trace1 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Trace[0].ToString()]; ;
                    ConfigSetViewModel.Instance.Trace2 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Trace[1].ToString()]; ;
                    ConfigSetViewModel.Instance.Trace3 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Trace[2].ToString()]; ;
                    ConfigSetViewModel.Instance.Trace4 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Trace[3].ToString()]; ;
                }
                else
                {
                    //前摄像头
                    frontNum1 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Left2.ToString()];
                    frontNum2 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Left1.ToString()];
                       
                    //后摄像头
                    backNum1 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Right2.ToString()];
                    backNum2 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Right1.ToString()];

                    ConfigSetViewModel.Instance.CurrentPreset[0] = ConfigSetViewModel.Instance.PositionCameras[position - 1].Preset[4];
                    ConfigSetViewModel.Instance.CurrentPreset[1] = ConfigSetViewModel.Instance.PositionCameras[position - 1].Preset[5];
                    ConfigSetViewModel.Instance.CurrentPreset[2] = ConfigSetViewModel.Instance.PositionCameras[position - 1].Preset[6];
                    ConfigSetViewModel.Instance.CurrentPreset[3] = ConfigSetViewModel.Instance.PositionCameras[position - 1].Preset[7];

                    ConfigSetViewModel.Instance.Trace1 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Trace[4].ToString()]; ;
                    ConfigSetViewModel.Instance.Trace2 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Trace[5].ToString()]; ;
                    ConfigSetViewModel.Instance.Trace3 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Trace[6].ToString()]; ;
                    ConfigSetViewModel.Instance.Trace4 = ConfigSetViewModel.Instance.CheckIndex[ConfigSetViewModel.Instance.PositionCameras[position - 1].Trace[7].ToString()]; ;
                }
            }
            catch (Exception ex)
            {
                // A missing CheckIndex key or an out-of-range index ends the call here; none of
                // the published state has been changed yet.
                LocalLog.LogError("计算前后摄像头的位置", "frontNum1=" + frontNum1.ToString() + ",backNum1=" + backNum1.ToString(), ex.Message);
                return "";
            }
            // Only the first camera of each pair is published as FrontNum and BackNum; the
            // handlers use these to build their "not this camera" messages.
            ConfigSetViewModel.Instance.FrontNum = frontNum1;
            ConfigSetViewModel.Instance.BackNum = backNum1;
            ConfigSetViewModel.Instance.CurrentPosition = position;
            ConfigSetViewModel.Instance.CurrentDirection = direction;
            var msg= "当前位置：" + position.ToString() + "，方向：" + direction.ToString() + " 前摄像头：[" + frontNum1.ToString() + "]后摄像头：[" + backNum1.ToString() + "]";
            ConfigSetViewModel.Instance.ShownDataReciveMsg(msg, 1);
            LocalLog.LogDebug("连接服务端", "计算摄像头位置", msg);
            // For direction 0 and -1 the positions are published but no connection is chosen. Both
            // receive handlers that check direction drop every message while CurrentDirection is
            // below 1.
            if (direction == 0)
            {
                ConfigSetViewModel.Instance.CurrentDirection = 0;
                return "停止";
            }
            if (direction == -1)
            {
                ConfigSetViewModel.Instance.CurrentDirection = -1;
                return "未启动";
            }
            cameraFront1 = ConfigSetViewModel.Instance.HoldCameras[frontNum1];
            cameraBack1 = ConfigSetViewModel.Instance.HoldCameras[backNum1];
            cameraFront2 = ConfigSetViewModel.Instance.HoldCameras[frontNum2];
            cameraBack2 = ConfigSetViewModel.Instance.HoldCameras[backNum2];
            try
            {
                // Picks the first analysis server whose Ip equals the front camera's HostIp. Its
                // CameraDict entry for the channel is replaced, and the server's LocalPort is
                // linked to the requesting client so alarms go back to it. If no server matches,
                // curFrontIp and webSocketFront keep their previous values.
                string server = cameraFront1.HostIp;
                curFChannel = cameraFront1.Chn;
                foreach (HoldAnalysis ha in ConfigSetViewModel.Instance.HoldAnalysesList)
                {
                    if (ha.Ip.Equals(server))
                    {
                        curFrontIp = ha.Ip;
                        webSocketFront = ha.WebSocket;
                        if (ha.CameraDict.ContainsKey(cameraFront1.Chn))
                        {
                            ha.CameraDict.Remove(cameraFront1.Chn);
                        }
                        ha.CameraDict.Add(cameraFront1.Chn, cameraFront1);
                        if (PortWebSocketDict.ContainsKey(ha.LocalPort))
                        {
                            PortWebSocketDict.Remove(ha.LocalPort);
                        }
                        PortWebSocketDict.Add(ha.LocalPort, sockerServer);
                        break;
                    }
                }
                server = cameraBack1.HostIp;
                curBChannel = cameraBack1.Chn;
                // The back server is looked up only when back checking is on and the host has
                // changed, so repeated positions served by the same back host leave webSocketBack
                // as it is.
                if (ConfigSetViewModel.Instance.IsCheckBack && !server.Equals(curBackIp))
                {
                    foreach (HoldAnalysis ha in ConfigSetViewModel.Instance.HoldAnalysesList)
                    {
                        if (ha.Ip.Equals(server))
                        {
                            curBackIp = ha.Ip;
                            webSocketBack = ha.WebSocket;
                            break;
                        }
                    }
                }
                
                // Only reached when every lookup above succeeded.
                isRunning = true;
            }
            catch (Exception ex)
            {
                LocalLog.LogError("取护帮摄像头的websocket连接", ConfigSetViewModel.Instance.IsCheckBack? "不检测后护帮":"检测后护帮", ex.Message);
            }
            // Returns "OK" even when the try above logged an exception.
            return "OK";
        }
        /// <summary>
        /// Cameras and channels chosen by the latest ListeningHoldDetection. curFChannel decides
        /// which replies may raise alarms; curBChannel only decides which boxes are drawn in the
        /// back list and which picture suffix is used.
        /// </summary>
        Camera cameraFront1 = null;
        Camera cameraBack1 = null;
        Camera cameraFront2 = null;
        Camera cameraBack2 = null;
        int curFChannel = 0;
        int curBChannel = 0;
        //远程监控关闭
        private void CloseWebSocketHoldDetection()
        {
            // Sends a RequestHoldTask with enable 0 for the front camera, then for the back camera
            // when back checking is on, and closes each connection after the send. The request
            // object is reused: the back send overwrites the camera fields, and seq goes up each
            // time, so seq 1 gives front 1, back 2, next call 3. Because webSocketFront is the
            // same object as HoldAnalysis.WebSocket, that entry is left Closed and cv's next pass
            // calls Open on it again.
            ConfigSetViewModel.Instance.ShownDataReciveMsg("断开连接", 2);
            try
            {
                RequestHoldTask rht = new RequestHoldTask();
                
                if (cameraFront1!=null && webSocketFront != null)
                {
                    rht.body = new RequestHoldTaskBody();
                    rht.type = "request";
                    rht.method = "RequestHoldTask";
                    rht.seq = seq++;
                    rht.body.enable = 0;
                    rht.body.thresh = ConfigSetViewModel.Instance.Threshold;
                    rht.body.chn = cameraFront1.Chn;
                    rht.body.source = 1;
                    rht.body.uuid = cameraFront1.Uid;
                    rht.body.uri = cameraFront1.Url;
                    rht.body.alarmConfirmTime = ConfigSetViewModel.Instance.AlarmConfirmTime;
                    rht.body.alarmLeaveTime = ConfigSetViewModel.Instance.AlarmLeaveTime;
                    webSocketFront.Send(JsonConvert.SerializeObject(rht));
                    // A short pause after Send, before Close runs on the same connection.
                    Thread.Sleep(10);
                    webSocketFront.Close();
                    webSocketFront = null;
                    AlarmHolds.Remove(cameraFront1.Code);
                }
                // rht.body is null here only when the front block was skipped, so the envelope
                // fields are filled in once for this send.
                if (ConfigSetViewModel.Instance.IsCheckBack && cameraBack1 != null && webSocketBack != null)
                {
                    if (rht.body == null)
                    {
                        rht.body = new RequestHoldTaskBody();
                        rht.type = "request";
                        rht.method = "RequestHoldTask";
                    }
                    rht.seq = seq++;
                    rht.body.enable = 0;
                    rht.body.thresh = ConfigSetViewModel.Instance.Threshold;
                    rht.body.chn = cameraBack1.Chn;
                    rht.body.source = 1;
                    rht.body.uuid = cameraBack1.Uid;
                    rht.body.uri = cameraBack1.Url;
                    rht.body.alarmConfirmTime = ConfigSetViewModel.Instance.AlarmConfirmTime;
                    rht.body.alarmLeaveTime = ConfigSetViewModel.Instance.AlarmLeaveTime;
                    webSocketBack.Send(JsonConvert.SerializeObject(rht));
                    Thread.Sleep(100);
                    webSocketBack.Close();
                    webSocketBack = null;
                    LocalLog.LogDebug("连接服务", "断开连接", "不再侦听");
                    AlarmHolds.Remove(cameraBack1.Code);
                }
                LocalLog.LogDebug("断开连接", "监控摄像头列表", ConfigSetViewModel.Instance.ChnHoldDict.ToString());
                // Cleared even when neither connection was set and nothing was sent.
                isRunning = false;
            }
            catch (Exception ex)
            {
                LocalLog.LogError(ex.StackTrace, "断开连接出错", ex.Message);
            }
        }
        //煤机位置查询及报警
        public void QueryAndSend()
        {
            // Runs the alarm polling loop on a background thread, so the caller returns at once.
            ThreadStart work = delegate
            {
                ListeningAlarmDetection();
            };

            Thread thread1 = new Thread(work);

            thread1.IsBackground = true;
            thread1.Start();
        }

        /// <summary>
        /// Polls the alarm table and pushes each new row as a CrossAlarm notice to ALARM clients.
        /// It starts from the current maximum id so rows stored before start-up are not sent. maxId
        /// moves to the largest id seen: starting at 120 with a batch of ids 121 and 123, the next
        /// query passes 123.
        /// </summary>
        public string ListeningAlarmDetection()
        {
            List<RealAlarms> alarms;
            AiLogic aiLogic = new AiLogic();
            int maxId = aiLogic.GetMaxRealAlarms();
            //系统在运行，则继续运行
            while (ConfigSetViewModel.Instance.IsRunning)
            {
                alarms = aiLogic.GetNewRealAlarms(maxId);
                if (alarms != null && alarms.Count > 0)
                {
                    foreach (RealAlarms alarm in alarms)
                    {
                        if (alarm.Id > maxId)
                        {
                            maxId = alarm.Id;
                        }
                        CrossAlarm ca = new CrossAlarm();
                        ca.body = new CrossAlarmBody();
                        ca.type = "notice";
                        ca.method = "CrossAlarm";
                        ca.code = 200;
                        // TryParse leaves seq at 0 when the stored Seq is not a number, instead of
                        // throwing.
                        Int32.TryParse(alarm.Seq, out ca.seq);
                        ca.reason = " ";
                        ca.body.ip = alarm.CameraIp;
                        ca.body.address = alarm.Address;
                        ca.body.time = alarm.Time;
                        ca.body.alarmDescribe = alarm.AlarmDesc;
                        LocalLog.LogDebug("数据发送", "发送报警", JsonConvert.SerializeObject(ca));
                        foreach (var stype in ConfigSetViewModel.Instance.SocketTypeDict.ToArray())  //副本：客户端可能同时加入或断开
                        {
                            // Uses the same substring membership as the registration code, so
                            // "ALARM,HOLD" matches.
                            if (stype.Value.Contains("ALARM"))
                            {
                                stype.Key.Send(JsonConvert.SerializeObject(ca));
                            }
                        } 
                        //是否接收工作交换机数据
                        if (!ConfigSetViewModel.Instance.DataReciveServer.IsRunning)
                        {
                            // While the data receive server is stopped, alarms are added to
                            // AlarmsList here; while it runs, this loop leaves AlarmsList alone.
                            ConfigSetViewModel.Instance.AlarmsList.Add(alarm);
                        }
                        
                    }
                }
                //刷新频率
                Thread.Sleep(ConfigSetViewModel.Instance.QueryInerval);
            }
            // Reached only after IsRunning turns false.
            return "OK";
        }

        /// <summary>
        /// Same polling pattern for coal readings, pushed to COAL clients. Unlike the alarm loop,
        /// maxId starts at 0, so the first query passes 0 rather than the current maximum.
        /// </summary>
        public string ListeningCoalDetection()
        {
            List<CoalWeight> alarms;
            AiLogic aiLogic = new AiLogic();
            int maxId = 0;
            //系统在运行，则继续运行
            while (ConfigSetViewModel.Instance.IsRunning)
            {
                alarms = aiLogic.GetNewCoalWeight(maxId);
                if (alarms != null && alarms.Count > 0)
                {
                    foreach (CoalWeight alarm in alarms)
                    {
                        if (alarm.Id > maxId)
                        {
                            maxId = alarm.Id;
                        }
                        CoalValue ca = new CoalValue();
                        ca.body = new CoalValueBody();
                        ca.type = "notice";
                        ca.method = "CrossAlarm";
                        ca.code = 200;
                        ca.seq = Convert.ToInt32(alarm.Seq);
                        ca.reason = " ";
                        ca.body.ip = alarm.CameraIp;
                        ca.body.address = alarm.Address;
                        ca.body.time = alarm.Time;
                        // The stored values are converted to float for coalVolume, beltVolume and
                        // beltSpd, and to long for beltTs.
                        ca.body.coalVolume = (float)Convert.ToDouble(alarm.PerVolume);
                        ca.body.beltVolume = (float)Convert.ToDouble(alarm.Volume);
                        ca.body.beltTs= Convert.ToInt64(alarm.VolumeTs);
                        ca.body.beltSpd = (float)Convert.ToDouble(alarm.Speed);
                        LocalLog.LogDebug("数据发送", "发送重量", JsonConvert.SerializeObject(ca));
                        foreach (var stype in ConfigSetViewModel.Instance.SocketTypeDict.ToArray())  //副本：客户端可能同时加入或断开
                        {
                            if (stype.Value.Contains("COAL"))
                            {
                                stype.Key.Send(JsonConvert.SerializeObject(ca));
                            }
                        }

                    }
                }
                //刷新频率
                Thread.Sleep(ConfigSetViewModel.Instance.QueryInerval);
            }
            return "OK";
        }

        /// <summary>
        /// Same polling pattern for laser distances, pushed to LASER clients, with maxId starting
        /// at 0.
        /// </summary>
        public string ListeningLaserDetection()
        {
            List<LaserDistance> alarms;
            AiLogic aiLogic = new AiLogic();
            int maxId = 0;
            //系统在运行，则继续运行
            while (ConfigSetViewModel.Instance.IsRunning)
            {
                alarms = aiLogic.GetNewLaserDistance(maxId);
                if (alarms != null && alarms.Count > 0)
                {
                    foreach (LaserDistance alarm in alarms)
                    {
                        if (alarm.Id > maxId)
                        {
                            maxId = alarm.Id;
                        }
                        LaserRangingRet ca = new LaserRangingRet();
                        ca.body = new LaserRangingRetBody();
                        ca.type = "notice";
                        ca.method = "CrossAlarm";
                        ca.code = 200;
                        ca.seq = Convert.ToInt32(alarm.Seq);
                        ca.reason = " ";
                        ca.body.ip = alarm.CameraIp;
                        ca.body.address = alarm.Address;
                        ca.body.time = alarm.Time;
                        ca.body.distance = alarm.Distance;
                        ca.body.unit = alarm.Unit;
                        LocalLog.LogDebug("数据发送", "发送距离", JsonConvert.SerializeObject(ca));
                        foreach (var stype in ConfigSetViewModel.Instance.SocketTypeDict.ToArray())  //副本：客户端可能同时加入或断开
                        {
                            if (stype.Value.Contains("LASER"))
                            {
                                stype.Key.Send(JsonConvert.SerializeObject(ca));
                            }
                        }

                    }
                }
                //刷新频率
                Thread.Sleep(ConfigSetViewModel.Instance.QueryInerval);
            }
            return "OK";
        }

        /// <summary>
        /// Handler for the type/body JSON format. It returns at once unless the machine is moving
        /// (CurrentDirection ≥ 1) and a worker thread is free. The real work runs as a pool item:
        /// it checks the connection, accepts only notices from the current front or back server,
        /// draws boxes, and for an alarm on the front channel records it once per hold and sends it
        /// to the client linked to this connection.
        /// </summary>
        private void WebSocket4Net_HoldReceivedHT(object sender, MessageReceivedEventArgs e)
        {
            if (ConfigSetViewModel.Instance.CurrentDirection < 1)
            {
                return;
            }
            //检查线程池是否可用
            int minWorketThreads;
            int minCompletionPortThreads;
            ThreadPool.GetAvailableThreads(out minWorketThreads, out minCompletionPortThreads);
            // When no worker thread is available the message is dropped instead of queued.
            if (minWorketThreads == 0)
            {
                LocalLog.LogDebug("服务方数据接收", "线程池已满", "线程池中线程数：" + minWorketThreads.ToString());
                return;
            }
            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
                {
                    string ms = "接收到数据；";
                    try
                    {
                        WebSocket4Net.WebSocket websocket = sender as WebSocket4Net.WebSocket;
                        // The connection may have closed between the event and the pool thread
                        // running this item.
                        if (websocket == null || websocket.State == WebSocketState.Closed || websocket.LocalEndPoint == null)
                        {
                            LocalLog.LogDebug("服务方数据接收", "连接不存在或已断开", "返回");
                            return;
                        }
                        // Only connections that cv added to SocketDict after a confirmed connect
                        // are accepted.
                        if (!SocketDict.ContainsKey(websocket))
                        {
                            LocalLog.LogDebug("服务方数据接收", "队列无此连接（" + SocketDict.Count.ToString() + "）", "返回");
                            return;
                        }
                        HoldAnalysis ha = SocketDict[websocket];
                        ms += "websocket正常；";
                        if (!SocketDict.ContainsKey(websocket))
                        {
                            IPEndPoint point = (IPEndPoint)websocket.LocalEndPoint;
                            LocalLog.LogDebug("服务方数据接收", "非侦听数据", "端口:" + point.Port.ToString());
                            return;
                        }
                        ms += "websocket在列表中；";

                        // Messages without both type and body are logged and ignored.
                        JObject received = JObject.Parse(e.Message);
                        if (!received.ContainsKey("type") || !received.ContainsKey("body"))
                        {
                            LocalLog.LogDebug("服务方数据接收", "没有type/body字段,不做处理", e.Message);
                            return;
                        }
                        ms += "数据中包含type和body字段；";
                        //检测结果数据解析
                        if (received["type"].ToString().Equals("notice"))
                        {
                            HoldResult result = JsonConvert.DeserializeObject<HoldResult>(e.Message);
                            HoldAnalysis ha1 = SocketDict[websocket];

                            // Replies from servers other than the current front or back one are
                            // shown in the UI and discarded.
                            if (!ha1.Ip.Equals(curFrontIp) && !ha1.Ip.Equals(curBackIp))
                            {
                                ConfigSetViewModel.Instance.ShownDataSendMsg("不是本次监控的摄像头[" + ha1.Ip + "] 不在 [" + ConfigSetViewModel.Instance.HoldCameras[ConfigSetViewModel.Instance.FrontNum].HostIp + "," + ConfigSetViewModel.Instance.HoldCameras[ConfigSetViewModel.Instance.BackNum].HostIp + "]中", 0);
                                return;
                            }
                            ms += "notice类型是本护帮数据；";
                            // Either alarm 1 or state 3 counts as an alarm result; anything else
                            // only updates the drawn boxes in the else branch.
                            if (result.body.alarm==1||result.body.state == 3)
                            {
                                if (websocket.State == WebSocketState.Closed)
                                {
                                    ConfigSetViewModel.Instance.ShownDataReciveMsg("连接已断开", 1);
                                    LocalLog.LogDebug("服务方数据接收", "连接已断开", "返回");
                                    return;
                                }
                                ms += "接收到报警=" + websocket.State.ToString();
                                HoldReturn returns = new HoldReturn();
                                returns.body = new HoldReturnBody();
                                returns.type = "notice";
                                returns.method = "DetHoldResult";
                                returns.code = 200;
                                returns.reason = " ";

                                LocalLog.LogDebug("服务方数据接收", "服务器IP：" + ha1.Ip, "通道号：" + returns.body.hold.ToString());
                                // Alarms are raised only for the current front channel; a
                                // back-channel alarm ends here.
                                if (curFChannel!=result.body.chn)
                                {
                                    return;
                                }
                                ms += returns.body.hold.ToString() + "[hold]本次监控的通道；";
                                // The hold number comes from the server's HoldDict for the
                                // reporting channel and is the key used for deduplication in
                                // AlarmHolds.
                                returns.body.hold = Convert.ToInt32(ha1.HoldDict[result.body.chn]);
                                //取框（绘制图像用）
                                ms += "取护帮的框位置;";
                                if (result.body.Boxes.Count > 0)
                                {
                                    // Each box is scaled by the front video size for both lists,
                                    // so x = 0.25 with a width of 1920 gives X = 480. Both lists
                                    // are cleared first, so only the latest result is drawn.
                                    ConfigSetViewModel.Instance.FrontHoldList.Clear();
                                    ConfigSetViewModel.Instance.BackHoldList.Clear();
                                    string html = "护帮数量：" + ConfigSetViewModel.Instance.FrontHoldList.Count.ToString() + ";";
                                    foreach (BoxesItem boxitem in result.body.Boxes)
                                    {
                                        RectangleFrame rf = new RectangleFrame()
                                        {
                                            X = (int)(boxitem.x * ConfigSetViewModel.Instance.FrontHoldVideoWidth),
                                            Y = (int)(boxitem.y * ConfigSetViewModel.Instance.FrontHoldVideoHeight),
                                            Width = (int)(boxitem.w * ConfigSetViewModel.Instance.FrontHoldVideoWidth),
                                            Height = (int)(boxitem.h * ConfigSetViewModel.Instance.FrontHoldVideoHeight),
                                            Title = returns.body.state == 1 ? "展开" : "收起",
                                            Color = "Red"
                                        };

                                        // Boxes go to the front or back list by matching both
                                        // server IP and channel; a box that matches neither is not
                                        // drawn.
                                        if (ha1.Ip.Equals(curFrontIp) && curFChannel == result.body.chn)
                                        {
                                            ConfigSetViewModel.Instance.FrontHoldList.Add(rf);
                                        }
                                        else if (ha1.Ip.Equals(curBackIp) && curBChannel == result.body.chn)
                                        {
                                            ConfigSetViewModel.Instance.BackHoldList.Add(rf);
                                        }

                                        html += "[(x, y) = (" + rf.X + ", " + rf.Y + ")" + "(w, h) = (" + rf.Width + ", " + rf.Height + ")]";

                                    }
                                }
                                //报警（组装报警数据）
                                ms += "AlarmHolds.Count=" + AlarmHolds.Count.ToString() + ",alarmHold=" + returns.body.hold.ToString() + ";";
                                //检查报警记录
                                if (AlarmHolds.Contains(returns.body.hold.ToString()))
                                {
                                    // A hold already in AlarmHolds is reported only once during
                                    // the current direction, so later results for it stop here.
                                    ConfigSetViewModel.Instance.ShownDataSendMsg("已经报过警[" + returns.body.hold.ToString() + "] 在 [" + string.Join(",", AlarmHolds) + "]中", 0);
                                    LocalLog.LogDebug("服务方数据接收", "已经报过警[" + returns.body.hold.ToString() + "]", string.Join(",", AlarmHolds));
                                    return;
                                }
                                ms += "第一次报警；";
                                //报警返回
                                returns.body.state = result.body.state;
                                returns.body.time = result.body.time;
                                returns.body.alarmDescribe = result.body.alarmDescribe;
                                //写入数据库
                                HoldAlarm holdAlarm = new HoldAlarm();
                                holdAlarm.HoldNum = returns.body.hold.ToString();
                                // CameraNum is the 1-based form of the hold's CheckIndex entry: an
                                // index of 3 becomes "4".
                                holdAlarm.CameraNum = (1 + ConfigSetViewModel.Instance.CheckIndex[holdAlarm.HoldNum]).ToString();
                                holdAlarm.Date = returns.body.time;
                                holdAlarm.Position = ConfigSetViewModel.Instance.CurrentPosition.ToString();
                                holdAlarm.AlarmDescribe = returns.body.alarmDescribe;
                                // state 1 is recorded as extended when it should be retracted; any
                                // other state as the reverse.
                                if (returns.body.state == 1)
                                {
                                    holdAlarm.Status = "未收起";
                                    holdAlarm.Shoud = "收起";
                                    holdAlarm.State = "展开";
                                }
                                else
                                {
                                    holdAlarm.Status = "未展开";
                                    holdAlarm.Shoud = "展开";
                                    holdAlarm.State = "收起";
                                }
                                ms += holdAlarm.Status+";";
                                holdAlarm.Boxes = result.body.Boxes;
                                // The hold is marked before the database write, so a failure
                                // further on still suppresses repeat alarms for it.
                                AlarmHolds.Add(returns.body.hold.ToString());
                                ms += "加入报警队列;";
                                //报警
                                RealAlarms ra = new RealAlarms();
                                AiLogic AL = new AiLogic();
                                // The camera is found by the IP that CameraDict holds for this
                                // channel. If no camera in CameraList matches, CA is null, the
                                // next line throws, and the catch logs the ms trail.
                                Camera CA = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(ConfigSetViewModel.Instance.CameraList, x => x.Ip.Equals(ha1.CameraDict[result.body.chn].Ip)));
                                ra.Camera = CA.Ip;
                                ra.AiChanel = CA.Uid;
                                ra.AiCode = ha1.Ip;
                                ra.Seq = result.seq.ToString();
                                ra.Type = "HIK";
                                ra.AlarmType = "hold";
                                ra.AlarmDesc = "护帮状态异常";
                                ra.Time = DateTime.Now.ToString();
                                ra.StartTime = ra.Time;
                                ra.StopTime = ra.Time;
                                ra.AlarmGrade = "1";
                                ra.Count = "0";
                                ra.Message = JsonConvert.SerializeObject(result.body);
                                ra.Boxes = JsonConvert.SerializeObject(result.body.Boxes);
                                ra.Steps = "0";
                                ra.CameraIp = ra.Camera;
                                // The picture name gets an F or B suffix depending on which player
                                // shows this channel, and a timestamp down to the millisecond.
                                if (ConfigSetViewModel.Instance.UcFrontPlayer != null && curFChannel == result.body.chn)
                                {
                                    ra.ImageId = string.Format(@"hold_{0}_{1}F.jpg", CA.Ip, DateTime.Now.ToString("yyyyMMdd-HHmmssfff"));
                                }
                                else if (ConfigSetViewModel.Instance.UcBackPlayer != null && curBChannel == result.body.chn)
                                {
                                    ra.ImageId = string.Format(@"hold_{0}_{1}B.jpg", CA.Ip, DateTime.Now.ToString("yyyyMMdd-HHmmssfff"));
                                }
                                ra.Picture = @"alarm/" + ra.ImageId;
                                Emgu.CV.Mat mat = new Emgu.CV.Mat();
                                // The picture comes from the player of the alarm's channel, the same choice as ImageId.
                                var player = ConfigSetViewModel.Instance.UcFrontPlayer != null && curFChannel == result.body.chn ? ConfigSetViewModel.Instance.UcFrontPlayer : ConfigSetViewModel.Instance.UcBackPlayer;
                                ra.Image = player == null ? "" : player.CapturePicture(ra.Picture, out mat);
                                // Stores the alarm record; the bool result is only logged and
                                // shown.
                                bool bo = AL.WriteRealAlarm(ra);
                                ms += "发送报警;";
                                ConfigSetViewModel.Instance.AlarmsList.Add(ra);
                                LocalLog.LogDebug("服务方数据接收", "发送报警[" + JsonConvert.SerializeObject(returns) + "]图像长度:" + ra.Image.Length.ToString(), "记录结果:" + bo.ToString());
                                ConfigSetViewModel.Instance.ShownDataSendMsg("发送报警[" + JsonConvert.SerializeObject(returns) + "], 记录结果[" + bo.ToString() + "]", 100);
                                //返回分析服务端
                                if (PortWebSocketDict.ContainsKey(ha1.LocalPort))
                                {
                                    // The notice is sent twice, 100 ms apart, to the downstream
                                    // client that PortWebSocketDict links to this server's local
                                    // port.
                                    PortWebSocketDict[ha1.LocalPort].Send(JsonConvert.SerializeObject(returns));
                                    Thread.Sleep(100);
                                    PortWebSocketDict[ha1.LocalPort].Send(JsonConvert.SerializeObject(returns));
                                }
                            }
                            else
                            {
                                // Non-alarm results update boxes for either the current front or
                                // back channel. Only boxes with positive width and height are
                                // drawn, in green.
                                if (curFChannel != result.body.chn && curBChannel != result.body.chn)
                                {
                                    return;
                                }
                                ms += "只取框;";
                                //取框（绘制图像用）
                                if (result.body.Boxes != null && result.body.Boxes.Count > 0)
                                {
                                    ConfigSetViewModel.Instance.FrontHoldList.Clear();
                                    ConfigSetViewModel.Instance.BackHoldList.Clear();
                                    string html = "护帮数量：" + result.body.Boxes.Count.ToString() + ";";
                                    foreach (BoxesItem item in result.body.Boxes)
                                    {
                                        RectangleFrame rf = new RectangleFrame()
                                        {
                                            X = (int)(item.x * ConfigSetViewModel.Instance.FrontHoldVideoWidth),
                                            Y = (int)(item.y * ConfigSetViewModel.Instance.FrontHoldVideoHeight),
                                            Width = (int)(item.w * ConfigSetViewModel.Instance.FrontHoldVideoWidth),
                                            Height = (int)(item.h * ConfigSetViewModel.Instance.FrontHoldVideoHeight),
                                            Title = result.body.state == 1 ? "展开" : "收起",
                                            Color = "Green"
                                        };
                                        if (rf.Width > 0 && rf.Height > 0)
                                        {
                                            if (ha1.Ip.Equals(curFrontIp) && curFChannel == result.body.chn)
                                            {
                                                ConfigSetViewModel.Instance.FrontHoldList.Add(rf);
                                                html += "前护帮:" + ConfigSetViewModel.Instance.FrontHoldList.Count.ToString();
                                            }
                                            else if (ha1.Ip.Equals(curBackIp) && curBChannel == result.body.chn)
                                            {
                                                ConfigSetViewModel.Instance.BackHoldList.Add(rf);
                                            }
                                        }
                                        html += "[(x, y) = (" + rf.X + ", " + rf.Y + ")" + "(w, h) = (" + rf.Width + ", " + rf.Height + ")]";
                                    }
                                }
                            }
                        }
                        else
                        {
                            LocalLog.LogDebug("服务方数据接收", "其他数据", e.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        // ms collects a marker for each step passed, so the log shows how far
                        // processing got before the exception.
                        LocalLog.LogDebug("护帮数据接收错误", ms, "ex=" + ex.Message);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Covers a failure to queue the work item itself.
                LocalLog.LogDebug("服务方数据接收", "文本信息接收出错2", "监控摄像头列表(" + ConfigSetViewModel.Instance.ChnHoldDict.Count.ToString() + ") [" + string.Join(",", ConfigSetViewModel.Instance.ChnHoldDict.Keys) + "]");
                LocalLog.LogError(ex.StackTrace, "文本信息接收出错2", ex.Message);
            }
        }
        //直接发送
        private void WebSocket4Net_HoldReceivedZA(object sender, MessageReceivedEventArgs e)
        {
            //检查线程池是否可用
            int minWorketThreads;
            int minCompletionPortThreads;
            ThreadPool.GetAvailableThreads(out minWorketThreads, out minCompletionPortThreads);
            if (minWorketThreads == 0)
            {
                LocalLog.LogDebug("服务方数据接收", "线程池已满", "线程池中可用线程数：" + minWorketThreads.ToString());
                return;
            }
            //线程池个数
            LocalLog.LogDebug("服务方数据接收", "线程池中可用线程数：" + minWorketThreads.ToString(), "可用异步 I/O 线程数：" + minCompletionPortThreads.ToString());
            WebSocket4Net.WebSocket websocket = sender as WebSocket4Net.WebSocket;
            // Parsed before the try, so the later checks and the pool item all use this one
            // JObject.
            JObject received = JObject.Parse(e.Message);
            //取分析服务端信息
            HoldAnalysis ha = null;
            try
            {
                if (websocket == null || websocket.State == WebSocketState.Closed || websocket.LocalEndPoint == null)
                {
                    LocalLog.LogDebug("服务方数据接收", "连接不存在或已断开", "返回");
                    return;
                }
                if (!SocketDict.ContainsKey(websocket))
                {
                    LocalLog.LogDebug("服务方数据接收", "队列无此连接（" + SocketDict.Count.ToString() + "）", "本地端口号：" + ((IPEndPoint)websocket.LocalEndPoint).Port.ToString());
                    return;
                }
                ha = SocketDict[websocket];
                //检查数据合法性
                if (!received.ContainsKey("wst") || !received.ContainsKey("data"))
                {
                    LocalLog.LogDebug("服务方数据接收", "没有wst/data字段,不做处理", e.Message);
                    return;
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("服务方数据接收", "护帮信息出错", ex.Message);
                return;
            }
            // The item captures received, ha and websocket from the checks above, and sender's
            // state is checked again before any alarm is sent.
            ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
            {
                try
                {
                    //检查数据类型
                    if (received["wst"].ToString().Equals("sprag"))
                    {
                        //检测结果数据解析
                        RealAlarmZA result = JsonConvert.DeserializeObject<RealAlarmZA>(e.Message);
                        //分析服务器&通道检查
                        if(!ha.Ip.Equals(curFrontIp) && !ha.Ip.Equals(curBackIp))
                        {
                            ConfigSetViewModel.Instance.ShownDataSendMsg("不是本次监控的摄像头[" + ha.Ip + "] 不在 [" + ConfigSetViewModel.Instance.HoldCameras[ConfigSetViewModel.Instance.FrontNum].HostIp + "," + ConfigSetViewModel.Instance.HoldCameras[ConfigSetViewModel.Instance.BackNum].HostIp + "]中", 0);
                            return;
                        }
                        bool alarm = false;
                        if (result.data.total>0)
                        {
                            // flag is 1 for the front server and 0 for the back one. A "sprag" box
                            // alarms when its nclass differs from flag: on the front server,
                            // nclass 0 (drawn as 展开) turns red; on the back server, nclass 1 does.
                            int flag = ha.Ip.Equals(curFrontIp) ? 1 : 0;
                            ConfigSetViewModel.Instance.FrontHoldList.Clear();
                            ConfigSetViewModel.Instance.BackHoldList.Clear();
                            string html = "护帮数量：" + result.data.data.Count.ToString() + ";";
                            foreach (DataItem item in result.data.data)
                            {
                                RectangleFrame rf = new RectangleFrame()
                                {
                                    X = (int)(item.x * ConfigSetViewModel.Instance.FrontHoldVideoWidth),
                                    Y = (int)(item.y * ConfigSetViewModel.Instance.FrontHoldVideoHeight),
                                    Width = (int)(item.w * ConfigSetViewModel.Instance.FrontHoldVideoWidth),
                                    Height = (int)(item.h * ConfigSetViewModel.Instance.FrontHoldVideoHeight),
                                    Title = item.nclass == 0 ? "展开" : "收起"
                                };
                                if (ConfigSetViewModel.Instance.CurrentDirection > 0)
                                {
                                    if (item.nclass != flag)
                                    {
                                        rf.Color = "Red"; alarm = true;
                                    }
                                }
                                // Every box goes into FrontHoldList, whichever server sent it.
                                ConfigSetViewModel.Instance.FrontHoldList.Add(rf);
                                html += string.Format("[(x, y) = ({0}, {1}),(w, h) = ({2}, {3}),state={4}]", rf.X, rf.Y, rf.Width, rf.Height, item.nclass);
                            }
                            LocalLog.LogDebug("护帮检测结果", "框信息flag=（" + flag.ToString() + "）", html);
                        }
                        if (alarm)
                        {
                            //关闭检查
                            if (websocket.State == WebSocketState.Closed)
                            {
                                ConfigSetViewModel.Instance.ShownDataReciveMsg("连接已断开", 1);
                                LocalLog.LogDebug("服务方数据接收", "连接已断开", "返回");
                                return;
                            }
                            //发送报警
                            HoldReturn returns = new HoldReturn();
                            returns.body = new HoldReturnBody();
                            returns.type = "notice";
                            returns.method = "DetHoldResult";
                            returns.code = 200;
                            returns.reason = " ";

                            //检查通道
                            int CH =System.Convert.ToInt32(result.data.channelId);
                            // As in the other handler, only the current front channel can raise an
                            // alarm.
                            if (curFChannel != CH)
                            {
                                return;
                            }
                            // The hold number comes from HoldDict for the channel and is the
                            // deduplication key.
                            returns.body.hold = Convert.ToInt32(ha.HoldDict[CH]);
                            //检查报警记录
                            if (AlarmHolds.Contains(returns.body.hold.ToString()))
                            {
                                ConfigSetViewModel.Instance.ShownDataSendMsg("已经报过警[" + returns.body.hold.ToString() + "] 在 [" + string.Join(",", AlarmHolds) + "]中", 0);
                                LocalLog.LogDebug("服务方数据接收", "已经报过警[" + returns.body.hold.ToString() + "]", string.Join(",", AlarmHolds));
                                return;
                            }
                            //报警返回
                            returns.body.state = 1;
                            returns.body.time = System.DateTime.Now.ToString();
                            returns.body.alarmDescribe = "";
                            //写入数据库
                            HoldAlarm holdAlarm = new HoldAlarm();
                            holdAlarm.HoldNum = returns.body.hold.ToString();
                            holdAlarm.CameraNum = (1 + ConfigSetViewModel.Instance.CheckIndex[holdAlarm.HoldNum]).ToString();
                            holdAlarm.Date = returns.body.time;
                            holdAlarm.Position = ConfigSetViewModel.Instance.CurrentPosition.ToString();
                            holdAlarm.AlarmDescribe = returns.body.alarmDescribe;
                            if (returns.body.state == 1)
                            {
                                holdAlarm.Status = "未收起";
                                holdAlarm.Shoud = "收起";
                                holdAlarm.State = "展开";
                            }
                            else
                            {
                                holdAlarm.Status = "未展开";
                                holdAlarm.Shoud = "展开";
                                holdAlarm.State = "收起";
                            }
                            holdAlarm.Data = result.data.data;
                            #region 报警记录
                            //报警
                            RealAlarms ra = new RealAlarms();
                            AiLogic AL = new AiLogic();
                            Camera CA = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(ConfigSetViewModel.Instance.CameraList, x => x.Ip.Equals(ha.CameraDict[CH].Ip)));
                            ra.Camera = CA.Ip;
                            ra.AiChanel = CA.Uid;
                            ra.AiCode = ha.Ip;
                            ra.Seq = "";
                            ra.Type = "ZA";
                            ra.AlarmType = "hold";
                            ra.AlarmDesc = "护帮状态异常";
                            ra.Time = System.DateTime.Now.ToString();
                            ra.StartTime = ra.Time;
                            ra.StopTime = ra.Time;
                            ra.AlarmGrade = "1";
                            ra.Count = "0";
                            ra.Boxes = JsonConvert.SerializeObject(result.data.data);
                            ra.Steps = "0";
                            ra.CameraIp = ra.Camera;
                            if (ConfigSetViewModel.Instance.UcFrontPlayer != null && curFChannel==CH)
                            {
                                ra.ImageId = string.Format(@"hold_{0}_{1}F.jpg", CA.Ip, DateTime.Now.ToString("yyyyMMdd-HHmmssfff"));
                            }
                            else if (ConfigSetViewModel.Instance.UcBackPlayer != null && curBChannel == CH)
                            {
                                ra.ImageId = string.Format(@"hold_{0}_{1}B.jpg", CA.Ip, DateTime.Now.ToString("yyyyMMdd-HHmmssfff"));
                            }
                            ra.Picture = @"alarm/" + ra.ImageId;
                            // The picture arrives as base64 in the message and is decoded and
                            // saved to the relative path in ra.Picture; a save failure is logged
                            // and the alarm still goes ahead.
                            ra.Image = result.data.image;
                            //保存图片
                            if (ra.Image.Length > 0)
                            {
                                try
                                {
                                    AiVideoSystem.Common.PictureProcess.decodeBase64ToImage(ra.Image).Save(ra.Picture);
                                }
                                catch (Exception ex)
                                {
                                    LocalLog.LogError("护帮数据接收错误", "保存图片出错", ex.Message);
                                }
                            }
                            // Blanking the field keeps the base64 text out of the stored Message
                            // JSON. ra.Image still holds the earlier string reference, so it keeps
                            // the image.
                            result.data.image = "";
                            ra.Message = JsonConvert.SerializeObject(result.data);
                            //写入数据库
                            bool bo = AL.WriteRealAlarm(ra);
                            ConfigSetViewModel.Instance.AlarmsList.Add(ra);
                            LocalLog.LogDebug("服务方数据接收", "发送报警[" + JsonConvert.SerializeObject(returns).Substring(0,100) + "]图像长度:" + (ra.Image == null? "null" : ra.Image.Length.ToString()), "报警时间:" + ra.Time.ToString());
                            ConfigSetViewModel.Instance.ShownDataSendMsg("发送报警[" + JsonConvert.SerializeObject(returns) + "], 报警时间[" + ra.Time.ToString() + "]", 100);
                            // Unlike the other handler, the hold is marked only after the record
                            // has been written.
                            AlarmHolds.Add(returns.body.hold.ToString());
                            //返回分析服务端
                            if (PortWebSocketDict.ContainsKey(ha.LocalPort))
                            {
                                // Sent once to the client linked to this server's local port.
                                PortWebSocketDict[ha.LocalPort].Send(JsonConvert.SerializeObject(returns));
                            }
                            #endregion
                        }
                    }
                    else if (received["wst"].ToString().Equals("sprag_fold"))
                    {
                        //检测结果数据解析
                        RealAlarmZA result = JsonConvert.DeserializeObject<RealAlarmZA>(e.Message);
                        //分析服务器&通道检查
                        if (!ha.Ip.Equals(curFrontIp) && !ha.Ip.Equals(curBackIp))
                        {
                            ConfigSetViewModel.Instance.ShownDataSendMsg("不是本次监控的摄像头[" + ha.Ip + "] 不在 [" + ConfigSetViewModel.Instance.HoldCameras[ConfigSetViewModel.Instance.FrontNum].HostIp + "," + ConfigSetViewModel.Instance.HoldCameras[ConfigSetViewModel.Instance.BackNum].HostIp + "]中", 0);
                            return;
                        }
                        bool alarm = false;
                        if (result.data.total > 0)
                        {
                            // For "sprag_fold" the test is equality with flag × 3: the front
                            // server alarms on nclass 3 and the back server on nclass 0.
                            int flag = ha.Ip.Equals(curFrontIp) ? 1 : 0;
                            ConfigSetViewModel.Instance.FrontHoldList.Clear();
                            ConfigSetViewModel.Instance.BackHoldList.Clear();
                            string html = "护帮数量：" + result.data.data.Count.ToString() + ";";
                            foreach (DataItem item in result.data.data)
                            {
                                RectangleFrame rf = new RectangleFrame()
                                {
                                    X = (int)(item.x * ConfigSetViewModel.Instance.FrontHoldVideoWidth),
                                    Y = (int)(item.y * ConfigSetViewModel.Instance.FrontHoldVideoHeight),
                                    Width = (int)(item.w * ConfigSetViewModel.Instance.FrontHoldVideoWidth),
                                    Height = (int)(item.h * ConfigSetViewModel.Instance.FrontHoldVideoHeight),
                                };
                                switch (item.nclass)
                                {
                                    case 0:
                                        // Message holds one character per line, with \r between
                                        // characters; Title holds the same label on one line.
                                        rf.Message = "二\r级\r收\r起";
                                        rf.Title = "二级收起";break;
                                    case 1:
                                        rf.Message = "三\r级\r收\r起";
                                        rf.Title = "三级收起";
                                        break;
                                    case 2:
                                        rf.Message = "三\r级\r半\r展\r开";
                                        rf.Title = "二级半展开";
                                        break;
                                    case 3:
                                        rf.Message = "三\r级\r全\r展\r开";
                                        rf.Title = "二级全展开";
                                        break;
                                    default:
                                        rf.Message = "未\r知";
                                        rf.Title = "未知";
                                        break;
                                }
                                // Boxes turn red only while CurrentDirection > 0.
                                if (item.nclass==flag*3 && ConfigSetViewModel.Instance.CurrentDirection > 0)
                                {
                                        rf.Color = "Red"; alarm = true;
                                }
                                
                                ConfigSetViewModel.Instance.FrontHoldList.Add(rf);
                                html += string.Format("[(x, y) = ({0}, {1}),(w, h) = ({2}, {3}),state={4}]", rf.X, rf.Y, rf.Width, rf.Height, item.nclass);
                            }
                            LocalLog.LogDebug("护帮检测结果", "框信息flag=（" + flag.ToString() + "）", html);
                        }
                        if (alarm)
                        {
                            //关闭检查
                            if (websocket.State == WebSocketState.Closed)
                            {
                                ConfigSetViewModel.Instance.ShownDataReciveMsg("连接已断开", 1);
                                LocalLog.LogDebug("服务方数据接收", "连接已断开", "返回");
                                return;
                            }
                            //发送报警
                            HoldReturn returns = new HoldReturn();
                            returns.body = new HoldReturnBody();
                            returns.type = "notice";
                            returns.method = "DetHoldResult";
                            returns.code = 200;
                            returns.reason = " ";

                            //检查通道
                            int CH = System.Convert.ToInt32(result.data.channelId);
                            // From here on the alarm path is the same as in the "sprag" branch:
                            // front channel only, one alarm per hold, picture saved from base64,
                            // record stored, notice sent back.
                            if (curFChannel != CH)
                            {
                                return;
                            }
                            returns.body.hold = Convert.ToInt32(ha.HoldDict[CH]);
                            //检查报警记录
                            if (AlarmHolds.Contains(returns.body.hold.ToString()))
                            {
                                ConfigSetViewModel.Instance.ShownDataSendMsg("已经报过警[" + returns.body.hold.ToString() + "] 在 [" + string.Join(",", AlarmHolds) + "]中", 0);
                                LocalLog.LogDebug("服务方数据接收", "已经报过警[" + returns.body.hold.ToString() + "]", string.Join(",", AlarmHolds));
                                return;
                            }
                            //报警返回
                            returns.body.state = 1;
                            returns.body.time = System.DateTime.Now.ToString();
                            returns.body.alarmDescribe = "";
                            //写入数据库
                            HoldAlarm holdAlarm = new HoldAlarm();
                            holdAlarm.HoldNum = returns.body.hold.ToString();
                            holdAlarm.CameraNum = (1 + ConfigSetViewModel.Instance.CheckIndex[holdAlarm.HoldNum]).ToString();
                            holdAlarm.Date = returns.body.time;
                            holdAlarm.Position = ConfigSetViewModel.Instance.CurrentPosition.ToString();
                            holdAlarm.AlarmDescribe = returns.body.alarmDescribe;
                            if (returns.body.state == 1)
                            {
                                holdAlarm.Status = "未收起";
                                holdAlarm.Shoud = "收起";
                                holdAlarm.State = "展开";
                            }
                            else
                            {
                                holdAlarm.Status = "未展开";
                                holdAlarm.Shoud = "展开";
                                holdAlarm.State = "收起";
                            }
                            holdAlarm.Data = result.data.data;
                            #region 报警记录
                            //报警
                            RealAlarms ra = new RealAlarms();
                            AiLogic AL = new AiLogic();
                            Camera CA = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(ConfigSetViewModel.Instance.CameraList, x => x.Ip.Equals(ha.CameraDict[CH].Ip)));
                            ra.Camera = CA.Ip;
                            ra.AiChanel = CA.Uid;
                            ra.AiCode = ha.Ip;
                            ra.Seq = "";
                            ra.Type = "ZA";
                            ra.AlarmType = "hold";
                            ra.AlarmDesc = "护帮状态异常";
                            ra.Time = System.DateTime.Now.ToString();
                            ra.StartTime = ra.Time;
                            ra.StopTime = ra.Time;
                            ra.AlarmGrade = "1";
                            ra.Count = "0";
                            ra.Boxes = JsonConvert.SerializeObject(result.data.data);
                            ra.Steps = "0";
                            ra.CameraIp = ra.Camera;
                            if (ConfigSetViewModel.Instance.UcFrontPlayer != null && curFChannel == CH)
                            {
                                ra.ImageId = string.Format(@"hold_{0}_{1}F.jpg", CA.Ip, DateTime.Now.ToString("yyyyMMdd-HHmmssfff"));
                            }
                            else if (ConfigSetViewModel.Instance.UcBackPlayer != null && curBChannel == CH)
                            {
                                ra.ImageId = string.Format(@"hold_{0}_{1}B.jpg", CA.Ip, DateTime.Now.ToString("yyyyMMdd-HHmmssfff"));
                            }
                            ra.Picture = @"alarm/" + ra.ImageId;
                            ra.Image = result.data.image;
                            //保存图片
                            if (ra.Image.Length > 0)
                            {
                                try
                                {
                                    AiVideoSystem.Common.PictureProcess.decodeBase64ToImage(ra.Image).Save(ra.Picture);
                                }
                                catch (Exception ex)
                                {
                                    LocalLog.LogError("护帮数据接收错误", "保存图片出错", ex.Message);
                                }
                            }
                            result.data.image = "";
                            ra.Message = JsonConvert.SerializeObject(result.data);
                            //写入数据库
                            bool bo = AL.WriteRealAlarm(ra);
                            ConfigSetViewModel.Instance.AlarmsList.Add(ra);
                            LocalLog.LogDebug("服务方数据接收", "发送报警[" + JsonConvert.SerializeObject(returns).Substring(0, 100) + "]图像长度:" + (ra.Image == null ? "null" : ra.Image.Length.ToString()), "报警时间:" + ra.Time.ToString());
                            ConfigSetViewModel.Instance.ShownDataSendMsg("发送报警[" + JsonConvert.SerializeObject(returns) + "], 报警时间[" + ra.Time.ToString() + "]", 100);
                            AlarmHolds.Add(returns.body.hold.ToString());
                            //返回分析服务端
                            if (PortWebSocketDict.ContainsKey(ha.LocalPort))
                            {
                                PortWebSocketDict[ha.LocalPort].Send(JsonConvert.SerializeObject(returns));
                            }
                            #endregion
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the pool item, including a failed lookup in HoldDict,
                    // CheckIndex or CameraDict, is logged at debug level and the item ends.
                    LocalLog.LogDebug("护帮数据接收错误", "ex=", ex.Message);
                }

            }));


        }

        //接收分析服务端的二进制数据
        private void WebSocket4Net_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // Binary frames get the same direction and free-thread checks as text messages before
            // DecodeWarningPic runs on a pool thread.
            if (ConfigSetViewModel.Instance.CurrentDirection < 1)
            {
                return;
            }
            //检查线程池是否可用
            int minWorketThreads;
            int minCompletionPortThreads;
            ThreadPool.GetAvailableThreads(out minWorketThreads, out minCompletionPortThreads);
            if (minWorketThreads == 0)
            {
                LocalLog.LogDebug("服务方数据接收", "线程池已满", "线程池中线程数：" + minWorketThreads.ToString() + "|" + minCompletionPortThreads.ToString());
                return;
            }
            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback((o) =>
                {
                    try
                    {
                        // The null checks run before decoding; the log shows which of the two was
                        // null, or the data as text.
                        if (e == null || e.Data == null)
                        {
                            LocalLog.LogDebug("服务方数据接收", "服务端回复的数据", e == null ? "e为NULL" : e.Data == null ? "e.data为NULL" : gb2312.GetString(e.Data));
                            return;
                        }
                        string msg, picName;
                        DecodeWarningPic(e.Data, out msg, out picName, sender as WebSocket4Net.WebSocket);
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError(ex.StackTrace, "服务端回复的数据长度：" + e.Data.Length.ToString(), ex.Message);
                    }
                }));
            }
            catch (Exception ex)
            {
                LocalLog.LogError(ex.StackTrace, "服务端回复的数据长度2：" + e.Data.Length.ToString(), ex.Message);
            }
        }

        /// <summary>
        /// Open, error and close events only notify the UI and log; reconnection is left to cv's
        /// periodic pass.
        /// </summary>
        private void WebSocket4Net_Opened(object sender, EventArgs e)
        {
            ConfigSetViewModel.Instance.ShownDataReciveMsg("客户端连接成功!", 1);
            LocalLog.LogDebug("服务方数据接收", "连接成功", "客户端连接成功");
        }
        /// <summary>
        /// An error clears the server's Type. Because cv picks the text handler when it creates a
        /// socket, a socket created later for this server will use the type/body handler.
        /// </summary>
        private void websocket_Error(object sender, EventArgs e)
        {
            try
            {
                ConfigSetViewModel.Instance.ShownDataReciveMsg("WebSocket错误!", 2);
                WebSocket4Net.WebSocket websocket = sender as WebSocket4Net.WebSocket;
                if (SocketDict.ContainsKey(websocket))
                {
                    LocalLog.LogDebug("服务方数据接收", SocketDict[websocket].Ip + "连接错误", "WebSocket错误!" + e.ToString());
                    SocketDict[websocket].Type = "";
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("服务方数据接收", "连接异常错误", ex.Message);
            }
        }
        /// <summary>
        /// Nothing is reset here; cv sees the Closed state on its next pass and calls Open again.
        /// </summary>
        private void websocket_Closed(object sender, EventArgs e)
        {
            ConfigSetViewModel.Instance.ShownDataReciveMsg("WebSocket已关闭!", 2);
            LocalLog.LogDebug("服务方数据接收", "连接关闭", "WebSocket已关闭!");
        }

        //解析返回的护帮报警图片和信息
        private void DecodeWarningPic(byte[] rtByte, out string msg, out string picName, WebSocket4Net.WebSocket websocket)
        {
            // Reads a little-endian header from the start of the frame. tag is bytes 0–1,
            // total_size 2–5, slice_size 6–9, slice_seq 10–13; ts is bytes 14–21 taken as two
            // 4-byte groups whose values are added; reserved is bytes 22–83, chn byte 84,
            // alarm_extern byte 85. A frame shorter than 86 bytes throws, and the catch below logs
            // it.
            int nLen = 0;
            byte[] vv = new byte[ExternLen];
            msg = String.Empty;
            picName = String.Empty;
            try
            {
                WsBinHeader header;
                header = new WsBinHeader();
                nLen = rtByte.Length;
                header.tag = (short)(rtByte[0] + (rtByte[1] << 8));
                // The cast keeps only tags 0–4. Bytes FF FF give a short of −1, which becomes
                // 65535 as ushort, so the frame is ignored.
                if ((ushort)header.tag < 5)
                {
                    header.total_size = rtByte[2] + (rtByte[3] << 8) + (rtByte[4] << 16) + (rtByte[5] << 24);
                    header.slice_size = rtByte[6] + (rtByte[7] << 8) + (rtByte[8] << 16) + (rtByte[9] << 24);
                    header.slice_seq = rtByte[10] + (rtByte[11] << 8) + (rtByte[12] << 16) + (rtByte[13] << 24);
                    header.ts = rtByte[14] + (rtByte[15] << 8) + (rtByte[16] << 16) + (rtByte[17] << 24) + (rtByte[18] + (rtByte[19] << 8) + (rtByte[20] << 16) + (rtByte[21] << 24));
                    header.reserved = new byte[62];
                    for (int i = 0; i < 62; i++)
                    {
                        header.reserved[i] = rtByte[i + 22];
                    }
                    header.chn = rtByte[84];
                    header.alarm_extern = rtByte[85];
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到消息类型：" + header.tag.ToString(), 100);
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到文件总长度：" + header.total_size.ToString(), 100);
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到当前包含数据长度：" + header.slice_size.ToString(), 100);
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到包序列号：" + header.slice_seq.ToString(), 100);
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到物理时钟：" + header.ts.ToString(), 100);
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到预留：" + header.chn.ToString("X02"), 100);
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到alarm_extern：" + header.alarm_extern.ToString("X02"), 100);
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到保留数据：" + Encoding.UTF8.GetString(header.reserved, 0, header.reserved.Length), 100);
                    // Only tag 1 writes anything; tags 2–4 only post a UI message.
                    switch (header.tag)
                    {
                        case 1:
                            ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到图片: 实时/报警图片，jpg格式", 100);
                            DateTime dt = DateTime.Now;
                            // The file name uses the local time and a millisecond count with no
                            // padding: 14:03:07.045 gives ./data/real_140307_45.jpg.
                            picName = string.Format("./data/real_{0}_{1}.jpg", dt.ToString("HHmmss"), dt.Millisecond);
                            System.IO.Stream outFile = new System.IO.FileStream(picName, System.IO.FileMode.Create);
                            System.IO.BinaryWriter mWriter = new System.IO.BinaryWriter(outFile);
                            //先添加jpeg头文件
                            mWriter.Write(new byte[] { 0xFF, 0xD8, 0xFF }, 0, 3);
                            // The payload starts one byte after Marshal.SizeOf(header), which
                            // depends on the WsBinHeader layout. It runs up to the trailer, so
                            // headerSize + 1 + ExternLen bytes of the frame are not written to the
                            // file.
                            int headerSize = System.Runtime.InteropServices.Marshal.SizeOf(header);
                            mWriter.Write(rtByte, headerSize + 1, nLen - headerSize - 1 - ExternLen);
                            mWriter.Close();
                            outFile.Close();
                            // The last ExternLen bytes are copied out and decoded as text into
                            // msg.
                            Array.Copy(rtByte, nLen - ExternLen, vv, 0, ExternLen);
                            msg = gb2312.GetString(vv);
                            //报警
                            CrossAlarm returns = new CrossAlarm();
                            returns.body = new CrossAlarmBody();
                            returns.type = "notice";
                            returns.method = "CrossAlarm";
                            returns.seq = header.slice_seq;
                            returns.code = 200;
                            returns.reason = " ";
                            // SocketDict must contain this connection; otherwise the lookup throws
                            // and the catch below logs it.
                            returns.body.ip = SocketDict[websocket].Ip;
                            returns.body.address = "";
                            returns.body.time = System.DateTime.Now.ToString();
                            break;
                        case 2:
                            ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到文件: 升级文件/模型文件/算法库", 100);
                            break;
                        case 3:
                            ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到图片： 截图图片文件，jpg格式", 100);
                            break;
                        case 4:
                            ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到音频文件：16k，单声道", 100);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors reach the UI as well as the error log.
                ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到数据错误：[" + ex.Message + "]", 100);
                LocalLog.LogError("解析返回的护帮报警图片和信息", "接收到数据错误", ex.Message);
            }
        }

    }

}
