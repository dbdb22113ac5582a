/*
 * Runs a command line through cmd.exe /C in a hidden window and returns what it wrote to standard
 * output. The output is read to its end first, and the optional wait in seconds only limits
 * WaitForExit after that read.
 */
using System;
using System.Diagnostics;

namespace AiVideoSystem.DB
{
    class DosCommand
    {
        /// <summary>   
        /// 执行DOS命令，返回DOS命令的输出   
        /// </summary>   
        /// <param name="dosCommand">dos命令</param>   
        /// <returns>返回DOS命令的输出</returns>   
        public static string Execute(string dosCommand)
        {
            return Execute(dosCommand, 0);
        }

        /// <summary>   
        /// 执行DOS命令，返回DOS命令的输出   
        /// </summary>   
        /// <param name="command">dos命令</param>   
        /// <param name="seconds">等待命令执行的时间（单位：秒），   
        /// 如果设定为0，则无限等待</param>   
        /// <returns>返回DOS命令的输出</returns>   
        public static string Execute(string command, int seconds)
        {
            string output = ""; //输出字符串   
            // A null or empty command returns the empty string without starting anything.
            if (command != null && !command.Equals(""))
            {
                Process process = new Process();//创建进程对象   
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "cmd.exe";//设定需要执行的命令   
                startInfo.Arguments = "/C " + command;//“/C”表示执行完命令后马上退出   
                startInfo.UseShellExecute = false;//不使用系统外壳程序启动   
                startInfo.RedirectStandardInput = false;//不重定向输入   
                // Only standard output is captured; standard error is not redirected and never
                // appears in the result.
                startInfo.RedirectStandardOutput = true; //重定向输出   
                startInfo.CreateNoWindow = true;//不创建窗口   
                process.StartInfo = startInfo;
                try
                {
                    if (process.Start())//开始进程   
                    {
                        output = process.StandardOutput.ReadToEnd();//先读取进程的输出，输出多于管道缓冲时进程才不会阻塞   
                        if (seconds == 0)
                        {
                            process.WaitForExit();//这里无限等待进程结束   
                        }
                        else
                        {
                            // If the timeout elapses, the process keeps running; Close below only
                            // releases this Process object's resources.
                            process.WaitForExit(seconds * 1000); //等待进程结束，等待时间为指定的秒数   
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Any exception from Start or the read is swallowed, so the caller gets the
                    // empty string if the failure came before ReadToEnd returned.
                    if (process != null)
                        process.Close();
                }
            }
            return output;
        }
    }
}
