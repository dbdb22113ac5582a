/*
 * Polls the local database for new people-count and car-plate records and posts a notice to the
 * upload server for each one. StartServer sets the shared IsUploading flag, checks the token when
 * auto upload is on, fetches the mine status once, and then starts a background loop. The loop
 * runs while IsUploading stays true, and StopServer clears that flag to end it.
 */
using AiVideoSystem.Logic;
using AiVideoSystem.Model;
using Core.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;

namespace AiVideoSystem.ViewModel
{
    /// <summary>
    /// 电子封条
    /// </summary>
    class ElectronicSeal
    {
        public void StartServer()
        {
            // The flag is raised before the token check. The worker loop uses it as its run
            // condition, and StopServer or the loop's error handler is what clears it.
            ConfigSetViewModel.Instance.IsUploading = true;
            if (ConfigSetViewModel.Instance.IsAutoUpload)
            {
                // The token is checked only when auto upload is on. A token shorter than 10
                // characters counts as not yet fetched, and the method returns before any thread
                // is started.
                if (ConfigSetViewModel.Instance.Token.Length < 10)
                {
                    System.Windows.MessageBox.Show("还没有取到电子封条认证码，请到参数配置中进行刷新！");
                    ConfigSetViewModel.Instance.ShownUploadMsg("还没有取到认证码，请到参数配置中进行刷新！", 100);
                    return;
                }
            }
            // This call runs on the caller's thread before the worker starts, so an HTTP or JSON
            // error here goes to the caller and no polling begins.
            ConfigSetViewModel.Instance.MineStatus = HTTPModel.GetMineStatus();

            ThreadStart threadstart = new ThreadStart(() =>
            {
                try
                {
                    AiLogic aibll = new AiLogic();
                    // These hold the highest record id seen so far and are passed to each query.
                    // For example, if a batch has ids 5, 7 and 6, maxPeople ends at 7 and the next
                    // query passes 7.
                    int maxPeople = 0;
                    int maxCar = 0;
                    while (ConfigSetViewModel.Instance.IsUploading)
                    {
                        List<PeopleCount> peoplecounts = aibll.GetNewPeopleCount(maxPeople);
                        if (peoplecounts != null && peoplecounts.Count > 0)
                        {
                            foreach (PeopleCount peoplecount in peoplecounts)
                            {
                                if (peoplecount.Id > maxPeople)
                                {
                                    maxPeople = peoplecount.Id;
                                }
                                HTTPModel.PostPerson();
                            }
                        }

                        List<CarPlate> carplates = aibll.GetNewCarPlate(maxCar);
                        if (carplates != null && carplates.Count > 0)
                        {
                            foreach (CarPlate carplate in carplates)
                            {
                                if (carplate.Id > maxCar)
                                {
                                    maxCar = carplate.Id;
                                }
                                HTTPModel.PostTruck();
                            }
                        }
                        // Thread.Sleep takes milliseconds, so QueryInerval sets the pause between
                        // polls in ms.
                        Thread.Sleep(ConfigSetViewModel.Instance.QueryInerval);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the loop for good. The flag is cleared and the message is
                    // updated so the UI shows the service as stopped.
                    LocalLog.LogError("电子封条服务", "电子封条搜索", ex.Message);
                    //上传线程已结束，状态和消息随之改为停止
                    ConfigSetViewModel.Instance.IsUploading = false;
                    ConfigSetViewModel.Instance.ShownUploadMsg("上传服务出错已停止：" + ex.Message, 100);
                }
            });
            Thread myThread = new Thread(threadstart);
            myThread.IsBackground = true;
            myThread.Start();
        }
        /// <summary>
        /// This only clears the flag, so the worker stops after its current sleep and pass end, not
        /// at once.
        /// </summary>
        public void StopServer()
        {
            ConfigSetViewModel.Instance.IsUploading = false;
        }
    }
}
