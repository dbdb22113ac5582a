/*
 * Prepares a bundled MySQL server under the current directory when the configured database server
 * is this machine. It writes the install path into my.ini, then either starts the existing mysql
 * service or, when the service is absent, installs it, sets its start type and starts it.
 */
using System.IO;
using System.ServiceProcess;
using System.Net.NetworkInformation;
using System;
using AiVideoSystem.ViewModel;
using Core.IO;

namespace AiVideoSystem.DB
{
    static class InitSQL
    {
        // 路径加引号（外层引号由 cmd /C 去掉），安装目录含空格时命令不被拆开
        private static string installCommand = "\"\"" + System.Environment.CurrentDirectory + "/mysql/bin/mysqld.exe\" install\"";       
        /// <summary>
        /// Both static paths are fixed from Environment.CurrentDirectory when InitSQL is first
        /// used, so a later change of working directory does not affect them.
        /// </summary>
        private static string configPath = System.Environment.CurrentDirectory + "/mysql/bin/my.ini";
        //配置mysql
        public static void InitMySQL()
        {   
            try
            {
                //使用本地数据库
                if (File.Exists(configPath)&&(ConfigSetViewModel.Instance.DBServer.ToLower() == "localhost" || ConfigSetViewModel.Instance.DBServer.ToLower() == "127.0.0.1" || ConfigSetViewModel.Instance.DBServer.ToLower() == "."))
                {
                    string text = File.ReadAllText(configPath);
                    // Replaces the %MySQLInstallURL% token with the current directory; once no
                    // token remains, later runs rewrite the same text.
                    File.WriteAllText(configPath, text.Replace("%MySQLInstallURL%", System.Environment.CurrentDirectory));
                    if (WindowsService.IsServiceIsExisted("mysql"))
                    {
                        if (!WindowsService.IsServiceStart("mysql"))
                        {
                            WindowsService.StartService("mysql");
                        }
                    }
                    else
                    {
                        // Installs the service from the bundled mysqld.exe, then has
                        // WindowsService set its start type to 2 and start it, in that order.
                        DosCommand.Execute(installCommand);
                        WindowsService.ChangeServiceStartType(2, "mysql");
                        WindowsService.StartService("mysql");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null DBServer, is only logged; the caller gets no
                // result to check.
                LocalLog.LogError("初始化Mysql", "捕获到Exception", ex.Message);
            }
        }
    }
}
