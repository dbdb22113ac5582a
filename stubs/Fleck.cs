// 替身：Fleck WebSocket 服务端库。基于 TcpListener 与 System.Net.WebSockets 的小型可用实现，只收发文本帧。
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Fleck
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error
    }

    public static class FleckLog
    {
        /// <summary>
        /// Nothing reads Level in this stub, so setting it changes no output; Fleck uses it to
        /// filter its log messages.
        /// </summary>
        public static LogLevel Level = LogLevel.Info;
    }

    public class WebSocketConnectionInfo
    {
        public string ClientIpAddress { get; internal set; }
    }

    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<string> OnMessage { get; set; }
        WebSocketConnectionInfo ConnectionInfo { get; }
        Task Send(string message);
        void Close();
    }

    public class WebSocketServer : IDisposable
    {
        private readonly TcpListener listener;

        /// <summary>
        /// location 形如 ws://0.0.0.0:端口
        /// </summary>
        public WebSocketServer(string location)
        {
            Uri uri = new Uri(location);
            listener = new TcpListener(IPAddress.Parse(uri.Host), uri.Port);
        }

        public void Start(Action<IWebSocketConnection> config)
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    WebSocketConnection connection = new WebSocketConnection(client);
                    config(connection);
                    _ = connection.RunAsync();
                }
            });
        }

        /// <summary>
        /// 停止侦听；已建立的连接不受影响
        /// </summary>
        public void Dispose()
        {
            listener.Stop();
        }
    }

    internal class WebSocketConnection : IWebSocketConnection
    {
        private readonly TcpClient client;
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        private WebSocket socket;

        public WebSocketConnection(TcpClient client)
        {
            this.client = client;
            IPEndPoint remote = (IPEndPoint)client.Client.RemoteEndPoint;
            ConnectionInfo = new WebSocketConnectionInfo { ClientIpAddress = remote.Address.MapToIPv4().ToString() };
            OnOpen = () => { };
            OnClose = () => { };
            OnMessage = x => { };
        }

        public Action OnOpen { get; set; }
        public Action OnClose { get; set; }
        public Action<string> OnMessage { get; set; }
        public WebSocketConnectionInfo ConnectionInfo { get; private set; }

        public async Task RunAsync()
        {
            NetworkStream stream = client.GetStream();
            // Errors in the handshake or the receive loop are swallowed and simply end the
            // connection. Fleck reports them through OnError, which this interface lacks.
            try
            {
                if (!await HandshakeAsync(stream))
                {
                    client.Close();
                    return;
                }
                socket = WebSocket.CreateFromStream(stream, true, null, TimeSpan.FromSeconds(30));
                OnOpen();
                byte[] buffer = new byte[8192];
                MemoryStream message = new MemoryStream();
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        // Binary messages are buffered and then dropped; Fleck passes them to
                        // OnBinary, which is absent here.
                        if (result.MessageType == WebSocketMessageType.Text)
                        {
                            OnMessage(Encoding.UTF8.GetString(message.ToArray()));
                        }
                        message.SetLength(0);
                    }
                }
            }
            catch (Exception)
            {
            }
            client.Close();
            if (socket != null)
            {
                OnClose();
            }
        }

        /// <summary>
        /// 读取 HTTP 升级请求并以 101 应答
        /// </summary>
        private static async Task<bool> HandshakeAsync(NetworkStream stream)
        {
            StringBuilder request = new StringBuilder();
            byte[] one = new byte[1];
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                if (await stream.ReadAsync(one, 0, 1) == 0 || request.Length > 16384)
                {
                    return false;
                }
                request.Append((char)one[0]);
            }
            string key = null;
            foreach (string line in request.ToString().Split("\r\n"))
            {
                if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                {
                    key = line.Substring(line.IndexOf(':') + 1).Trim();
                }
            }
            if (key == null)
            {
                return false;
            }
            string accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            await stream.WriteAsync(response, 0, response.Length);
            return true;
        }

        public async Task Send(string message)
        {
            if (socket == null || socket.State != WebSocketState.Open)
            {
                return;
            }
            await sendLock.WaitAsync();
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception)
            {
            }
            finally
            {
                sendLock.Release();
            }
        }

        public void Close()
        {
            if (socket != null && socket.State == WebSocketState.Open)
            {
                _ = CloseAfterSendsAsync();
            }
            else
            {
                client.Close();
            }
        }

        /// <summary>
        /// 等此前的发送完成后再发关闭帧
        /// </summary>
        private async Task CloseAfterSendsAsync()
        {
            await sendLock.WaitAsync();
            try
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
            }
            catch (Exception)
            {
            }
            finally
            {
                sendLock.Release();
            }
        }
    }
}
