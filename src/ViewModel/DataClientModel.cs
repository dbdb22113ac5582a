/*
 * Keeps WebSocket connections to the analysis hosts configured in ConfigSetViewModel and turns
 * what they send into cameras, alarms and measurements. ReciveStart runs a background loop that
 * pings each host, connects any host without an open socket, then sleeps 30 seconds; the
 * socket-to-host map SocketHostDict is shared by that loop, the socket events and thread-pool
 * work. On open the client sends GetDeviceInfo; for HT-style hosts the reply fills the shared
 * channel and camera tables and enables alarms per channel, and later text notices and binary
 * alarm frames are resolved through those tables. ZA/YY hosts send JSON alarms that are throttled,
 * drawn as boxes, saved as images and written through AiLogic, and results reach the UI through
 * ConfigSetViewModel lists and messages.
 */
using System;
using System.Threading;
using WebSocket4Net;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using Newtonsoft.Json;
using System.IO;
using System.Runtime.InteropServices;
using AiVideoSystem.Model;
using Core.IO;
using AiVideoSystem.Logic;
using AiVideoSystem.Common;
using System.Linq;
using System.Net;
using System.Drawing;

namespace AiVideoSystem.ViewModel
{
    //客户端主函数,所有消息通过线程处理
    class DataClientModel
    {
        /// <summary>
        /// Used only to turn binary payloads into text for debug log lines in the binary receive
        /// handler.
        /// </summary>
        Encoding gb2312 = Encoding.GetEncoding("gb2312");
        //WebSocket与ip的对象映射，以websocket为关键栈；重连线程、连接事件和线程池同时读写，用并发字典
        ConcurrentDictionary<WebSocket, AnalysisHost> SocketHostDict = new ConcurrentDictionary<WebSocket, AnalysisHost>();
        /// <summary>
        /// Single AiLogic instance through which all database writes in this class go (real alarms,
        /// coal weight, laser distance, plates), along with the camera refresh.
        /// </summary>
        AiLogic logic = new AiLogic();
        /// <summary>
        /// Set by ReciveStart and cleared by ReciveStop; the reconnect loop tests it at the top of
        /// each pass, so clearing it takes effect only after the current pass and its sleep.
        /// </summary>
        public bool IsRunning = false;
        int ExternLen = 8192;   //音频包16K，接收完一帧16K数据，会在数据末尾发送一个8K长度的0数据，表示该帧数据发送完毕。正常图片数据不会这样发送。

        /// <summary>
        /// The loop runs on a background thread until ReciveStop, or until a later start replaces
        /// it. Every 30 seconds it retries each configured host that answers ping and has no open
        /// socket, so a closed connection is rebuilt on the next pass. A start while running does
        /// nothing.
        /// </summary>
        public void ReciveStart()
        {
            if (IsRunning)
            {
                return;
            }
            IsRunning = true;
            SocketHostDict.Clear();   // 开启时，重置连接
            LocalLog.LogDebug("ReciveStart", "分析装置数量", "state=" + ConfigSetViewModel.Instance.AnalysisLists.Count.ToString());
            ThreadStart ListenSocket = delegate
            {
                // listenThread is assigned before Start is called, so the very first check already
                // sees this thread as current.
                while (IsRunning && listenThread == Thread.CurrentThread) ////如果还没有建立连接，则30s后重新尝试建立连接
                {
                    // The count is re-read on every iteration, so hosts added to the configuration
                    // list between passes are picked up on the next pass.
                    for (int i = 0; i < ConfigSetViewModel.Instance.AnalysisLists.Count; i++)
                    {
                        var host = ConfigSetViewModel.Instance.AnalysisLists[i];
                        if (host == null)
                        {
                            continue;
                        }
                        // An unreachable host is skipped without touching its socket or map entry;
                        // such a socket changes only through its own Closed or Error event.
                        if (!Communication.IsPing(host.Ip))
                        {
                            LocalLog.LogDebug("ReciveStart", "ip=" + host.Ip, "网络不通");
                            continue;
                        }
                        // Three cases: an open socket that is in the map is left alone; a socket
                        // in the map that is not open is removed first; a socket not in the map
                        // (never registered, or removed by Closed or Error) falls straight
                        // through. Every case except the first reconnects.
                        if (host.WebSocket != null)
                        {
                            if (SocketHostDict.ContainsKey(host.WebSocket))
                            {
                                if (host.WebSocket.State == WebSocketState.Open)
                                {
                                    continue;  // 不需要重新连接
                                }
                                SocketHostDict.TryRemove(host.WebSocket, out _);
                            }
                        }
                        // ListeningDetection can block for about 12 seconds per host while it
                        // waits for the connection, so one pass may take that long for each host
                        // that does not connect.
                        ListeningDetection(ref host);
                    }
                    System.Threading.Thread.Sleep(30000);   //30s发送一次连接
                }
            };
            // A background thread, so the loop does not keep the process alive when the
            // application exits.
            listenThread = new Thread(ListenSocket) { IsBackground = true };
            listenThread.Start();
        }
        /// <summary>
        /// Identifies the current reconnect loop; a loop whose own thread no longer matches this
        /// field exits after its sleep. After a stop followed by a start, only the new loop keeps
        /// running.
        /// </summary>
        Thread listenThread;

        /// <summary>
        /// Clearing IsRunning ends the reconnect thread of ReciveStart after its current pass, and
        /// the sockets in the map are closed here.
        /// </summary>
        public void ReciveStop()
        {
            IsRunning = false;
            // Close can raise Closed, which removes the entry from this map; Keys is a copy, so the
            // loop goes on over every socket. The map is cleared afterwards in any case.
            foreach (var websocket in SocketHostDict.Keys)
            {
                var setAlarm = new SetAlarmInfo();
                setAlarm.body = new SetAlarmInfoBody();
                // ZA/YY hosts never get a channel list
                foreach (var item in SocketHostDict[websocket].ChnInfo ?? new List<ChnInfo>())
                {
                    if (item.enable == 1)
                    {
                        switch (item.eventType)
                        {
                            case "RQ_0000":    //人员集合
                                break;
                            case "ML_0000":    //煤流仪
                                break;
                            case "JL_0000":  //激光测距
                                break;
                        }

                    }
                }
                websocket.Close();
            }
            // This also drops entries whose Closed event has not yet arrived; when that event
            // comes later, it finds no entry and takes the handler's else branch.
            SocketHostDict.Clear();
        }

        /// <summary>
        /// Builds the URL from the brand, creates the socket, attaches handlers by brand, opens the
        /// socket and waits for a local endpoint. On success the socket is added to SocketHostDict
        /// and the local port is stored on the host. Otherwise the socket is closed, disposed and
        /// host.WebSocket is set to null, so the next pass retries.
        /// </summary>
        private void  ListeningDetection(ref AnalysisHost host)   // "ws://ip:port/ws"
        {
            String destUrl = "";
            if (host.Brand.Equals("HT"))
            {
                destUrl = string.Format("ws://{0}:{1}", host.Ip, host.Port);
            }
            else if (host.Brand.Equals("YY") || host.Brand.Equals("ZA"))
            {
                destUrl = string.Format("ws://{0}:{1}/ws", host.Ip, host.Port);
            }
            else
            {
                destUrl = string.Format("ws://{0}:{1}", host.Ip, host.Port);
            }
            ConfigSetViewModel.Instance.ShownDataReciveMsg("连接分析主机：[" + destUrl + "]", (int)TipColor.Blue);
            try
            {
                // WebSocketVersion.None表示由系统自动确定正确的版 本来执行握手操作
                host.WebSocket = new WebSocket(destUrl, "", null, null, "", "", WebSocketVersion.None, null, System.Security.Authentication.SslProtocols.None, 0);
                host.WebSocket.AutoSendPingInterval = 60000; ////自动发送心跳
                // Handlers are attached before Open so that an Opened or Error event raised early
                // in the connect is not missed.
                host.WebSocket.Opened += new EventHandler(WebSocket4Net_Opened);   ////添加连接成功
                host.WebSocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(websocket_Error);  ////添加连接出错
                host.WebSocket.Closed += new EventHandler(websocket_Closed);  ////添加关闭连接
                // Here the brand is upper-cased, so za or yy in any letter case get the ZA text
                // handler and no binary handler. Every other brand gets the HT text and binary
                // handlers.
                if (host.Brand.ToUpper().Equals("ZA") || host.Brand.ToUpper().Equals("YY"))
                {
                    host.WebSocket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(WebSocket4Net_ReceivedZA);  ////添加接受文本消息
                }
                else
                {
                    host.WebSocket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(WebSocket4Net_ReceivedHT);  ////添加接受文本消息
                    host.WebSocket.DataReceived += new EventHandler<DataReceivedEventArgs>(WebSocket4Net_DataReceivedHT);  ////添加接受2进制消息
                }
                // The code does not rely on Open having finished connecting; it polls
                // LocalEndPoint below to find out.
                host.WebSocket.Open();
                int connectTry = 0;
                // LocalEndPoint is polled once a second. connectTry is compared before it is
                // incremented, so the test fails for 0 through 10 and succeeds after the twelfth
                // sleep, about 12 seconds in.
                while (host.WebSocket.LocalEndPoint == null)
                {
                    System.Threading.Thread.Sleep(1000);
                    if (connectTry++ > 10)
                    {
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("未连接上服务器：[" + destUrl + "]", (int)TipColor.Red);
                        LocalLog.LogDebug("连接服务端", "未连接上服务器", destUrl);
                        host.WebSocket.Close();
                        break;
                    }
                }
                // Opened can fire during the wait above, before this registration. That is why
                // WebSocket4Net_Opened also handles sockets that are not yet in the map.
                if (host.WebSocket.LocalEndPoint != null)
                {
                    if (!SocketHostDict.ContainsKey(host.WebSocket))
                    {
                        SocketHostDict.TryAdd(host.WebSocket, host);
                        host.LocalPort = ((IPEndPoint)host.WebSocket.LocalEndPoint).Port;  //保存本地端口
                        LocalLog.LogDebug("连接分析主机", "已经连接[" + SocketHostDict.Count( ).ToString() + "]个", destUrl);
                    }
                    else
                    {
                        LocalLog.LogDebug("连接分析主机", "已经连接[" + SocketHostDict.Count().ToString() + "]个", "已存在连接：" + destUrl);
                    }
                }
                else
                {
                    LocalLog.LogDebug("连接分析主机", "已经连接[" + SocketHostDict.Count().ToString() + "]个", "失败连接：" + destUrl);
                    // Setting WebSocket to null makes the next pass skip the map check for this
                    // host and connect afresh.
                    host.WebSocket.Dispose();
                    host.WebSocket = null;
                }
            }
            catch(Exception ex)
            {
                // Failures while creating or opening the socket are only logged. host.WebSocket
                // keeps whatever was assigned, and the next pass decides from that socket's state
                // and map entry.
                LocalLog.LogError("连接分析主机", "新建连接出错:" + destUrl, ex.Message);
            }
        }

        #region HT分析主机处理
        /// <summary>
        /// Handles text frames from HT-style hosts. While SocketHostDict is empty, the handler
        /// holds the thread that raised the event, one second at a time. Then it hands the JSON to
        /// the thread pool. Only frames with both type and body are handled: notices go to the
        /// per-kind processors with the host IP from the map, and a GetDeviceInfo response builds
        /// the channel tables.
        /// </summary>
        private void WebSocket4Net_ReceivedHT(object sender, MessageReceivedEventArgs e)
        {
            while (true)
            {
                if (SocketHostDict.Count == 0)  //设备没有返回通道配置信息之前，暂不处理信息
                {
                    LocalLog.LogDebug("接收文本", "没有连接", "");
                    Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }
            ////为了能让每个WebSocket独立，必须将接受到的消息异步处理，如果并发过高，可以使用线程池
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    // The socket state is checked again on the pool thread, because the socket may
                    // have closed while the work item was queued.
                    WebSocket websocket = sender as WebSocket;
                    if (websocket == null || websocket.State == WebSocketState.Closed || websocket.LocalEndPoint == null)
                    {
                        LocalLog.LogDebug("数据接收","连接不存在或已断开","返回");
                        return;
                    }

                    // A frame that is not JSON makes Parse throw; the catch below logs it and
                    // nothing else happens.
                    JObject ret = JObject.Parse(e.Message);
                    if (!(ret.ContainsKey("type") && ret.ContainsKey("body")))     //过滤其他报文
                    {
                        LocalLog.LogDebug("客户方数据接收", "没有type/body字段,不做处理", "返回");
                        return;
                    }

                    // A notice or response without a method key throws on ToString below, and the
                    // catch logs it.
                    if (ret["type"].ToString().Equals("notice"))   //返回通知类
                    {
                        switch (ret["method"].ToString())
                        {
                            // SocketHostDict[websocket] throws if Closed or Error has removed the
                            // socket in the meantime; the exception is logged and the notice is
                            // dropped.
                            case "LaserRanging":
                                LaserDistancePorcess(SocketHostDict[websocket].Ip, e.Message);
                                break;
                            case "CoalSpdValue":
                                CoalWeightPorcess( SocketHostDict[websocket].Ip, e.Message);
                                break;
                            case "ProtectionStateChange":
                                break;
                            case "ChnOnlineStatus":
                                break;
                            case "DeviceOnlineStatus":
                                break;
                            case "Cross":
                                RealAlarmPorcessHT(SocketHostDict[websocket].Ip, e.Message);
                                break;
                            case "People":
                                PeopleCountPorcess(SocketHostDict[websocket].Ip, e.Message);
                                break;
                            case "Plate":
                                CarPlatePorcess(SocketHostDict[websocket].Ip, e.Message);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (ret["type"].ToString().Equals("response"))
                    {
                        switch (ret["method"].ToString())
                        {
                            case "GetDeviceInfo":    //获取设备信息
                                // Runs on this pool thread, so DeviceChnStart's wait for the map
                                // entry does not hold up the socket's event thread.
                                DeviceChnStart(websocket, e.Message);    //特别处理流程
                                // IsUpdateCamera is a one-shot flag. The first host whose device
                                // info arrives while it is set triggers UpdateAllCameras for its
                                // IP and clears the flag, so later hosts do not trigger it.
                                if (ConfigSetViewModel.Instance.IsUpdateCamera)
                                {
                                    logic.UpdateAllCameras(SocketHostDict[websocket].Ip);
                                    ConfigSetViewModel.Instance.IsUpdateCamera = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    LocalLog.LogError("客户方数据接收", "文本信息处理出错", ex.Message);
                }
            });
        }

        //接收图片和语音文件
        private void WebSocket4Net_DataReceivedHT(object sender, DataReceivedEventArgs e)
        {
            // When either e or e.Data is null, the log text names which one was missing and the
            // frame is dropped.
            if (e == null || e.Data == null)
            {
                LocalLog.LogDebug("客户方数据接收", "服务端回复的数据", e == null ? "e为NULL" : (e.Data == null ? "e.data为NULL" : gb2312.GetString(e.Data)));
                return;
            }
            while (true)    //sender as WebSocket正好在数组删除
            {
                if (SocketHostDict.Count == 0)  //设备没有返回通道配置信息之前，暂不处理信息
                {
                    // While waiting, the whole payload is decoded as gb2312 text into the log once
                    // a second.
                    LocalLog.LogDebug("接收图片", "没有连接", gb2312.GetString(e.Data));
                    Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }
            ////存在没有还没有返回设备通道信息，会导致sender不能在指定中解析到
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    string msg, picName;
                    WebSocket websocket = sender as WebSocket;
                    DecodeWarningPic(e.Data, out msg, out picName, websocket);
                }
                catch (Exception ex)
                {
                    LocalLog.LogError("客户方数据接收", "服务端回复的数据长度：" + e.Data.Length.ToString(), ex.Message);
                }
            });
        }

        /// <summary>
        /// Marks the host online if its socket is already in the map, then always sends a
        /// GetDeviceInfo request. For HT hosts the response starts channel setup in
        /// WebSocket4Net_ReceivedHT. ZA/YY hosts get the same request, and their text handler
        /// ignores replies that have no wst key.
        /// </summary>
        private void WebSocket4Net_Opened(object sender, EventArgs e)
        {
            WebSocket websocket = sender as WebSocket;
            try
            {
                // If the socket is not yet registered, isOnline is not set true here, and no other
                // code in this class sets it true.
                if (SocketHostDict.ContainsKey(websocket))
                {
                    ConfigSetViewModel.Instance.ShownDataReciveMsg(SocketHostDict[websocket].Ip + "客户端连接成功!", (int)TipColor.Blue);
                    LocalLog.LogDebug("客户方数据接收", "连接成功", SocketHostDict[websocket].Ip + "客户端连接成功");
                    SocketHostDict[websocket].isOnline = true;
                }
                else
                {
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("客户端连接成功!", (int)TipColor.Blue);
                    LocalLog.LogDebug("客户方数据接收", "连接成功", "客户端连接成功");
                }
            }
            catch (Exception)
            {
            }

            var getString = new GetDeviceInfo();
            getString.method = "GetDeviceInfo";
            getString.type = "request";
            getString.seq = ConfigSetViewModel.Instance.Seq++;
            getString.body = "{ }";
            websocket.Send(JsonConvert.SerializeObject(getString));
        }

        /// <summary>
        /// For a registered socket, this marks the host offline, removes its map entry and closes
        /// the socket, so the reconnect loop builds a new one on its next pass. For an unregistered
        /// socket, only a message is shown and logged.
        /// </summary>
        private void websocket_Error(object sender, EventArgs e)
        {
            WebSocket websocket = sender as WebSocket;
            try
            {
                if (SocketHostDict.ContainsKey(websocket))
                {
                    ConfigSetViewModel.Instance.ShownDataReciveMsg(SocketHostDict[websocket].Ip + "WebSocket错误!", (int)TipColor.Red);
                    LocalLog.LogDebug("客户方数据接收", "连接错误", SocketHostDict[websocket].Ip + "WebSocket错误!");
                    LocalLog.LogDebug("客户方数据接收", "错误时仍在连接1", "[" + SocketHostDict.Count().ToString() + "]个");
                    SocketHostDict[websocket].isOnline = false;
                    // The entry is removed before Close, so the Closed event raised by that Close
                    // takes the not-in-map branch and only logs.
                    SocketHostDict.TryRemove(websocket, out _);
                    websocket.Close();
                }
                else
                {
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("WebSocket错误!", (int)TipColor.Red);
                    LocalLog.LogDebug("客户方数据接收", "错误时仍在连接2", "[" + SocketHostDict.Count().ToString() + "]个");
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogDebug("客户方数据接收", "Socket连接出错错误", ex.Message);
            }
        }

        /// <summary>
        /// Marks the host offline and removes the entry. The reconnect loop then finds the socket
        /// missing from the map and reconnects if the host answers ping.
        /// </summary>
        private void websocket_Closed(object sender, EventArgs e)
        {
            WebSocket websocket = sender as WebSocket;
            try
            {
                if (SocketHostDict.ContainsKey(websocket))
                {
                    ConfigSetViewModel.Instance.ShownDataReciveMsg(SocketHostDict[websocket].Ip + "WebSocket已关闭!", (int)TipColor.Red);
                    LocalLog.LogDebug("客户方数据接收", "连接关闭", SocketHostDict[websocket].Ip + "WebSocket已关闭!");
                    LocalLog.LogDebug("客户方数据接收", "关闭时仍在连接1", "[" + SocketHostDict.Count().ToString() + "]个");
                    SocketHostDict[websocket].isOnline = false;
                    SocketHostDict.TryRemove(websocket, out _);
                }
                else
                {
                    LocalLog.LogDebug("客户方数据接收", "关闭时仍在连接2", "[" + SocketHostDict.Count().ToString() + "]个");
                    ConfigSetViewModel.Instance.ShownDataReciveMsg("WebSocket已关闭!", (int)TipColor.Red);
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogDebug("客户方数据接收", "Socket连接关闭错误", ex.Message);
            }
        }

        /// <summary>
        /// Turns a GetDeviceInfo reply into Camera objects, one per reported channel in order,
        /// numbered from 0 in Camera_Chn. Each camera is appended to HostCameras, recorded in the
        /// host's ChanelEnable and ChanelLine by that number if not already present, and stored in
        /// ChnCameraDict under host IP and channel id. For each enabled channel, a SetAlarmInfo
        /// request with enable 1 is sent on the same socket.
        /// </summary>
        private void DeviceChnStart(WebSocket websocket, string message)
        {
            var deviceChn = JsonConvert.DeserializeObject<GetDeviceInfoResult>(message);
            while (!SocketHostDict.ContainsKey(websocket))   ////ws返回的第一次图片数据可能早于设备上线消息
            {
                Thread.Sleep(200);
            }
            LocalLog.LogDebug("通知处理过程", "ip=[", string.Join(",",SocketHostDict[websocket].Ip) + "]");
            // This ChnInfo on the map entry is what DecodeWarningPic later reads to map a channel
            // id to an alarm type; ReciveStop also reads it.
            SocketHostDict[websocket].ChnInfo = deviceChn.body.chnInfo;  //更新通道Info
            var setAlarm = new SetAlarmInfo();
            setAlarm.body = new SetAlarmInfoBody();  ////为了设置通道布防
            string ip = SocketHostDict[websocket].Ip;
            int Camera_Chn = 0;
            AnalysisHost ahost = null;
            // The configured host with the same IP is looked up separately. If none matches, ahost
            // stays null and the log line below throws; the caller's catch logs it, leaving
            // ChnInfo set but no cameras built.
            foreach (var host in ConfigSetViewModel.Instance.AnalysisLists) //分析主机对象中通道，以前就存储了
            {
                if (host.Ip.Equals(ip))
                {
                    ahost = host;
                    break;
                }
            }
            LocalLog.LogDebug("处理过程", "IP=" + ahost.Ip, "通道数:" + deviceChn.body.chnInfo.Count.ToString());
            foreach (var item in deviceChn.body.chnInfo)
            {
                var camera = new Camera();
                // An empty ipcIp, or the text NULL in any case, means the address and credentials
                // come from parsing the stream URL instead.
                if (item.ipcIp.Length == 0 || item.ipcIp.ToUpper().Equals("NULL"))  // 设备通道要求
                {
                    string host, user, passwd;
                    int port;
                    StringAnalysis.AnalysisUrl(item.streamUrl, out host, out user, out passwd, out port);
                    camera.Ip = host;
                    camera.User = user;
                    camera.Passwd = passwd;
                }
                else
                {
                    camera.Ip = item.ipcIp;    //camera对象中的streamUrl与sdk的子通道Ip会大量不同，要求以子通道为主，ip为主校验
                    camera.User = item.ipcUser;
                    camera.Passwd = item.ipcPassword;
                }
                camera.EventType = item.eventType;
                camera.alarmType = item.alarmType;
                camera.Url = item.streamUrl;
                camera.Uid = item.chnId;
                camera.Line = item.online == 1 ? true : false;
                camera.HostIp = ip;
                // Camera_Chn counts every reported channel, enabled or not, so numbers follow the
                // order of chnInfo; the third entry becomes channel 2.
                camera.Chn = Camera_Chn;
                LocalLog.LogDebug("处理过程", "camera.Ip=" + camera.Ip, "item.ipcIp:" + item.ipcIp);
                try
                {
                    // HostCameras is appended to without a duplicate check, so each reply adds its
                    // cameras again.
                    ConfigSetViewModel.Instance.HostCameras.Add(camera);
                    // Channel numbers already recorded keep their entries, so a later reply does
                    // not change their stored enable or online state.
                    if (!ahost.ChanelEnable.ContainsKey(Camera_Chn))
                    {
                        ahost.ChanelEnable.Add(Camera_Chn, item.enable == 1 ? true : false);
                        ahost.ChanelLine.Add(Camera_Chn, camera.Line);
                    }
                }
                catch (Exception)
                {
                    LocalLog.LogError("处理过程", "增加到列表", "1");
                }

                // ChnCameraDict is keyed first by host IP, then by channel id. The notice and
                // alarm handlers use this table to go from host and channel id to a camera.
                if (ConfigSetViewModel.Instance.ChnCameraDict.ContainsKey(ahost.Ip))
                {
                    try
                    {
                        // A channel id that is already present keeps its first Camera object; the
                        // new one is not stored in this table.
                        if (!ConfigSetViewModel.Instance.ChnCameraDict[ahost.Ip].ContainsKey(camera.Uid))
                        {
                            LocalLog.LogDebug("处理过程", "host.Ip:" + ahost.Ip, "camera.Uid" + camera.Uid);
                            ConfigSetViewModel.Instance.ChnCameraDict[ahost.Ip].Add(camera.Uid, camera);
                        }
                    }
                    catch (Exception)
                    {
                        LocalLog.LogError("处理过程", "增加到列表", "2");
                    }
                }
                else
                {
                    // First channel seen for this host: a new inner dictionary holding it is
                    // created, and later channels take the branch above.
                    try
                    {
                        LocalLog.LogDebug("处理过程", "新增加一个摄像头"+ahost.Ip, "camera.Ip" + camera.Ip);
                        Dictionary<string, Camera> cameralist = new Dictionary<string, Camera>();
                        cameralist.Add(camera.Uid, camera);
                        ConfigSetViewModel.Instance.ChnCameraDict.Add(ahost.Ip, cameralist);
                    }
                    catch (Exception)
                    {
                        LocalLog.LogError("处理过程", "增加到列表", "3");
                    }
                }
                Camera_Chn++;

                LocalLog.LogDebug("通道处理过程", "通道号=" + camera.Uid, "事件类型:" + item.eventType);

                // The same setAlarm object is reused, but seq and chnId are overwritten and the
                // object is serialized right away, so each request carries its own values. For
                // example, with Seq at 7 and two enabled channels, the requests go out with seq 7
                // and 8.
                if (item.enable == 1)  //通道启用
                {
                    setAlarm.method = "SetAlarmInfo";
                    setAlarm.type = "request";
                    setAlarm.seq = ConfigSetViewModel.Instance.Seq++;
                    setAlarm.body.chnId = item.chnId;
                    setAlarm.body.enable = 1;
                    websocket.Send(JsonConvert.SerializeObject(setAlarm));   //通知客户性已连接
                }
            }
        }

        /// <summary>
        /// 煤量报警
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="message"></param>
        void CoalWeightPorcess(string ip, string message)
        {
            var target = JsonConvert.DeserializeObject<CoalSpdValue>(message);    //先取得原始信息的boxes
            // Nothing happens until this host's entry exists in ChnCameraDict, that is, until its
            // GetDeviceInfo reply has been processed.
            if(!ConfigSetViewModel.Instance.ChnCameraDict.ContainsKey(ip))
            {
                return;
            }
            // The belt camera is matched by the analysis host's IP, not by channel. FirstOrDefault
            // gives null when nothing matches, and camera.HostIp below then throws; the caller
            // logs that.
            var camera = ConfigSetViewModel.Instance.BeltCameraLists.Where(a => a.Ip.Equals(ip)).FirstOrDefault<Camera>(); ;

            // The measurements are kept as text in the record and parsed back below to build the
            // packet; Time has millisecond precision.
            var warning = new CoalWeight()
            {
                Camera = ip, 
                Time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"),
                Message = message,
                AiCode = ip,
                AiChanel = target.body.chnId,
                Seq = target.seq.ToString(),
                PerVolume = target.body.coalVolume.ToString(),
                Volume = target.body.beltVolume.ToString(),
                Speed = target.body.beltSpd.ToString(),
                VolumeTs = target.body.beltTs.ToString(),
            };

            // The 14-byte packet has fixed bytes at 0, 1 and 13; PerVolume as Int16 at 2-3; belt
            // volume as float at 4-7; belt speed as float at 8-11; and the low byte of
            // beltVolumeState at 12. BitConverter writes in the machine's byte order, so on a
            // little-endian machine a PerVolume of 45 puts 0x2D then 0x00 at 2-3.
            var data = new Byte[14];
            data[0] = 0xff;
            data[1] = 0x80;
            // Text that is not a whole number throws FormatException, and a value outside
            // -32768..32767 throws OverflowException; in both cases no packet is sent.
            var perNum = Convert.ToInt16(warning.PerVolume);
            var volume = (float)Convert.ToDouble(warning.Volume);
            var speed = (float)Convert.ToDouble(warning.Speed);
            BitConverter.GetBytes(perNum).CopyTo(data, 2);
            BitConverter.GetBytes(volume).CopyTo(data, 4);
            BitConverter.GetBytes(speed).CopyTo(data, 8);
            data[12] = (byte)(target.body.beltVolumeState & 0xff);
            data[13] = 0xff;
            // The packet goes to the belt camera's HostIp on the configured TransPort. This
            // happens before the completeness check, so incomplete readings are forwarded too,
            // with their state in byte 12.
            Communication.UdpCommand(camera.HostIp, ConfigSetViewModel.Instance.TransPort, data);
            
            try
            {
                camera.BeltMessage = "皮带速度：" + warning.Speed + "米/秒，煤量百分比："+ warning.PerVolume +  "%，煤量：" + warning.Volume + " 吨";
            }
            catch(Exception)
            {
            }
            if(target.body.beltVolumeState == 1)  ////完整性为1才是有效数据
            {
                ConfigSetViewModel.Instance.ShownDataSendMsg("煤量分析结果[" + JsonConvert.SerializeObject(target) + "]", (int)TipColor.Blue);
                logic.WriteCoalWeight(warning);
            }
        }

        /// <summary>
        /// Looks up the camera by host IP and channel id in ChnCameraDict; a missing key throws
        /// KeyNotFoundException, which the caller logs. The distance is recorded with the camera's
        /// Code and the local time, shown, and written through AiLogic.
        /// </summary>
        void LaserDistancePorcess(string ip, string message)
        {
            var target = JsonConvert.DeserializeObject<LaserRanging>(message);    //先取得原始信息的boxes
            var camera = ConfigSetViewModel.Instance.ChnCameraDict[ip][target.body.chnId];
            var warning = new LaserDistance()
            {
                Camera = camera.Code.ToString(),
                Time = DateTime.Now.ToString(),
                Message = message,
                AiCode = ip,
                AiChanel = target.body.chnId,
                Seq = target.seq.ToString(),
                Distance = target.body.distance,
            };
            ConfigSetViewModel.Instance.ShownDataSendMsg("激光测距结果[" + JsonConvert.SerializeObject(target) + "]", (int)TipColor.Blue);
            logic.WriteLaserDistance(warning);
        }

        /// <summary>
        /// Follows the same steps as the laser handler: the notice is read with the LaserRanging
        /// shape and stored as a LaserDistance record, and only the display text differs.
        /// </summary>
        void PeopleCountPorcess(string ip, string message)
        {
            var target = JsonConvert.DeserializeObject<LaserRanging>(message);    //先取得原始信息的boxes
            var camera = ConfigSetViewModel.Instance.ChnCameraDict[ip][target.body.chnId];
            var warning = new LaserDistance()
            {
                Camera = camera.Code.ToString(),
                Time = DateTime.Now.ToString(),
                Message = message,
                AiCode = ip,
                AiChanel = target.body.chnId,
                Seq = target.seq.ToString(),
                Distance = target.body.distance,
            };
            ConfigSetViewModel.Instance.ShownDataSendMsg("人数统计结果[" + JsonConvert.SerializeObject(target) + "]", (int)TipColor.Blue);
            logic.WriteLaserDistance(warning);
        }

        /// <summary>
        /// The channel id is the AiChanel bound from the notice JSON itself. If it is null, the
        /// dictionary lookup throws before the defaults below are applied, and the caller logs it.
        /// </summary>
        void CarPlatePorcess(string ip, string message)
        {
            var target = JsonConvert.DeserializeObject<CarPlate>(message);    //先取得原始信息的boxes
            var camera = ConfigSetViewModel.Instance.ChnCameraDict[ip][target.AiChanel];
            target.Camera = camera.Code.ToString();
            target.Time = DateTime.Now.ToString();
            target.Message = message;
            target.AiCode = ip;
            // The received channel, sequence and plate fields are kept; only missing ones are
            // written as empty text.
            target.AiChanel = target.AiChanel ?? "";
            target.Seq = target.Seq ?? "";
            target.Plate = target.Plate ?? "";
            target.PlateType = target.PlateType ?? "";
            ConfigSetViewModel.Instance.ShownDataSendMsg("车牌识别结果[" + JsonConvert.SerializeObject(target) + "]", (int)TipColor.Blue);
            logic.WriteCarPlate(target);
        }

        /// <summary>
        /// Resolves host and channel to a camera table entry, then finds the CameraList camera with
        /// the same IP. The record carries that IP and Type HIK, is written through AiLogic, and is
        /// added to AlarmsList for display.
        /// </summary>
        void RealAlarmPorcessHT(string ip, string message)
        {
            var target = JsonConvert.DeserializeObject<RealAlarms>(message);    //先取得原始信息的boxes
            // If no CameraList entry has that IP, camera is null and the next line throws, so the
            // notice is only logged by the caller.
            var camera = ConfigSetViewModel.Instance.CameraList.Where(x => x.Ip.Equals(ConfigSetViewModel.Instance.ChnCameraDict[ip][target.AiChanel].Ip)).FirstOrDefault();

            target.Camera = camera.Ip;
            target.Time = DateTime.Now.ToString();
            target.Message = message;
            target.AiCode = ip;
            target.Type = "HIK";
            target.AiChanel = "";
            target.Seq = "";
            target.Plate = "";
            target.PlateType = "";

            ConfigSetViewModel.Instance.ShownDataSendMsg("实时报警[" + JsonConvert.SerializeObject(target) + "]", (int)TipColor.Blue);
            logic.WriteRealAlarm(target);      //写入数据库例，和复制图片分开
            ConfigSetViewModel.Instance.AlarmsList.Add(target);   //界面显示
        }
        #endregion

        #region ZA分析主机处理
        /// <summary>
        /// Handles text frames from ZA/YY hosts on the event thread itself. Frames are dropped
        /// while SocketHostDict is empty or the socket is closed, and JSON without wst is ignored.
        /// The newest alarm already in AlarmsList for this host, and for this channel when
        /// channelId is present, throttles new ones; RealAlarmPorcessZA is queued only if there is
        /// no such alarm or it is older than AlarmInerval seconds. With AlarmInerval 30 and a last
        /// alarm 12 s ago, the frame is dropped.
        /// </summary>
        private void WebSocket4Net_ReceivedZA(object sender, MessageReceivedEventArgs e)
        {
            // Unlike the HT handler, this returns at once instead of waiting.
            if (SocketHostDict.Count == 0)  //设备没有返回通道配置信息之前，暂不处理信息
            {
                LocalLog.LogDebug("接收文本", "没有连接", "");
                return;
            }
            WebSocket websocket = sender as WebSocket;
            if (websocket == null || websocket.State == WebSocketState.Closed || websocket.LocalEndPoint == null)
            {
                LocalLog.LogDebug("数据接收", "连接不存在或已断开", "返回");
                return;
            }
            try
            {
                // Only the first 100 characters are logged, because these frames carry a base64
                // image and can be long.
                LocalLog.LogDebug("数据接收", "接收到文本,长度：" + e.Message.Length.ToString(), e.Message.Length > 100 ? e.Message.Substring(0, 100) : e.Message);
                JObject ret = JObject.Parse(e.Message);
                if (!ret.ContainsKey("wst"))     //过滤其他报文
                {
                    return;
                }
                string description = DateTime.Now.ToString() + ";";
                try
                {
                    RealAlarms oldAlarm = null;
                    if (SocketHostDict.ContainsKey(websocket))
                    {
                         //占用时间较长，使用线程进行处理
                            string tmpIP = SocketHostDict[websocket].Ip;
                            description = description + tmpIP + ";";

                            // Substring(1) drops the first character, the same way
                            // RealAlarmPorcessZA derives AiChanel, so the two ids compare equal.
                            if (ret["data"] is JObject && ((JObject)ret["data"]).ContainsKey("channelId") && ret["data"]["channelId"].ToString().Length > 0) //返回的AiChanel
                            {
                                oldAlarm = ConfigSetViewModel.Instance.AlarmsList.Where(a => a.AiCode.Equals(SocketHostDict[websocket].Ip) && a.AiChanel == ret["data"]["channelId"].ToString().Substring(1)).OrderByDescending(a => a.Time).FirstOrDefault();
                            }
                            else
                            {
                                // Without a channel id, the newest alarm from any channel of this
                                // host throttles the frame.
                                oldAlarm = ConfigSetViewModel.Instance.AlarmsList.Where(a => a.AiCode.Equals(SocketHostDict[websocket].Ip)).OrderByDescending(a=>a.Time).FirstOrDefault();
                            }
                    }
                    description += oldAlarm == null ? "alarm == null;" : oldAlarm.Time + ";";
                    // Convert.ToDateTime parses the stored Time text with the current culture.
                    // Text it cannot parse throws, the inner catch logs it, and the frame is
                    // dropped.
                    if (oldAlarm == null || DateTime.Now.Subtract(Convert.ToDateTime(oldAlarm.Time)).TotalSeconds > ConfigSetViewModel.Instance.AlarmInerval)
                    {
                        LocalLog.LogDebug("count = " + ConfigSetViewModel.Instance.AlarmsList.Count().ToString(), "ip="+ (ConfigSetViewModel.Instance.AlarmsList.Count > 0 ? ConfigSetViewModel.Instance.AlarmsList[0].Camera : "null"), SocketHostDict[websocket].Ip);
                        // Decoding the image and saving it takes time, so it runs on the thread
                        // pool and the receive callback returns at once.
                        // The host IP is read now: the socket may be gone from the map by the time the
                        // pool runs the work item.
                        string hostIp = SocketHostDict[websocket].Ip;
                        ThreadPool.QueueUserWorkItem(o => 
                        { 
                            RealAlarmPorcessZA(hostIp, e.Message);   
                        });
                    }
                }
                catch (Exception ex)
                {
                    // description carries the time, the host IP and the found alarm's time, so the
                    // log shows what the lookup was working with.
                    LocalLog.LogError("客户方数据接收", "查询历史报警数据出错:" + ex.Message, description);
                }
            }
            catch (System.Exception ex)
            {
                LocalLog.LogError("客户方数据接收", "文本信息处理出错", ex.Message);
            }
        }

        /// <summary>
        /// Builds one RealAlarms record from a ZA message. The message is read twice: into
        /// RealAlarms for the stored fields, and into RealAlarmZA for wst, channel, time,
        /// detections and image. wst sets the description, type and whether the alarm is kept
        /// (saveImage). Detections become boxes for matching display cameras, the image is saved
        /// when the alarm is kept or IsSaveSample is set, and only kept alarms are written and
        /// listed.
        /// </summary>
        void RealAlarmPorcessZA(string ip, string message)
        {
            string debug = "ip=" + ip + ";";
            try
            {
                var target = JsonConvert.DeserializeObject<RealAlarms>(message);      //为了后面存储
                var alarmZA = JsonConvert.DeserializeObject<RealAlarmZA>(message);
                // Without a channelId, AiChanel keeps whatever the RealAlarms read produced, and
                // the lookup below uses that value.
                if (alarmZA.data.channelId != null && alarmZA.data.channelId.Length > 0)
                {
                    target.AiChanel = alarmZA.data.channelId.Substring(1);
                }

                debug = debug + "realAlarm.AiChanel=" + target.AiChanel + "," + (ConfigSetViewModel.Instance.ChnCameraDict.ContainsKey(ip) ? "有|" + ConfigSetViewModel.Instance.ChnCameraDict[ip].ContainsKey(target.AiChanel).ToString() : "无") + ";";

                // ChnCameraDict throws for an unknown host or channel, and a CameraList with no
                // matching IP leaves camera null. In either case the catch logs the debug trail
                // and nothing is stored.
                var camera = ConfigSetViewModel.Instance.CameraList.Where(x => x.Ip.Equals(ConfigSetViewModel.Instance.ChnCameraDict[ip][target.AiChanel].Ip)).FirstOrDefault();

                target.Camera = camera.Ip;
                target.Time = (alarmZA.data.time != null && alarmZA.data.time.Length > 0) ? alarmZA.data.time : DateTime.Now.ToString();     //没有给报警时间时使用当前时间
                target.AiCode = ip;
                debug = debug + "camera.Ip=" + camera.Ip;
                target.Seq = "";
                target.Type = "ZA";
                debug = debug + "AiChanel=" + target.AiChanel;

                bool saveImage = false; //只存储图片，根据算法的要求--篇煤仓
                    // Each wst value maps to a fixed description and type code; most cases set
                    // saveImage.
                    switch (alarmZA.wst)  //根据算法类别保存
                    {
                        case "belt":
                            target.AlarmDesc = "皮带上有人";
                            target.AlarmType = "PD_501";
                            saveImage = true;
                            break;
                        case "block":
                            target.AlarmDesc = "有大块煤";
                            target.AlarmType = "PD_003";
                            saveImage = true;
                            break;
                        case "impurity":
                            target.AlarmDesc = "有异物";
                            target.AlarmType = "PD_001";
                            saveImage = true;
                            break;
                        case "heapblock":
                            target.AlarmDesc = "有堆煤";
                            target.AlarmType = "PD_006";
                            // Piled-coal alarms are kept only while WorkDirection equals
                            // CurrentDirection. Otherwise the text is set but saveImage stays
                            // false, so the alarm is not stored.
                            if (ConfigSetViewModel.Instance.WorkDirection == ConfigSetViewModel.Instance.CurrentDirection) //卸载状态
                            {
                                saveImage = true;
                            }
                            break;
                        case "invade":
                        case "border":   //炼焦要求互换
                            target.AlarmDesc = "人员入侵";
                            target.AlarmType = "RQ_001";
                            saveImage = true;
                            break;
                        case "safehat":
                        case "clothes":
                            // Detections are examined in order, and the loop stops at the first
                            // one that turns saveImage on. The description and type are those of
                            // that item, or, if none turns it on, of the last item that set them.
                            foreach (var item in alarmZA.data.data)
                            {
                                //点式告警类型 0-未戴安全帽 1-安全帽样本，2-未穿工作服，3-工作服样本
                                switch (item.nclass)
                                {
                                    case 0:
                                        // HatClothes works as a bit mask: bit 1 enables the
                                        // missing-hat alarm and bit 2 the missing-clothes alarm.
                                        // With HatClothes = 2, class 0 items are ignored and class
                                        // 2 items are kept.
                                        if ((ConfigSetViewModel.Instance.HatClothes & 1) == 1)  //戴不戴
                                        {
                                            target.AlarmDesc = "未戴安全帽";
                                            target.AlarmType = "XW_001";
                                            saveImage = true;
                                        }
                                        break;
                                    case 1:
                                        target.AlarmDesc = "安全帽样本";
                                        target.AlarmType = alarmZA.wst;
                                        break;
                                    case 2:
                                        if ((ConfigSetViewModel.Instance.HatClothes & 2) == 2) //穿不穿
                                        {
                                            target.AlarmDesc = "未穿工作服";
                                            target.AlarmType = "XW_023";
                                            saveImage = true;
                                        }
                                        break;
                                    case 3:
                                        target.AlarmDesc = "工作服样本";
                                        target.AlarmType = alarmZA.wst;
                                        break;
                                    default:
                                        break;
                                }
                                if (saveImage)
                                {
                                    break;
                                }
                            }
                            break;
                        // An empty wst ends processing at once: no boxes are drawn, no image is
                        // saved and nothing is stored.
                        case "":
                            return;
                        default:
                            // Unrecognized wst values are kept, with the raw wst text as the
                            // description.
                            target.AlarmDesc = alarmZA.wst.Length > 0 ? alarmZA.wst : "未知报警";
                            target.AlarmType = "UnKnown";
                            saveImage = true;
                            break;
                    }


                int blockCount = 0;
                int fireCount = 0;
                int safeHatCount = 0;
                // Each of three display slots (LastCamera1, LoopCameara, AlarmCamera) whose camera
                // IP matches has its box list cleared and refilled, so one alarm can feed several
                // slots. Coordinates are multiplied by the alarm video size and truncated: x =
                // 0.25 with AlarmVideoWidth 1920 gives X = 480.
                if (ConfigSetViewModel.Instance.LastCamera1 != null && camera.Ip.Equals(ConfigSetViewModel.Instance.LastCamera1.Ip))
                {
                    ConfigSetViewModel.Instance.AlarmPositionList1.Clear();
                    foreach (var item in alarmZA.data.data)
                    {
                        var box = new RectangleFrame();
                        box.X = (int)(item.x * ConfigSetViewModel.Instance.AlarmVideoWidth);
                        box.Y = (int)(item.y * ConfigSetViewModel.Instance.AlarmVideoHeight);
                        box.Width = (int)(item.w * ConfigSetViewModel.Instance.AlarmVideoWidth);
                        box.Height = (int)(item.h * ConfigSetViewModel.Instance.AlarmVideoHeight);
                        box.Title = target.AlarmDesc;
                        box.Color = "Red";
                        // A box is kept only if it is strictly wider than BlockMinWidth and
                        // strictly taller than BlockMinHeight; with a minimum width of 20, a box
                        // exactly 20 pixels wide is dropped.
                        if (box.Width > ConfigSetViewModel.Instance.BlockMinWidth && box.Height > ConfigSetViewModel.Instance.BlockMinHeight)
                        {
                            ConfigSetViewModel.Instance.AlarmPositionList1.Add(box);   //使用坐标位置
                            blockCount++;
                        }
                    }
                }
                if (ConfigSetViewModel.Instance.LoopCameara != null && camera.Ip.Equals(ConfigSetViewModel.Instance.LoopCameara.Ip))
                {
                    // Same scaling and size filter as the first slot, applied to the second
                    // display slot.
                    ConfigSetViewModel.Instance.AlarmPositionList2.Clear();
                    foreach (var item in alarmZA.data.data)
                    {
                        var box = new RectangleFrame();
                        box.X = (int)(item.x * ConfigSetViewModel.Instance.AlarmVideoWidth);
                        box.Y = (int)(item.y * ConfigSetViewModel.Instance.AlarmVideoHeight);
                        box.Width = (int)(item.w * ConfigSetViewModel.Instance.AlarmVideoWidth);
                        box.Height = (int)(item.h * ConfigSetViewModel.Instance.AlarmVideoHeight);
                        box.Title = target.AlarmDesc;
                        box.Color = "Red";
                        if (box.Width > ConfigSetViewModel.Instance.BlockMinWidth && box.Height > ConfigSetViewModel.Instance.BlockMinHeight)
                        {
                            ConfigSetViewModel.Instance.AlarmPositionList2.Add(box);   //使用坐标位置
                            fireCount++;

                        }
                    }
                }
                if (ConfigSetViewModel.Instance.AlarmCamera != null && camera.Ip.Equals(ConfigSetViewModel.Instance.AlarmCamera.Ip))
                {
                    // Same scaling and size filter again, applied to the third display slot.
                    ConfigSetViewModel.Instance.AlarmPositionList3.Clear();
                    foreach (var item in alarmZA.data.data)
                    {
                        var box = new RectangleFrame();
                        box.X = (int)(item.x * ConfigSetViewModel.Instance.AlarmVideoWidth);
                        box.Y = (int)(item.y * ConfigSetViewModel.Instance.AlarmVideoHeight);
                        box.Width = (int)(item.w * ConfigSetViewModel.Instance.AlarmVideoWidth);
                        box.Height = (int)(item.h * ConfigSetViewModel.Instance.AlarmVideoHeight);
                        box.Title = target.AlarmDesc;
                        box.Color = "Red";
                        if (box.Width > ConfigSetViewModel.Instance.BlockMinWidth && box.Height > ConfigSetViewModel.Instance.BlockMinHeight)
                        {
                            ConfigSetViewModel.Instance.AlarmPositionList3.Add(box);   //使用坐标位置
                            safeHatCount++;
                        }
                    }
                }

                if (saveImage || ConfigSetViewModel.Instance.IsSaveSample)  //存储所有样本，包括合格产品
                {
                    if (alarmZA != null && alarmZA.ToString().Length > 0)
                    {
                        string base64 = alarmZA.data.image;
                        // The file name is type_cameraIp_yyyyMMdd-HHmmssfff.jpg, with any
                        // character not allowed in file names replaced by '_'.
                        string picName = ToFileName(string.Format("{0}_{1}_{2}.jpg", target.AlarmType, camera.Ip, DateTime.Now.ToString("yyyyMMdd-HHmmssfff")));
                        debug += string.Format("fileName={0},base64长度={1},type={2};", picName, base64.Length, saveImage);
                        // If decoding fails, the record still gets a path in Picture, but ImageId
                        // is empty and Image holds an error text instead of data.
                        Bitmap bm = PictureProcess.decodeBase64ToImage(base64);
                        if (bm != null)
                        {
                            // Kept alarms go to the relative folder alarm and other samples to
                            // sample, both resolved against the process's working directory.
                            string tmpPath = string.Format("{0}/{1}",saveImage ? "alarm" : "sample", picName);
                            debug = debug + "save(" + tmpPath + ");";
                            bm.Save(tmpPath);
                            target.Image = base64;
                            target.ImageId = picName;
                        }
                        else
                        {
                            target.ImageId = "";
                            target.Image = "图片转换出错";
                        }
                        // Here the image field is replaced by the file name; it is cleared again
                        // below, before the data is stored as Message when the alarm is kept.
                        alarmZA.data.image = picName;
                        target.Picture = "alarm/" + picName;
                        target.Boxes = JsonConvert.SerializeObject(alarmZA.data.data);
                    }

                }
                //根据消息发出的实际时间，和OA约定的保存时间，用时间差来计算读取的数据库
                if (saveImage)  //保存的才有效
                {
                    debug += "发送报警;";
                    ConfigSetViewModel.Instance.ShownDataSendMsg("ZA实时报警[" + JsonConvert.SerializeObject(target) + "]", (int)TipColor.Blue);
                    alarmZA.data.image = "";    //intell3图片信息在Picture中，不需要包含在报警消息中    
                    target.Message = JsonConvert.SerializeObject(alarmZA.data);
                    logic.WriteRealAlarm(target);      //写入数据库例，和复制图片分开
                    ConfigSetViewModel.Instance.AlarmsList.Add(target);   //界面显示
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("解析返回的报警信息", "接收到数据错误" + ex.Message, debug);
            }
        }
        #endregion

        #region 报警报图片解析
        /// <summary>
        /// Replaces each character that Path.GetInvalidFileNameChars reports with '_'. '/' is in
        /// that set on every platform, so a/b.jpg becomes a_b.jpg.
        /// </summary>
        private static string ToFileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        //2进制数据只有WebSocket4Net_DataReceived接收，且无sender返回值  Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);//注意e.Data的接收长度并不是它的长度
        private void DecodeWarningPic(byte[] rtByte, out string msg, out string picName, WebSocket websocket)
        {
            // Parses one binary alarm frame: a little-endian header at the start, image bytes
            // after it, and an 8192-byte tail holding UTF-8 JSON for AlarmExtern padded with
            // zeros. Frames shorter than the tail are ignored, and only tags below 5 are parsed.
            // reserved[0] equal to 3 marks a belt image that only refreshes the belt camera
            // picture. Otherwise the JSON drives box display and the AlarmInerval throttle, and
            // for tag 1 the JPEG is saved and the alarm written.
            int lenth = 0;
            const int lentAudio = 8192;   //音频包16K，接收完一帧16K数据，会在数据末尾发送一个8K长度的0数据，表示该帧数据发送完毕。正常图片数据不会这样发送。
            byte[] rtExternByte = new byte[lentAudio];
            msg = string.Empty;
            picName = string.Empty;
            try
            {
                var wsbinheader = new WsBinHeader();
                lenth = rtByte.Length;     //WebSocket4Net读取的数据会丢掉2进制为0的length，但会赋给e.Data
                if (rtByte.Length < lentAudio)  //ExternLen大小的数据发送完后，紧跟一个0数据    //连续发送完一帧图片，会紧接到着一帧语音，此次判断只能表示是图片？
                {
                    return;
                }
                // The tag is bytes 0-1 little-endian, so bytes 0x01, 0x00 give 1. The check casts
                // it to ushort, so a negative short reads as a large value and fails.
                wsbinheader.tag = (short)(rtByte[0] + (rtByte[1] << 8));
                if ((ushort)wsbinheader.tag < 5)    //Y86meta.h 中定义了" #define WS_USERLOGIN_MESSAGE	0x06	#define WS_USERREGISTER_MESSAGE	0x07	#define WS_GETMIN5VLINK_MESSAGE	0x08"
                {
                    // Sizes and sequence are 32-bit little-endian values at offsets 2, 6 and 10;
                    // for example, bytes 00 40 00 00 give 16384.
                    wsbinheader.total_size = rtByte[2] + (rtByte[3] << 8) + (rtByte[4] << 16) + (rtByte[5] << 24);
                    wsbinheader.slice_size = rtByte[6] + (rtByte[7] << 8) + (rtByte[8] << 16) + (rtByte[9] << 24);
                    wsbinheader.slice_seq = rtByte[10] + (rtByte[11] << 8) + (rtByte[12] << 16) + (rtByte[13] << 24);
                    wsbinheader.ts = rtByte[14] + (rtByte[15] << 8) + (rtByte[16] << 16) + (rtByte[17] << 24) + (rtByte[18] + (rtByte[19] << 8) + (rtByte[20] << 16) + (rtByte[21] << 24)); ;
                    // reserved copies bytes 22 through 83; chn is then byte 84 and alarm_extern
                    // byte 85.
                    wsbinheader.reserved = new byte[62];
                    for (int i = 0; i < 62; i++)
                    {
                        wsbinheader.reserved[i] = rtByte[i + 22];
                    }
                    wsbinheader.chn = rtByte[84];
                    wsbinheader.alarm_extern = rtByte[85];
                    // The JSON always comes from the last 8192 bytes of the frame, whatever the
                    // header says about sizes. Zeros and newlines are stripped before parsing.
                    Array.Copy(rtByte, lenth - lentAudio, rtExternByte, 0, lentAudio); //最后8192字节的数据包含alarm_extern的信息，截取
                    msg = Encoding.UTF8.GetString(rtExternByte);  //转换为字符串使用
                    msg = msg.Replace("\0", "").Replace("\n", "");
                    // In the belt-image case, the picture is shown on the belt camera matched to
                    // this host, and nothing is stored.
                    if (wsbinheader.reserved[0] == 3)
                    {
                        // The copied length is the frame length minus the header size, minus one,
                        // minus the 8192-byte tail. It is taken from one byte past the header and
                        // placed at index 3, behind three fixed bytes. For a 20000-byte frame with
                        // an H-byte header, 20000 - H - 1 - 8192 bytes are copied, and the array
                        // is 3 bytes longer than that.
                        byte[] jpg1 = new byte[3 + lenth - Marshal.SizeOf(wsbinheader) - 1 - lentAudio];  //jpg图片
                        jpg1[0] = 0xff;
                        jpg1[1] = 0xd8;
                        jpg1[2] = 0xff;
                        Array.Copy(rtByte, Marshal.SizeOf(wsbinheader) + 1, jpg1, 3, lenth - Marshal.SizeOf(wsbinheader) - 1 - lentAudio);
                        try
                        {
                            // A missing belt camera or host entry throws here; the exception is
                            // swallowed and the frame is dropped.
                            var camera = ConfigSetViewModel.Instance.BeltCameraLists.Where(a => a.Ip.Equals(SocketHostDict[websocket].Ip)).FirstOrDefault<Camera>();
                            camera.BeltBitmap = PictureProcess.BytesToBitmap(jpg1);
                        }
                        catch (Exception)
                        {
                        }
                        return;   //目前不能写文件，文件和信息夹在一起
                    }
                    else
                    {
                        LocalLog.LogDebug("图片分析", "图片类型", wsbinheader.reserved[0].ToString());
                        var warning = new RealAlarms();      //为了后面存储
                        // JSON that does not parse throws into the outer catch, which shows and
                        // logs the error.
                        var alarm = JsonConvert.DeserializeObject<AlarmExtern>(msg);
                        // The camera is resolved through host IP and chnId in ChnCameraDict, then
                        // by IP in CameraList. A null camera makes the IP comparisons below throw.
                        var camera = ConfigSetViewModel.Instance.CameraList.Where(x => x.Ip.Equals(ConfigSetViewModel.Instance.ChnCameraDict[SocketHostDict[websocket].Ip][alarm.chnId].Ip)).FirstOrDefault();
                        // A description containing 人员脱岗 forces type XW_002 and is handled even
                        // without boxes; any other alarm without boxes is dropped.
                        if(alarm.desc.Contains("人员脱岗"))
                        {
                            alarm.alarmType = "XW_002";
                        }
                        else if (alarm.boxes == null)
                        {
                            return;
                        }
                        string boxColor = "Red";
                        if (alarm.alarmType.Length == 0)  //没有报警照片也上传到视频监控中显示  //剩见平台没有关闭，不能保存信息。“000000000000000000000000000000”表示剩见设备关闭
                        {
                            boxColor = "Green";
                        }
                            // Uses the same three display slots as the ZA path, but any box with
                            // positive width and height is shown, coloured green when alarmType is
                            // empty.
                            if (ConfigSetViewModel.Instance.LastCamera1 != null && camera.Ip.Equals(ConfigSetViewModel.Instance.LastCamera1.Ip))
                            {
                                ConfigSetViewModel.Instance.AlarmPositionList1.Clear();
                                foreach (var item in alarm.boxes ?? new List<AlarmBoxes>())
                                {
                                    var box = new RectangleFrame();
                                    box.X = (int)(item.x * ConfigSetViewModel.Instance.AlarmVideoWidth);
                                    box.Y = (int)(item.y * ConfigSetViewModel.Instance.AlarmVideoHeight);
                                    box.Width = (int)(item.w * ConfigSetViewModel.Instance.AlarmVideoWidth);
                                    box.Height = (int)(item.h * ConfigSetViewModel.Instance.AlarmVideoHeight);
                                    box.Title = alarm.desc;
                                    box.Color = boxColor;
                                    if (box.Width > 0 && box.Height > 0)
                                    {
                                        ConfigSetViewModel.Instance.AlarmPositionList1.Add(box);
                                    }
                                }
                            }
                            if (ConfigSetViewModel.Instance.LoopCameara != null && camera.Ip.Equals(ConfigSetViewModel.Instance.LoopCameara.Ip))
                            {
                                ConfigSetViewModel.Instance.AlarmPositionList2.Clear();
                                foreach (var item in alarm.boxes ?? new List<AlarmBoxes>())
                                {
                                    var box = new RectangleFrame();
                                    box.X = (int)(item.x * ConfigSetViewModel.Instance.AlarmVideoWidth);
                                    box.Y = (int)(item.y * ConfigSetViewModel.Instance.AlarmVideoHeight);
                                    box.Width = (int)(item.w * ConfigSetViewModel.Instance.AlarmVideoWidth);
                                    box.Height = (int)(item.h * ConfigSetViewModel.Instance.AlarmVideoHeight);
                                    box.Title = alarm.desc;
                                    box.Color = boxColor;
                                    if (box.Width > 0 && box.Height > 0)
                                    {
                                        ConfigSetViewModel.Instance.AlarmPositionList2.Add(box);
                                    }
                                }
                            }
                            if (ConfigSetViewModel.Instance.AlarmCamera != null && camera.Ip.Equals(ConfigSetViewModel.Instance.AlarmCamera.Ip))
                            {
                                ConfigSetViewModel.Instance.AlarmPositionList3.Clear();
                                if(alarm.boxes != null)
                                {
                                    foreach (var item in alarm.boxes)
                                    {
                                        var box = new RectangleFrame();
                                        box.X = (int)(item.x * ConfigSetViewModel.Instance.AlarmVideoWidth);
                                        box.Y = (int)(item.y * ConfigSetViewModel.Instance.AlarmVideoHeight);
                                        box.Width = (int)(item.w * ConfigSetViewModel.Instance.AlarmVideoWidth);
                                        box.Height = (int)(item.h * ConfigSetViewModel.Instance.AlarmVideoHeight);
                                        box.Title = alarm.desc;
                                        box.Color = boxColor;
                                        if (box.Width > 0 && box.Height > 0)
                                        {
                                            ConfigSetViewModel.Instance.AlarmPositionList3.Add(box);
                                        }
                                    }
                                }
                            }

                        // With an empty alarmType, the boxes have already been drawn for display,
                        // but nothing is shown in the message log or stored.
                        if (alarm.alarmType.Length == 0)
                        {
                            return;
                        }

                        ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到消息类型：" + wsbinheader.tag.ToString(), (int)TipColor.Nodefine);
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到文件总长度：" + wsbinheader.total_size.ToString(), (int)TipColor.Nodefine);
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到当前包含数据长度：" + wsbinheader.slice_size.ToString(), (int)TipColor.Nodefine);
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到包序列号：" + wsbinheader.slice_seq.ToString(), (int)TipColor.Nodefine);
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到物理时钟：" + wsbinheader.ts.ToString(), (int)TipColor.Nodefine);
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到预留：" + wsbinheader.chn.ToString("X02"), (int)TipColor.Nodefine);
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到alarm_extern：" + wsbinheader.alarm_extern.ToString(), (int)TipColor.Nodefine);
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到保留数据：" + Encoding.UTF8.GetString(wsbinheader.reserved, 0, wsbinheader.reserved.Length), (int)TipColor.Nodefine);
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("报警：" + alarm.desc, (int)TipColor.Nodefine);

                        // Throttled per camera IP: if the newest listed alarm for this camera is
                        // younger than AlarmInerval seconds, the frame is dropped. With 30 s and a
                        // previous alarm 45 s old, processing goes on.
                        var oldAlarm = ConfigSetViewModel.Instance.AlarmsList.Where(a => a.Camera.Equals(camera.Ip)).OrderByDescending(a => a.Time).FirstOrDefault();
                        if (oldAlarm != null && DateTime.Now.Subtract(Convert.ToDateTime(oldAlarm.Time)).TotalSeconds < ConfigSetViewModel.Instance.AlarmInerval)
                        {
                           return;
                        }
                        warning.Camera = camera.Ip;
                        var time = DateTime.Now;
                        // The type comes from this host's ChnInfo entry with the same chnId, not
                        // from the frame. With no match, AlarmType stays unset and the file name
                        // starts with an empty part.
                        foreach (var item in SocketHostDict[websocket].ChnInfo)
                        {
                            if (item.chnId.Equals(alarm.chnId))
                            {
                                warning.AlarmType = item.alarmType;
                                warning.AlarmDesc = AlarmType.GetDescription(item.alarmType);   //alarm.JSON序列化无用                                
                            }
                        }
                        picName = ToFileName(string.Format("{0}_{1}_{2}.jpg", warning.AlarmType, camera.Ip, DateTime.Now.ToString("yyyyMMdd-HHmmssfff")));
                        // Only tag 1 saves the image and stores the alarm. Tags 2, 3 and 4 just
                        // show which kind of file arrived, and tag 0 does nothing.
                        switch (wsbinheader.tag)
                        {
                            case 1:
                                ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到图片: 实时/报警图片，jpg格式", (int)TipColor.Nodefine);
                                // The file is written under the relative alarm folder;
                                // FileMode.Create overwrites any existing file with the same name.
                                Stream stream = new FileStream("alarm/" + picName, FileMode.Create);
                                BinaryWriter writer = new BinaryWriter(stream);
                                byte[] jpg = new byte[3 + lenth - Marshal.SizeOf(wsbinheader) - 1 - lentAudio];  //jpg图片
                                jpg[0] = 0xff;
                                jpg[1] = 0xd8;
                                jpg[2] = 0xff;
                                Array.Copy(rtByte, Marshal.SizeOf(wsbinheader) + 1, jpg, 3, lenth - Marshal.SizeOf(wsbinheader) - 1 - lentAudio);
                                writer.Write(jpg);
                                writer.Close();
                                stream.Close();
                                warning.Image = PictureProcess.encodeBytesToBase64(jpg); //这里的图片时jpg格式，需要转化为原来报警中的图片为base64格式
                                warning.AiChanel = alarm.chnId;   //intell3传过来的通道号为3位数
                                warning.AiCode = SocketHostDict[websocket].Ip;   //alarm.JSON序列化无用  IP为"0.0.0.0"
                                // Seq holds the header's slice sequence number, and Time is the
                                // local receive time rather than the alarm's startTime.
                                warning.Seq = wsbinheader.slice_seq.ToString();
                                warning.Time = DateTime.Now.ToString();
                                warning.StartTime = alarm.startTime;
                                warning.StopTime = alarm.stopTime;
                                warning.AlarmGrade = alarm.alarmGrade.ToString();
                                warning.Count = alarm.peolpeCount;
                                warning.Picture = "alarm/" + picName;
                                warning.Message = JsonConvert.SerializeObject(alarm);   //alarm.JSON序列化时转成带5个\251\x的字符串
                                warning.Boxes = JsonConvert.SerializeObject(alarm.boxes);
                                warning.Steps = alarm.steps.ToString();
                                warning.Zones = JsonConvert.SerializeObject(alarm.zones);
                                warning.Lines = JsonConvert.SerializeObject(alarm.lines);
                                warning.ImageId = picName;
                                warning.CameraIp = warning.Camera;
                                warning.Type = "HIK";
                                logic.WriteRealAlarm(warning);      //写入数据库例，和复制图片分开
                                ConfigSetViewModel.Instance.AlarmsList.Add(warning);   //界面显示
                                break;
                            case 2:
                                ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到文件: 升级文件/模型文件/算法库", (int)TipColor.Nodefine);
                                break;
                            case 3:
                                ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到图片： 截图图片文件，jpg格式", (int)TipColor.Nodefine);
                                break;
                            case 4:
                                ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到音频文件：16k，单声道", (int)TipColor.Nodefine);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // All parse and lookup failures in this method end here; the frame is dropped
                // after the error is shown and logged.
                ConfigSetViewModel.Instance.ShownDataReciveMsg("接收到数据错误：[" + ex.Message + "]", (int)TipColor.Nodefine);
                LocalLog.LogError("解析返回的报警图片和信息", "接收到数据错误", ex.Message);
            }
        }
        #endregion
    }
}
