/*
 * Enforces a single running instance of the WPF application and sends unhandled exceptions to the
 * local log. The constructor registers code-page encodings and subscribes the startup and exit
 * handlers. On startup, a mutex named after the current process name is created. If that mutex
 * already existed, a message box is shown and the process exits at once. Otherwise the app
 * domain's unhandled-exception event is routed to LocalLog.LogError.
 */
using System;
using System.Windows;
using Core.IO;
using AiVideoSystem;
using System.Threading;
using System.Text;

namespace AiVideoSystem
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created with initial ownership in App_Startup; this named mutex is what a second launch
        /// under the same process name detects.
        /// </summary>
        private Mutex mutex;
        public App()
        {
            // gb2312 等代码页编码需先注册，ConfigSetViewModel 的成员初始化时就会用到
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            this.Startup += new StartupEventHandler(App_Startup);
            this.Exit += new ExitEventHandler(App_Exit);
        }
        private void App_Startup(object sender, StartupEventArgs e)
        {
            
            bool ret;
            System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();
            // ret is true only when no mutex with this name existed yet, so a renamed executable
            // counts as a different instance.
            mutex = new Mutex(true, proc.ProcessName, out ret);//初始化Mutex对象，通过Mutex的标识判断实例是否存在
            if (ret)
            {
              
                AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionEventHandler;
            }
            else
            {
                MessageBox.Show("程序已经运行!");
                Environment.Exit(0);
            }
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
        }

        /// <summary>
        /// 当程序发生未处理异常时候，会调用这个函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                LocalLog.LogError("主程序", "捕获到异常", e.ExceptionObject.ToString());
            }
            catch (Exception ex)
            {
                // If the first log call throws, the log is retried with that failure's message
                // added; an exception from this second call is not caught here.
                LocalLog.LogError("主程序", "捕获异常出错:" + ex.Message, e.ExceptionObject.ToString());
            }
        }
    }

}
