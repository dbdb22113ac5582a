/*
 * Static helpers over the Windows service manager and the services registry key: check whether a
 * service exists or is running, start one and wait for it, and set its start type.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;

namespace AiVideoSystem.DB
{
    /// <summary>
    /// Windows 服务管理
    /// </summary>
    static class WindowsService
    {
        /// <summary>
        /// 服务是否存在
        /// </summary>
        public static bool IsServiceIsExisted(string serviceName)
        {
            // Matches the name case-insensitively against every installed service.
            return ServiceController.GetServices().Any(s => s.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 服务是否已启动
        /// </summary>
        public static bool IsServiceStart(string serviceName)
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                return service.Status == ServiceControllerStatus.Running;
            }
        }

        /// <summary>
        /// 启动服务并等待其运行
        /// </summary>
        public static void StartService(string serviceName)
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                if (service.Status != ServiceControllerStatus.Running && service.Status != ServiceControllerStatus.StartPending)
                {
                    service.Start();
                }
                // Start is skipped when the service is already running or start-pending. In either
                // case the call waits up to 30 seconds, after which WaitForStatus throws a
                // TimeoutException.
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
            }
        }

        /// <summary>
        /// 修改启动类型：2 自动，3 手动，4 禁用
        /// </summary>
        public static void ChangeServiceStartType(int startType, string serviceName)
        {
            // Writes the Start value directly under HKLM, which needs write access. For a name
            // with no key, OpenSubKey returns null and SetValue then throws. Only the stored start
            // type changes; the running state is left as it is.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, true))
            {
                key.SetValue("Start", startType, RegistryValueKind.DWord);
            }
        }
    }
}
