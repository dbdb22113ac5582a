// 替身：Core.IO 日志库。每次调用写一行（时间、级别、三段文字）到当前目录 log/ 下的日志文件。
using System;
using System.IO;

namespace Core.IO
{
    public static class LocalLog
    {
        private static readonly object Padlock = new object();

        public static void LogDebug(string title, string message, string detail) { Write("DEBUG", title, message, detail); }

        public static void LogInfo(string title, string message, string detail) { Write("INFO", title, message, detail); }

        public static void LogError(string title, string message, string detail) { Write("ERROR", title, message, detail); }

        private static void Write(string level, string title, string message, string detail)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} | {3} | {4}", DateTime.Now, level, title, message, detail);
            try
            {
                lock (Padlock)
                {
                    string dir = Path.Combine(Environment.CurrentDirectory, "log");
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
