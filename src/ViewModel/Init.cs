/*
 * Starts the application's background services in a fixed order on a worker thread. InitSystem
 * sets the activation state, waits for the MySQL connection with limited retries, marks the system
 * running, and then starts the notice, receive and upload services and the camera heartbeat loop.
 * Most state lives in the shared ConfigSetViewModel instance, which every method here reads or
 * updates. The hold server has its own start and stop pair, which reads the RunDataSender app
 * setting.
 */
using AiVideoSystem.DB;
using AiVideoSystem.Logic;
using AiVideoSystem.Model;
using Core.IO;
using Core.Register;
using SharpCapture;
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows;

namespace AiVideoSystem.ViewModel
{
    sealed class Init
    {
        static System.Media.SoundPlayer player = new System.Media.SoundPlayer();

        /// <summary>
        /// 初始化系统
        /// </summary>
        public static void InitSystem()
        {
            // Everything runs on a background thread so the caller returns at once. An exception
            // stops the remaining steps and is only logged.
            ThreadStart threadstart = new ThreadStart(() =>
            {
                try
                {
                    // Kept false until the database answers, so the rest of the app can see that
                    // setup is not done.
                    ConfigSetViewModel.Instance.IsRunning = false;
                    // With RegisterType "2", a machine code is read and registration is queried.
                    // Any other value leaves the system not activated.
                    if (ConfigSetViewModel.Instance.RegisterType == "2")
                    {
                        string msg;
                        ConfigSetViewModel.Instance.MachineCode = Register.GetMachineCode(out msg);
                        LocalLog.LogDebug("取机器码失败", "机器码＝" + ConfigSetViewModel.Instance.MachineCode, "msg=" + msg);
                        //排除主板取不到机器码情况
                        if (msg.Contains("无法获取主板参数"))
                        {
                            ConfigSetViewModel.Instance.IsActivated = true;
                        }
                        else
                        {

                            // StartCheckRegist is started only when the query did not activate the
                            // system.
                            ConfigSetViewModel.Instance.QueryRegist();
                            if (!ConfigSetViewModel.Instance.IsActivated)
                            {
                                ConfigSetViewModel.Instance.StartCheckRegist();
                            }
                        }
                    }
                    else
                    {
                        ConfigSetViewModel.Instance.IsActivated = false;
                    }


                    int i = 0;
                    //连取10失败；
                    InitSQL.InitMySQL();

                    // The connection is checked once, and then again after each failed attempt
                    // plus a 1.5 s wait. After the 11th failed attempt (about 16.5 s in all) it
                    // returns, leaving IsRunning false and starting none of the services below.
                    while (!AiVideoSystem.DB.DataModel.IsConnection())
                    {
                        i++;
                        Thread.Sleep(1500);
                        ConfigSetViewModel.Instance.ShownMsg = "数据库错误请检查！尝试第" + i.ToString() + "次连接";
                        if (i > 10)
                        {
                            ConfigSetViewModel.Instance.ShownDataSendMsg("数据库连接失败!", 100);
                            return;
                        }
                    }
                    ConfigSetViewModel.Instance.IsRunning = true;
                    StartNoticeServer();

                    Thread.Sleep(500);
                    //初始化线程
                    switch (ConfigSetViewModel.Instance.ProgramType.ToLower())
                    {
                            
                        case "client":
                            break;
                        case "server":
                            break;
                        case "hold":
                            break;
                    }
                    // These run only after a successful connection. StartServer and
                    // StartUploadServer return quickly, while CheckCameraStatus starts its own
                    // endless thread.
                    StartServer();
                    StartUploadServer();
                    CheckCameraStatus();
                    ConfigSetViewModel.Instance.StartClock();
                }
                catch (Exception e)
                {
                    LocalLog.LogError("初始化", "捕获到Exception", e.Message);
                }
            });
            Thread myThread = new Thread(threadstart);
            myThread.IsBackground = true;
            myThread.Start();
        }
        /// <summary>
        /// 启动发送服务
        /// </summary>
        public static void StartServer()
        {
            // The setting must exist and contain "true" in any case, so "True" or "TRUE" both
            // start the receive service.
            if (ConfigurationManager.AppSettings["RunDataRecive"] != null
&& ConfigurationManager.AppSettings["RunDataRecive"].ToLower().Contains("true"))
            {
                ConfigSetViewModel.Instance.DataReciveServer.ReciveStart();
                ConfigSetViewModel.Instance.ShownDataSendMsg("发送服务已经启动...", 100);
            }
        }
        /// <summary>
        /// 启动通知服务：新的报警、煤量、测距记录发给订阅的客户端
        /// </summary>
        public static void StartNoticeServer()
        {
            // QueryAndSend runs on the calling thread, while the coal and laser listeners each get
            // a background thread that does not keep the process alive.
            DataServiceModel server = ConfigSetViewModel.Instance.DataSenderServer;
            server.QueryAndSend();
            new Thread(() => server.ListeningCoalDetection()) { IsBackground = true }.Start();
            new Thread(() => server.ListeningLaserDetection()) { IsBackground = true }.Start();
        }
        /// <summary>
        /// 启动侦听服务
        /// </summary>
        public static void StartHoldServer()
        {
            if (ConfigurationManager.AppSettings["RunDataSender"] != null
              && ConfigurationManager.AppSettings["RunDataSender"].ToLower().Contains("true"))
            {
                LocalLog.LogDebug("系统初始化", "初始化启动服务", "护帮分析设备个数：" + ConfigSetViewModel.Instance.HoldAnalysesList.Count.ToString());
                // HoldStart is called before the listener opens on LocalPort. StopHoldServer calls
                // the same two in reverse order.
                ConfigSetViewModel.Instance.DataSenderServer.HoldStart();
                ConfigSetViewModel.Instance.DataSenderServer.Start(ConfigSetViewModel.Instance.LocalPort);
                ConfigSetViewModel.Instance.ShownDataReciveMsg("侦听服务已经启动...", 100);
            }
        }
        /// <summary>
        /// 停止侦听
        /// </summary>
        public static void StopHoldServer()
        {
            ConfigSetViewModel.Instance.DataSenderServer.HoldStop();
            ConfigSetViewModel.Instance.DataSenderServer.Stop();
            ConfigSetViewModel.Instance.ShownDataReciveMsg("侦听服务已经停止！", 100);
        }
        /// <summary>
        /// 启动上传服务
        /// </summary>
        public static void StartUploadServer()
        {
            // With auto upload off, nothing is started and only the status message is set.
            if (ConfigSetViewModel.Instance.IsAutoUpload)
            {
                ConfigSetViewModel.Instance.DataElectronicServer.StartServer();
                ConfigSetViewModel.Instance.ShownUploadMsg("上传服务已经启动...", 100);
            }
            else
                ConfigSetViewModel.Instance.ShownUploadMsg("上传服务未开启！", 100);
        }
        /// <summary>
        /// 检查摄像机状态（心跳），定时更新状态
        /// </summary>
        public static void CheckCameraStatus()
        {
            ThreadStart threadstart = new ThreadStart(() =>
            {
                int GCCount = 0;
                string threadCountFile = @"./log/_thread.txt";
                while (true)
                {
                    try
                    {
                        // The cleanup runs only on a pass that falls within the minute 00:00, and
                        // it is called with 30.
                        if (DateTime.Now.Hour == 0 && DateTime.Now.Minute == 0 && ConfigSetViewModel.Instance.IsAutoClean)
                        {
                            AiLogic.CleanData(30);
                        }
                        foreach (Camera c in ConfigSetViewModel.Instance.CameraList)
                        {
                            // Only cameras marked Valid or DisConnect are pinged. Cameras in any
                            // other status are left as they are.
                            if (c.Status == (int)CameraStatus.Valid || c.Status == (int)CameraStatus.DisConnect)
                            {
                                c.IsOnline = AiVideoSystem.Model.Communication.IsPing(c.Ip);
                                if (c.IsOnline == true)
                                {
                                    // A camera coming back from DisConnect returns to Valid, and
                                    // if it was playing, IsReplay is set so playback can restart.
                                    if (c.Status == (int)CameraStatus.DisConnect)
                                    {
                                        c.Status = (int)CameraStatus.Valid;
                                        if (c.IsPlay)
                                        {
                                            c.IsReplay = true;
                                        }
                                    }
                                }
                                else { c.Status = (int)CameraStatus.DisConnect; }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("摄像头状态检测", "清理数据或检测摄像头出错", ex.Message);
                    }
                    // The one-minute wait sits outside the try, so a failing pass still waits
                    // before the next one.
                    System.Threading.Thread.Sleep(60000);
                    // The post-increment compares the old value. The collect runs on the pass
                    // where GCCount was 120, which is the 121st pass (about 121 minutes), and then
                    // the count starts again from 0.
                    if (GCCount++ >= 120)  //2个小时
                    {
                        GC.Collect();
                        GCCount = 0;
                    }
                }
            });
            Thread myThread = new Thread(threadstart);
            myThread.IsBackground = true;
            myThread.Start();
        }

        /// <summary>
        /// 重启向服务
        /// </summary>
        public static void Restart()
        {
            ThreadStart threadstart = new ThreadStart(() =>
            {
            });
            Thread myThread = new Thread(threadstart);
            myThread.IsBackground = true;
            myThread.Start();
        }
    }
}
