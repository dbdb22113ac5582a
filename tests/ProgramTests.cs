/*
 * Covers the parts that need no database: Communication sends a UDP frame to a local listener, and
 * a Camera with no device behind its address must report failure through Player. JsonAnalysis
 * frames a long JSON text, and StringAnalysis splits a stream URL.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AiVideoSystem.Common;
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using Xunit;

namespace AiVideoSystem.Tests
{
    /// <summary>
    /// 不经数据库的作业：网络命令、摄像机操作的出错路径、地址解析
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void UdpCommandDeliversTheFrame()
        {
            // Port 0 lets the system choose a free loopback port, which is read back below. The
            // 5000 ms timeout makes Receive throw rather than hang if nothing arrives.
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = 5000;
                int port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
                byte[] frame = { 0xff, 0x80, 50, 0, 0xff };

                Communication.UdpCommand("127.0.0.1", port, frame);

                IPEndPoint from = null;
                // The bytes must arrive exactly as sent, in a single datagram.
                Assert.Equal(frame, listener.Receive(ref from));
            }
        }

        [Fact]
        public void CameraOperationsFailWhenTheDeviceDoesNotAnswer()
        {
            Camera camera = new Camera { Ip = "127.0.0.1", Port = "8000", User = "admin" };

            Assert.False(camera.Player.CameraPTZControl(21, 0, 4));
            Assert.False(camera.Player.CameraGotoPreSet(1));
            // Capture reports failure as -1 rather than false.
            Assert.Equal(-1, camera.Player.CameraCapturePictureEx(new byte[16], 16));
        }

        [Fact]
        public void JsonLongerThan65535BytesGetsAnEightByteLength()
        {
            string json = "{\"a\":\"" + new string('x', 70000) + "\"}";

            byte[] frame = JsonAnalysis.JSON2ByteArray(json);

            // Following the WebSocket framing standard, 0x81 marks a final text frame and 0x7F
            // says the length follows in eight big-endian bytes. 0x011178 = 70008: the 6 leading
            // characters, 70000 x and the 2 closing ones.
            Assert.Equal(new byte[] { 0x81, 0x7F, 0, 0, 0, 0, 0, 0x01, 0x11, 0x78 }, frame.Take(10));
            // No mask bytes follow, so the payload starts at byte 10 as plain UTF-8.
            Assert.Equal(json, System.Text.Encoding.UTF8.GetString(frame, 10, frame.Length - 10));
        }

        [Fact]
        public void StreamUrlIsSplitIntoAddressAndCredentials()
        {
            string ip, user, passwd;
            int port;

            StringAnalysis.AnalysisUrl("rtsp://admin:pa:ss@10.1.2.3:554/live", out ip, out user, out passwd, out port);
            // The password keeps its colon, so the credentials are split at their first colon. The
            // port is expected as 8000, not the 554 in the URL.
            Assert.Equal(("10.1.2.3", "admin", "pa:ss", 8000), (ip, user, passwd, port));

            StringAnalysis.AnalysisUrl("rtsp://10.1.2.4", out ip, out user, out passwd, out port);
            // Without credentials, user and password come back empty; the port is not checked
            // here.
            Assert.Equal(("10.1.2.4", "", ""), (ip, user, passwd));
        }
    }
}
