/*
 * Checks whether a device answers an ICMP echo and sends one UDP datagram to a device. The two
 * helpers share no state, so they can be called in any order.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Core.IO;

namespace AiVideoSystem.Model
{
    /// <summary>
    /// 网络通讯：Ping 检测和 UDP 命令
    /// </summary>
    public static class Communication
    {
        /// <summary>
        /// ICMP 检测设备是否在线
        /// </summary>
        public static bool IsPing(string ip)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // Waits at most 1000 ms. A timeout or an unreachable host gives a status other
                    // than Success, so false. A thrown error, such as an unresolvable name, is
                    // logged below and also gives false.
                    return ping.Send(ip, 1000).Status == IPStatus.Success;
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("网络通讯", "Ping出错：" + ip, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 发送 UDP 命令
        /// </summary>
        public static void UdpCommand(string ip, int port, byte[] data)
        {
            using (UdpClient client = new UdpClient())
            {
                // Unlike IsPing, socket errors are not caught here and reach the caller.
                client.Send(data, data.Length, ip, port);
            }
        }
    }
}
