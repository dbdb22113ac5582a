/*
 * Holds one WebSocket client connection to a camera's analysis host and sends text to it. Connect
 * builds the ws address from the camera's type, IP and host port, hooks up the event handlers,
 * opens the socket and waits up to about 12 s for a local endpoint. The Opened event sets
 * IsRunning, which SendData requires. DisConnect clears IsRunning and closes the socket. The
 * received, error and closed handlers only log and show messages.
 */
using AiVideoSystem.Model;
using Core.IO;
using System;
using System.Text;
using System.Threading;
using WebSocket4Net;

namespace AiVideoSystem.ViewModel
{
    /// <summary>
    /// 护帮专用
    /// </summary>
    class SendDataModel
    {
        private WebSocket webSocket;
        private Encoding gb2312 = Encoding.GetEncoding("gb2312");
        /// <summary>
        /// Set only by the Opened event and cleared by DisConnect. SendData refuses to send while
        /// it is false.
        /// </summary>
        public bool IsRunning = false;
        private string url = "";

        public bool Connect(Camera camera)
        {
            // Types YY and ZA connect to the /ws path. Every other type connects to the bare host
            // and port.
            if (camera.Type.Equals("YY") || camera.Type.Equals("ZA"))
                url = string.Format("ws://{0}:{1}/ws", camera.Ip, camera.HostPort);
            else
                url = string.Format("ws://{0}:{1}", camera.Ip, camera.HostPort);
            ConfigSetViewModel.Instance.ShownDataReciveMsg("连接分析主机：[" + url + "]", (int)MsgLevel.Normal);

            try
            {
                webSocket = new WebSocket(url);//连接服务器
                // The client sends a ping every 60000 ms to keep the connection alive.
                webSocket.AutoSendPingInterval = 60000;
                webSocket.Opened += new EventHandler(WebSocket4Net_Opened);//打开服务器
                webSocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(websocket_Error);
                webSocket.Closed += new EventHandler(websocket_Closed);//关闭服务器
                webSocket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(WebSocket4Net_Received);//接收数据
                webSocket.Open();
                int i = 0;
                // Open does not block, so this polls once a second for a local endpoint. Because
                // i++ compares the old value, the check succeeds on the 12th wait, about 12 s, and
                // the socket is then closed.
                while (webSocket.LocalEndPoint == null)
                {
                    Thread.Sleep(1000);
                    if (i++ > 10)
                    {
                        ConfigSetViewModel.Instance.ShownDataReciveMsg("未连接上服务器：[" + url + "]", (int)MsgLevel.Error);
                        LocalLog.LogDebug("连接服务端", "未连接上服务器", url);
                        webSocket.Close();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("连接分析主机", "新建连接出错:" + url, ex.Message);
                return false;
            }
            // A socket that is still Connecting counts as a success, so a true result does not
            // promise that Opened has fired or that SendData will work yet.
            if (webSocket == null)
                return false;
            if (webSocket.State == WebSocketState.Connecting || webSocket.State == WebSocketState.Open)
                return true;
            else
                return false;
        }

        public void DisConnect()
        {
            IsRunning = false;
            if (webSocket != null)
            {
                webSocket.Close();
            }
        }

        /// <summary>
        /// 从护帮发送数据方法
        /// </summary>
        /// <param name="data"></param>
        public bool SendData(string data)
        {
            // Returns false before the Opened event or after DisConnect, even when a socket object
            // exists.
            if (webSocket == null || !IsRunning)
            {
                return false;
            }
            else
            {
                webSocket.Send(data);
                return true;
            }
        }

        /// <summary>
        /// 打开数据回调响应方法
        /// </summary>
        private void WebSocket4Net_Opened(object sender, EventArgs e)
        {
            IsRunning = true;
        }

        /// <summary>
        /// Errors are only reported and logged here. No reconnect is tried, and IsRunning is not
        /// changed.
        /// </summary>
        private void websocket_Error(object sender,EventArgs e)
        {
            try
            {
                ConfigSetViewModel.Instance.ShownDataReciveMsg("WebSocket错误![" + url + "]", (int)MsgLevel.Error);
                LocalLog.LogDebug("数据发送服务", "WebSocket连接出错[" + e.ToString() + "]", url);
            }
            catch (Exception ex)
            {
                LocalLog.LogDebug("数据发送服务", "WebSocket错误[" + url + "]", ex.Message);
            }
        }

        /// <summary>
        /// Closing only reports and logs. IsRunning is not cleared here, so SendData still tries to
        /// send after a close from the host.
        /// </summary>
        private void websocket_Closed(object sender,EventArgs e)
        {
            try
            {
                ConfigSetViewModel.Instance.ShownDataReciveMsg("WebSocket关闭![" + url + "]", (int)MsgLevel.Error);
                LocalLog.LogDebug("数据发送服务", "WebSocket关闭", url);
            }
            catch (Exception ex)
            {
                LocalLog.LogDebug("数据发送服务", "WebSocket关闭错误[" + url + "]", ex.Message);
            }
        }

        private void WebSocket4Net_Received(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                WebSocket client = sender as WebSocket;
                // Messages are ignored when the sender is not a WebSocket or the connection has
                // closed.
                if (client == null || client.State == WebSocketState.Closed || client.LocalEndPoint == null)
                {
                    LocalLog.LogDebug("数据发送服务", "连接不存在或已断开", "返回");
                    return;
                }

                // Incoming text is only logged, cut to its first 100 characters, and not passed on
                // anywhere.
                LocalLog.LogDebug("数据发送服务", "接收到文本", e.Message.Length > 100 ? e.Message.Substring(0, 100) : e.Message);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("数据发送服务", "文本信息处理出错", ex.Message);
            }
        }
    }
}
