/*
 * Loads the application's appSettings into the shared ConfigSetViewModel.Instance and writes them
 * back. ConfigSetInit fills each property from its key or from a built-in default, then raises
 * intervals below their minimums and pads the video lists. It then parses the numbered HoldCamera
 * and Hold JSON entries into camera, position and per-host channel collections, and finally picks
 * head, tail and alarm cameras from CameraList after the AiLogic calls. ConfigSetSave writes the
 * same properties back into the executable's config file, replacing each key. It uses
 * LastHoldCount and LastCameraCount, recorded by ConfigSetInit, to delete numbered keys beyond the
 * current counts, so a load must come before a save. The two private helpers convert lists to and
 * from "~"-separated strings for the VideoList and BeltVideoList keys.
 */
using Core.IO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace AiVideoSystem.Model
{
    /// <summary>
    /// Holds no state of its own: every value is read from or written to
    /// ConfigSetViewModel.Instance and the appSettings section.
    /// </summary>
    internal static class SetParam
    {
        /// <summary>
        /// 配置初始化
        /// </summary>
        public static void ConfigSetInit()
        {
            // Each line follows one pattern: an absent key (null) gives the literal default, and a
            // present key is converted to the property's type. The lines from here through
            // ChartYAxisWidth sit outside any try, so a present but non-numeric or non-boolean
            // value makes Convert throw out of ConfigSetInit before any later setting is read.
            ViewModel.ConfigSetViewModel.Instance.Title = ConfigurationManager.AppSettings["Title"] == null ? "AI智能管理平台客户端" : ConfigurationManager.AppSettings["Title"].ToString();
            ViewModel.ConfigSetViewModel.Instance.SubTitle1 = ConfigurationManager.AppSettings["Title1"] == null ? "子标题一" : ConfigurationManager.AppSettings["Title1"].ToString();
            // Only the page name comes from the config. A StartMenu of "VideoView" or an absent
            // key both give "/View/VideoView.xaml".
            ViewModel.ConfigSetViewModel.Instance.Menu = "/View/" + (ConfigurationManager.AppSettings["StartMenu"] == null ? "VideoView" : ConfigurationManager.AppSettings["StartMenu"].ToString()) + ".xaml";
            // The value is upper-cased here, so "rtsp" in the file is stored as "RTSP". This lets
            // the switch further down compare it against upper-case labels.
            ViewModel.ConfigSetViewModel.Instance.PlayMode = ConfigurationManager.AppSettings["PlayMode"] == null ? "AUTO" : ConfigurationManager.AppSettings["PlayMode"].ToString().ToUpper();
            ViewModel.ConfigSetViewModel.Instance.ProgramType = ConfigurationManager.AppSettings["Type"] == null ? "Client" : ConfigurationManager.AppSettings["Type"].ToString();
            ViewModel.ConfigSetViewModel.Instance.DetectType   = ConfigurationManager.AppSettings["DetectType"] == null ? "Device" : ConfigurationManager.AppSettings["DetectType"].ToString();
            // Numeric keys go through Convert.ToInt32, which throws FormatException on text such
            // as "abc" and OverflowException beyond the Int32 range.
            ViewModel.ConfigSetViewModel.Instance.LocalPort = ConfigurationManager.AppSettings["LocalPort"] == null ? 8218 : Convert.ToInt32(ConfigurationManager.AppSettings["LocalPort"].ToString());
            ViewModel.ConfigSetViewModel.Instance.HoldCount = ConfigurationManager.AppSettings["HoldCount"] == null ? 40 : Convert.ToInt32(ConfigurationManager.AppSettings["HoldCount"].ToString());
            ViewModel.ConfigSetViewModel.Instance.ReservePosition = ConfigurationManager.AppSettings["ReserveHold"] == null ? 5 : Convert.ToInt32(ConfigurationManager.AppSettings["ReserveHold"].ToString());
            ViewModel.ConfigSetViewModel.Instance.HoldCameraCount = ConfigurationManager.AppSettings["HoldCameraCount"] == null ? 0 : Convert.ToInt32(ConfigurationManager.AppSettings["HoldCameraCount"].ToString());
            // The config key is spelled "WorkDirction", and ConfigSetSave writes that same
            // spelling back.
            ViewModel.ConfigSetViewModel.Instance.WorkDirection = ConfigurationManager.AppSettings["WorkDirction"] == null ? 1 : Convert.ToInt32(ConfigurationManager.AppSettings["WorkDirction"].ToString()); ;
            // Convert.ToBoolean accepts "True" and "False" in any letter case; any other text,
            // such as "1", throws.
            ViewModel.ConfigSetViewModel.Instance.IsCheckBack = ConfigurationManager.AppSettings["IsCheckBack"] == null ? true : Convert.ToBoolean(ConfigurationManager.AppSettings["IsCheckBack"].ToString());
            ViewModel.ConfigSetViewModel.Instance.IsAutoClean = ConfigurationManager.AppSettings["IsAutoClean"] == null ? true : Convert.ToBoolean(ConfigurationManager.AppSettings["IsAutoClean"].ToString());
            // The text is parsed as a double with the current culture and then narrowed to float.
            // ConfigSetSave writes it back with the same culture, so "0.6" round-trips on a
            // machine whose decimal separator is a dot.
            ViewModel.ConfigSetViewModel.Instance.Threshold = ConfigurationManager.AppSettings["Threshold"] == null ? 0.6f : Convert.ToSingle(Convert.ToDouble(ConfigurationManager.AppSettings["Threshold"].ToString()));
            ViewModel.ConfigSetViewModel.Instance.AlarmConfirmTime = ConfigurationManager.AppSettings["AlarmConfirmTime"] == null ? 10 : Convert.ToInt32(ConfigurationManager.AppSettings["AlarmConfirmTime"].ToString());
            ViewModel.ConfigSetViewModel.Instance.AlarmLeaveTime = ConfigurationManager.AppSettings["AlarmLeaveTime"] == null ? 10 : Convert.ToInt32(ConfigurationManager.AppSettings["AlarmLeaveTime"].ToString());
            ViewModel.ConfigSetViewModel.Instance.LogLevel = ConfigurationManager.AppSettings["LogLevel"] == null ? 0 : Convert.ToInt32(ConfigurationManager.AppSettings["LogLevel"].ToString());
            ViewModel.ConfigSetViewModel.Instance.IsAutoUpload = ConfigurationManager.AppSettings["IsAutoUpload"] == null ? false : Convert.ToBoolean(ConfigurationManager.AppSettings["IsAutoUpload"].ToString());
            ViewModel.ConfigSetViewModel.Instance.IsSaveSample = ConfigurationManager.AppSettings["SaveSample"] == null ? false : Convert.ToBoolean(ConfigurationManager.AppSettings["SaveSample"].ToString());
            ViewModel.ConfigSetViewModel.Instance.IsUseVoice   = ConfigurationManager.AppSettings["IsVoice"] == null ? false : Convert.ToBoolean(ConfigurationManager.AppSettings["IsVoice"].ToString());
            ViewModel.ConfigSetViewModel.Instance.UploadServer = ConfigurationManager.AppSettings["UploadServer"] == null ? "0.0.0.0" : ConfigurationManager.AppSettings["UploadServer"].ToString();
            ViewModel.ConfigSetViewModel.Instance.UploadPort = ConfigurationManager.AppSettings["UploadPort"] == null ? "80" : ConfigurationManager.AppSettings["UploadPort"].ToString();
            ViewModel.ConfigSetViewModel.Instance.UploadUser = ConfigurationManager.AppSettings["UploadUser"] == null ? "**矿" : ConfigurationManager.AppSettings["UploadUser"].ToString();
            ViewModel.ConfigSetViewModel.Instance.UploadPasswd = ConfigurationManager.AppSettings["UploadPasswd"] == null ? "<UPLOAD_PASSWORD>" : ConfigurationManager.AppSettings["UploadPasswd"].ToString();
            ViewModel.ConfigSetViewModel.Instance.UploadMethod = ConfigurationManager.AppSettings["UploadMethod"] == null ? "HTTP" : ConfigurationManager.AppSettings["UploadMethod"].ToString();
            ViewModel.ConfigSetViewModel.Instance.UploadKey = ConfigurationManager.AppSettings["UploadKey"] == null ? "" : ConfigurationManager.AppSettings["UploadKey"].ToString();
            ViewModel.ConfigSetViewModel.Instance.QueryInerval = ConfigurationManager.AppSettings["QueryInerval"] == null ? 1000 : Convert.ToInt32(ConfigurationManager.AppSettings["QueryInerval"].ToString());
            ViewModel.ConfigSetViewModel.Instance.LocationType = ConfigurationManager.AppSettings["LocationType"] == null ? "Preset" : ConfigurationManager.AppSettings["LocationType"].ToString();
            ViewModel.ConfigSetViewModel.Instance.HoldPreset = ConfigurationManager.AppSettings["HoldPreset"] == null ? 1 : Convert.ToInt32(ConfigurationManager.AppSettings["HoldPreset"].ToString());
            ViewModel.ConfigSetViewModel.Instance.IdlePreset = ConfigurationManager.AppSettings["IdlePreset"] == null ? 1 : Convert.ToInt32(ConfigurationManager.AppSettings["IdlePreset"].ToString());
            ViewModel.ConfigSetViewModel.Instance.IsAutoPreset = ConfigurationManager.AppSettings["AutoPreset"] == null ? false : Convert.ToBoolean(ConfigurationManager.AppSettings["AutoPreset"].ToString());
            ViewModel.ConfigSetViewModel.Instance.SealInerval = ConfigurationManager.AppSettings["SealInerval"] == null ? 60000 : Convert.ToInt32(ConfigurationManager.AppSettings["SealInerval"].ToString());
            ViewModel.ConfigSetViewModel.Instance.Inerval = ConfigurationManager.AppSettings["Inerval"] == null ? 1000 : Convert.ToInt32(ConfigurationManager.AppSettings["Inerval"].ToString());
            ViewModel.ConfigSetViewModel.Instance.AlarmInerval = ConfigurationManager.AppSettings["AlarmInerval"] == null ? 30 : Convert.ToInt32(ConfigurationManager.AppSettings["AlarmInerval"].ToString());
            ViewModel.ConfigSetViewModel.Instance.VideoInterval = ConfigurationManager.AppSettings["VideoInterval"] == null ? 2 : Convert.ToInt32(ConfigurationManager.AppSettings["VideoInterval"].ToString());
            ViewModel.ConfigSetViewModel.Instance.VideoInterval1 = ConfigurationManager.AppSettings["VideoInterval1"] == null ? 30 : Convert.ToInt32(ConfigurationManager.AppSettings["VideoInterval1"].ToString());
            ViewModel.ConfigSetViewModel.Instance.VideoInterval2 = ConfigurationManager.AppSettings["VideoInterval2"] == null ? 30 : Convert.ToInt32(ConfigurationManager.AppSettings["VideoInterval2"].ToString());
            ViewModel.ConfigSetViewModel.Instance.HeadCameraIp = ConfigurationManager.AppSettings["HeadVideo"] == null ? "" : ConfigurationManager.AppSettings["HeadVideo"].ToString();
            ViewModel.ConfigSetViewModel.Instance.TailCameraIp = ConfigurationManager.AppSettings["TailVideo"] == null ? "" : ConfigurationManager.AppSettings["TailVideo"].ToString();
            ViewModel.ConfigSetViewModel.Instance.AlarmCameraIp = ConfigurationManager.AppSettings["AlarmVideo"] == null ? "" : ConfigurationManager.AppSettings["AlarmVideo"].ToString();
            ViewModel.ConfigSetViewModel.Instance.AllVideoCount = ConfigurationManager.AppSettings["VideoCount"] == null ? 128 : Convert.ToInt32(ConfigurationManager.AppSettings["VideoCount"].ToString());
            ViewModel.ConfigSetViewModel.Instance.CurrentVideoCount = ConfigurationManager.AppSettings["ScreenNum"] == null ? 1 : Convert.ToInt32(ConfigurationManager.AppSettings["ScreenNum"].ToString());
            // An absent VideoList key gives "", and splitting "" yields a single empty entry. The
            // list therefore starts with Count 1 before the padding below.
            ViewModel.ConfigSetViewModel.Instance.VideoList = TranslateString2List(ConfigurationManager.AppSettings["VideoList"] == null ? "" : ConfigurationManager.AppSettings["VideoList"].ToString());
            ViewModel.ConfigSetViewModel.Instance.BeltVideoList = TranslateString2List(ConfigurationManager.AppSettings["BeltVideoList"] == null ? "" : ConfigurationManager.AppSettings["BeltVideoList"].ToString());
            ViewModel.ConfigSetViewModel.Instance.StreamServer = ConfigurationManager.AppSettings["StreamServer"] == null ? "0.0.0.0" : ConfigurationManager.AppSettings["StreamServer"].ToString();
            ViewModel.ConfigSetViewModel.Instance.BlockMinWidth = ConfigurationManager.AppSettings["BlockMinWidth"] == null ? 150 : Convert.ToInt32(ConfigurationManager.AppSettings["BlockMinWidth"].ToString());
            ViewModel.ConfigSetViewModel.Instance.BlockMinHeight = ConfigurationManager.AppSettings["BlockMinHeight"] == null ? 100 : Convert.ToInt32(ConfigurationManager.AppSettings["BlockMinHeight"].ToString());
            ViewModel.ConfigSetViewModel.Instance.HatClothes = ConfigurationManager.AppSettings["HatClothes"] == null ? 2 : Convert.ToInt32(ConfigurationManager.AppSettings["HatClothes"].ToString());
            ViewModel.ConfigSetViewModel.Instance.TransPort = ConfigurationManager.AppSettings["TransPort"] == null ? 10002 : Convert.ToInt32(ConfigurationManager.AppSettings["TransPort"].ToString());
            // The property name continues on the next line; the statement is a single assignment
            // like the ones above.
            ViewModel.ConfigSetViewModel.Instance.
            ChartYAxisWidth = ConfigurationManager.AppSettings["ChartYAxisWidth"] == null ? 30 : Convert.ToInt32(ConfigurationManager.AppSettings["ChartYAxisWidth"].ToString());
            // These are lower bounds only. A configured 5 becomes 10, while 45 is kept.
            if (ViewModel.ConfigSetViewModel.Instance.VideoInterval1 < 10) { ViewModel.ConfigSetViewModel.Instance.VideoInterval1 = 10; }
            if (ViewModel.ConfigSetViewModel.Instance.VideoInterval2 < 10) { ViewModel.ConfigSetViewModel.Instance.VideoInterval2 = 10; }
            // This is integer division, so the remainder is dropped. With the defaults, 128 / 1
            // gives 128 pages; with VideoCount 128 and ScreenNum 9 it gives 14.
            ViewModel.ConfigSetViewModel.Instance.PageCount = ViewModel.ConfigSetViewModel.Instance.AllVideoCount / ViewModel.ConfigSetViewModel.Instance.CurrentVideoCount;
            int i;
            // The list is padded with "-1" until it has AllVideoCount entries. For example, "3~7"
            // with VideoCount 4 becomes ["3","7","-1","-1"]. A list that is already longer is left
            // at its length.
            if (ViewModel.ConfigSetViewModel.Instance.VideoList.Count < ViewModel.ConfigSetViewModel.Instance.AllVideoCount)
            {
                i = ViewModel.ConfigSetViewModel.Instance.VideoList.Count;
                for (; i < ViewModel.ConfigSetViewModel.Instance.AllVideoCount; i++)
                {
                    ViewModel.ConfigSetViewModel.Instance.VideoList.Add("-1");
                }
            }
            // BeltVideoList is padded the same way and to the same length as VideoList.
            if (ViewModel.ConfigSetViewModel.Instance.BeltVideoList.Count < ViewModel.ConfigSetViewModel.Instance.AllVideoCount)
            {
                i = ViewModel.ConfigSetViewModel.Instance.BeltVideoList.Count;
                for (; i < ViewModel.ConfigSetViewModel.Instance.AllVideoCount; i++)
                {
                    ViewModel.ConfigSetViewModel.Instance.BeltVideoList.Add("-1");
                }
            }
            // This applies the same kind of floor: QueryInerval is at least 1000 and SealInerval
            // at least 60000. A configured 500 becomes 1000.
            if (ViewModel.ConfigSetViewModel.Instance.QueryInerval < 1000) { ViewModel.ConfigSetViewModel.Instance.QueryInerval = 1000; }
            if (ViewModel.ConfigSetViewModel.Instance.SealInerval < 60000) { ViewModel.ConfigSetViewModel.Instance.SealInerval = 60000; }
            // These three collections are emptied so that a repeated call rebuilds them instead of
            // appending to the previous load.
            ViewModel.ConfigSetViewModel.Instance.HoldCameras.Clear();
            ViewModel.ConfigSetViewModel.Instance.CheckIndex.Clear();
            ViewModel.ConfigSetViewModel.Instance.ChnHoldDict.Clear();
            // Keys are read from HoldCamera1 through HoldCamera{HoldCameraCount}. An absent or
            // empty key is skipped entirely and adds nothing to HoldCameras.
            i = 1;
            for (; i <= ViewModel.ConfigSetViewModel.Instance.HoldCameraCount; i++)
            {
                string key = "HoldCamera" + i.ToString();
                string json = ConfigurationManager.AppSettings[key] == null ? "" : ConfigurationManager.AppSettings[key].ToString();
                // A fresh HoldAnalysis is built on every pass. It is only added to
                // HoldAnalysesList when this camera's HostIp has not been seen yet.
                Model.HoldAnalysis hold = new HoldAnalysis(); 
                if (json != null && json != "")
                {
                    try
                    {
                        var cam = Newtonsoft.Json.JsonConvert.DeserializeObject<ViewModel.Camera>(json);
                        // Only RTSP, SDK and ONVIF override the StreamType read from the camera's
                        // JSON. Any other mode, including the default "AUTO", keeps the per-camera
                        // value.
                        if (ViewModel.ConfigSetViewModel.Instance.PlayMode.Length > 0)
                        {
                            switch (ViewModel.ConfigSetViewModel.Instance.PlayMode.ToUpper())
                            {
                                case "RTSP":
                                case "SDK":
                                case "ONVIF":
                                    cam.StreamType = ViewModel.ConfigSetViewModel.Instance.PlayMode.ToUpper();
                                    break;
                                default:
                                    break;
                            }
                        }
                        // The camera is added before the channel maps are updated. If a later step
                        // in this block throws, the camera stays in HoldCameras and CheckIndex,
                        // and the catch only logs the error.
                        ViewModel.ConfigSetViewModel.Instance.HoldCameras.Add(cam);
                        // CheckIndex maps a camera code to its position in HoldCameras, which is
                        // what its users index, even when an earlier entry has been skipped. If a
                        // code repeats, the first position is kept.
                        if (!ViewModel.ConfigSetViewModel.Instance.CheckIndex.ContainsKey(cam.Code))
                        {
                            ViewModel.ConfigSetViewModel.Instance.CheckIndex.Add(cam.Code, ViewModel.ConfigSetViewModel.Instance.HoldCameras.Count - 1);
                        }
                        // ChnHoldDict groups cameras by host: HostIp maps to a dictionary from Chn
                        // to Code. For the first camera on a host, a new inner dictionary and a
                        // new HoldAnalysis are created with the same single channel.
                        if (!ViewModel.ConfigSetViewModel.Instance.ChnHoldDict.ContainsKey(cam.HostIp))
                        {
                            Dictionary<int, string> d = new Dictionary<int, string>();
                            d.Add(cam.Chn, cam.Code);
                            ViewModel.ConfigSetViewModel.Instance.ChnHoldDict.Add(cam.HostIp, d);
                            hold.Ip = cam.HostIp;
                            // HostPort is converted to an int here. A value that does not convert
                            // throws, which the catch logs after the ChnHoldDict entry has already
                            // been added.
                            hold.Port = Convert.ToInt32(cam.HostPort);
                            hold.Type = cam.Type;
                            hold.HoldDict.Add(cam.Chn, cam.Code);
                            ViewModel.ConfigSetViewModel.Instance.HoldAnalysesList.Add(hold);
                        }
                        else
                        {
                            // A later camera on a known host appends its channel. Dictionary.Add
                            // throws ArgumentException if that host already has the same Chn, and
                            // in that case the HoldAnalysis below is not updated.
                            ViewModel.ConfigSetViewModel.Instance.ChnHoldDict[cam.HostIp].Add(cam.Chn, cam.Code);
                            // Every HoldAnalysesList entry whose Ip matches receives the channel,
                            // which keeps each entry's HoldDict in step with ChnHoldDict.
                            foreach (var item in ViewModel.ConfigSetViewModel.Instance.HoldAnalysesList)
                            {
                                if (item.Ip.Equals(cam.HostIp))
                                {
                                    item.HoldDict.Add(cam.Chn, cam.Code);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure affects only this entry; the loop continues with the next
                        // HoldCamera key.
                        LocalLog.LogError("参数载入", "读取护帮摄像头信息错误", ex.Message);
                    }
                }
            }

            // The logged count is HoldCameras.Count. It can be lower than HoldCameraCount when
            // entries were empty or failed to parse.
            LocalLog.LogDebug("读取参数", "读取护帮摄像头信息", "一共读取[" + ViewModel.ConfigSetViewModel.Instance.HoldCameras.Count.ToString() + "]个");

            foreach (var item in ViewModel.ConfigSetViewModel.Instance.HoldAnalysesList)
            {
                // string.Join renders each channel pair as "[key, value]". A host with channels 1
                // and 2 logs as "[1, A],[2, B]".
                LocalLog.LogDebug("主机：" + item.Ip, "通道数量：" + item.HoldDict.Count.ToString(), string.Join(",", item.HoldDict));
            }
            // ConfigSetSave compares against this value to remove HoldCamera keys when the count
            // is later reduced.
            ViewModel.ConfigSetViewModel.Instance.LastCameraCount = ViewModel.ConfigSetViewModel.Instance.HoldCameraCount;
            ViewModel.ConfigSetViewModel.Instance.PositionCameras.Clear();
            i = 1;
            // Keys run from Hold1 to Hold{HoldCount}. A missing key becomes an empty string, which
            // reads as null. Entries that fail to parse are logged and kept as null too, so each
            // position keeps its slot and PositionCameras has HoldCount entries.
            for (; i <= ViewModel.ConfigSetViewModel.Instance.HoldCount; i++)
            {
                // Unlike the HoldCamera loop, this one adds an entry for every index, so
                // PositionCameras[i - 1] corresponds to key Hold{i}.
                string key = "Hold" + i.ToString();
                string json = ConfigurationManager.AppSettings[key] == null ? "" : ConfigurationManager.AppSettings[key].ToString();
                if (json != null)
                {
                    try
                    {
                        var pos = Newtonsoft.Json.JsonConvert.DeserializeObject<ViewModel.PositionCamera>(json);
                        ViewModel.ConfigSetViewModel.Instance.PositionCameras.Add(pos);
                    }
                    catch (Exception ex)
                    {
                        LocalLog.LogError("参数载入", "读取护帮信息错误", ex.Message);
                        // The null placeholder keeps later positions at their index. ConfigSetSave
                        // relies on this when it reads PositionCameras[i - 1] for every i up to
                        // HoldCount.
                        ViewModel.ConfigSetViewModel.Instance.PositionCameras.Add(null);
                    }
                }
            }
            LocalLog.LogDebug("读取参数", "读取护帮信息", "一共读取[" + ViewModel.ConfigSetViewModel.Instance.PositionCameras.Count.ToString() + "]个");
            // ConfigSetSave uses this to remove Hold keys above a smaller HoldCount.
            ViewModel.ConfigSetViewModel.Instance.LastHoldCount = ViewModel.ConfigSetViewModel.Instance.HoldCount;
            // The camera choices below read CameraList as it stands after GetCameras and GetHosts.
            // Any exception from these calls or from the choice logic is caught below and only
            // logged.
            Logic.AiLogic aiLogic = new Logic.AiLogic();
            try
            {
                aiLogic.GetCameras();
                aiLogic.GetHosts();
                if (ViewModel.ConfigSetViewModel.Instance.CameraList.Count > 0)
                {
                    // An empty HeadVideo setting falls back to the first camera's Ip. TailVideo
                    // falls back to the last camera's Ip, and AlarmVideo to the first. With
                    // cameras at A, B and C and all three settings empty, head and alarm become A
                    // and tail becomes C.
                    if (ViewModel.ConfigSetViewModel.Instance.HeadCameraIp.Length == 0)
                    {
                        ViewModel.ConfigSetViewModel.Instance.HeadCameraIp = ViewModel.ConfigSetViewModel.Instance.CameraList[0].Ip;
                    }
                    if (ViewModel.ConfigSetViewModel.Instance.TailCameraIp.Length == 0)
                    {
                        ViewModel.ConfigSetViewModel.Instance.TailCameraIp = ViewModel.ConfigSetViewModel.Instance.CameraList[ViewModel.ConfigSetViewModel.Instance.CameraList.Count - 1].Ip;
                    }
                    if (ViewModel.ConfigSetViewModel.Instance.AlarmCameraIp.Length == 0)
                    {
                        ViewModel.ConfigSetViewModel.Instance.AlarmCameraIp = ViewModel.ConfigSetViewModel.Instance.CameraList[0].Ip;
                    }
                    // Cameras are matched by Ip. If several share the same Ip, the last one in the
                    // list wins. If no camera matches, HeadCamera or TailCamera is not assigned
                    // here.
                    foreach (var item in ViewModel.ConfigSetViewModel.Instance.CameraList)
                    {
                        if (item.Ip.Equals(ViewModel.ConfigSetViewModel.Instance.HeadCameraIp))
                        {
                            ViewModel.ConfigSetViewModel.Instance.HeadCamera = item;
                        }
                        if (item.Ip.Equals(ViewModel.ConfigSetViewModel.Instance.TailCameraIp))
                        {
                            ViewModel.ConfigSetViewModel.Instance.TailCamera = item;
                        }
                    }
                }
                else
                {
                    // This runs only when CameraList is empty, so head, tail and alarm IPs keep
                    // their configured values, which may be empty.
                    ViewModel.ConfigSetViewModel.Instance.ShownDataReciveMsg("还没有输入摄像头信息", 100);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and ConfigSetInit returns normally, leaving the settings
                // loaded above in place.
                LocalLog.LogError("参数载入", "读取摄像头和分析主机错误", ex.Message);
            }
        }
        /// <summary>
        /// 保存配置
        /// </summary>
        public static void ConfigSetSave()
        {
            // The executable's config file is opened and written, so the next ConfigSetInit reads
            // the values saved here. Keys this method does not touch, such as StartMenu,
            // DetectType, IsCheckBack, ReserveHold, Inerval and HatClothes, keep whatever the file
            // already holds.
            string strAppLocation = Assembly.GetEntryAssembly().Location;
            //直接保存为程序的exe.config
            var config = ConfigurationManager.OpenExeConfiguration(strAppLocation);
            var appSettingSection = (AppSettingsSection)config.GetSection("appSettings");
            // Removing each key before adding it leaves a single entry holding the current value,
            // whether or not the key existed before.
            appSettingSection.Settings.Remove("Title");
            appSettingSection.Settings.Add("Title", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.Title));
            appSettingSection.Settings.Remove("Title1");
            appSettingSection.Settings.Add("Title1", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.SubTitle1));
            appSettingSection.Settings.Remove("PlayMode");
            appSettingSection.Settings.Add("PlayMode", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.PlayMode));
            appSettingSection.Settings.Remove("Type");
            appSettingSection.Settings.Add("Type", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.ProgramType));
            appSettingSection.Settings.Remove("LocalPort");
            appSettingSection.Settings.Add("LocalPort", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.LocalPort));
            appSettingSection.Settings.Remove("HoldCount");
            appSettingSection.Settings.Add("HoldCount", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.HoldCount));
            appSettingSection.Settings.Remove("HoldCameraCount");
            appSettingSection.Settings.Add("HoldCameraCount", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.HoldCameraCount));
            appSettingSection.Settings.Remove("WorkDirction");
            appSettingSection.Settings.Add("WorkDirction", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.WorkDirection));
            appSettingSection.Settings.Remove("LocationType");
            appSettingSection.Settings.Add("LocationType", ViewModel.ConfigSetViewModel.Instance.LocationType);
            appSettingSection.Settings.Remove("Threshold");
            appSettingSection.Settings.Add("Threshold", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.Threshold));
            appSettingSection.Settings.Remove("AlarmConfirmTime");
            appSettingSection.Settings.Add("AlarmConfirmTime", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.AlarmConfirmTime));
            appSettingSection.Settings.Remove("AlarmLeaveTime");
            appSettingSection.Settings.Add("AlarmLeaveTime", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.AlarmLeaveTime));
            appSettingSection.Settings.Remove("LogLevel");
            appSettingSection.Settings.Add("LogLevel", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.LogLevel));
            appSettingSection.Settings.Remove("IsAutoUpload");
            appSettingSection.Settings.Add("IsAutoUpload", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.IsAutoUpload));
            appSettingSection.Settings.Remove("IsAutoClean");
            appSettingSection.Settings.Add("IsAutoClean", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.IsAutoClean));
            appSettingSection.Settings.Remove("SaveSample");
            appSettingSection.Settings.Add("SaveSample", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.IsSaveSample));
            appSettingSection.Settings.Remove("IsVoice");
            appSettingSection.Settings.Add("IsVoice", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.IsUseVoice));
            appSettingSection.Settings.Remove("UploadServer");
            appSettingSection.Settings.Add("UploadServer", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.UploadServer));
            appSettingSection.Settings.Remove("UploadPort");
            appSettingSection.Settings.Add("UploadPort", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.UploadPort));
            appSettingSection.Settings.Remove("UploadUser");
            appSettingSection.Settings.Add("UploadUser", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.UploadUser));
            appSettingSection.Settings.Remove("UploadPasswd");
            appSettingSection.Settings.Add("UploadPasswd", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.UploadPasswd));
            appSettingSection.Settings.Remove("UploadMethod");
            appSettingSection.Settings.Add("UploadMethod", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.UploadMethod));
            appSettingSection.Settings.Remove("UploadKey");
            appSettingSection.Settings.Add("UploadKey", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.UploadKey));
            appSettingSection.Settings.Remove("QueryInerval");
            appSettingSection.Settings.Add("QueryInerval", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.QueryInerval));
            appSettingSection.Settings.Remove("SealInerval");
            appSettingSection.Settings.Add("SealInerval", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.SealInerval));
            appSettingSection.Settings.Remove("AutoPreset");
            appSettingSection.Settings.Add("AutoPreset", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.IsAutoPreset));
            appSettingSection.Settings.Remove("HoldPreset");
            appSettingSection.Settings.Add("HoldPreset", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.HoldPreset));
            appSettingSection.Settings.Remove("IdlePreset");
            appSettingSection.Settings.Add("IdlePreset", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.IdlePreset));
            appSettingSection.Settings.Remove("LastPosition");
            // LastPosition and MachineCode are written here but are not read by ConfigSetInit.
            appSettingSection.Settings.Add("LastPosition", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.CurrentPosition));
            appSettingSection.Settings.Remove("ScreenNum");
            appSettingSection.Settings.Add("ScreenNum", Convert.ToString(ViewModel.ConfigSetViewModel.Instance.CurrentVideoCount));
            appSettingSection.Settings.Remove("HeadVideo");
            // The saved IP may be the fallback ConfigSetInit picked from CameraList. Once saved,
            // it is read as an explicit setting on the next load.
            appSettingSection.Settings.Add("HeadVideo", ViewModel.ConfigSetViewModel.Instance.HeadCameraIp);
            appSettingSection.Settings.Remove("TailVideo");
            appSettingSection.Settings.Add("TailVideo", ViewModel.ConfigSetViewModel.Instance.TailCameraIp);
            appSettingSection.Settings.Remove("AlarmVideo");
            appSettingSection.Settings.Add("AlarmVideo", ViewModel.ConfigSetViewModel.Instance.AlarmCameraIp);
            appSettingSection.Settings.Remove("AlarmInerval");
            appSettingSection.Settings.Add("AlarmInerval", ViewModel.ConfigSetViewModel.Instance.AlarmInerval.ToString());
            appSettingSection.Settings.Remove("VideoInterval");
            appSettingSection.Settings.Add("VideoInterval", ViewModel.ConfigSetViewModel.Instance.VideoInterval.ToString());
            appSettingSection.Settings.Remove("VideoInterval1");
            appSettingSection.Settings.Add("VideoInterval1", ViewModel.ConfigSetViewModel.Instance.VideoInterval1.ToString());
            appSettingSection.Settings.Remove("VideoInterval2");
            appSettingSection.Settings.Add("VideoInterval2", ViewModel.ConfigSetViewModel.Instance.VideoInterval2.ToString());
            appSettingSection.Settings.Remove("VideoCount");
            appSettingSection.Settings.Add("VideoCount", ViewModel.ConfigSetViewModel.Instance.AllVideoCount.ToString());
            appSettingSection.Settings.Remove("VideoList");
            // The padded list is saved with its "-1" entries. With VideoCount 4, the saved text
            // is, for example, "3~7~-1~-1".
            appSettingSection.Settings.Add("VideoList", TranslateList2String(ViewModel.ConfigSetViewModel.Instance.VideoList));
            appSettingSection.Settings.Remove("BeltVideoList");
            appSettingSection.Settings.Add("BeltVideoList", TranslateList2String(ViewModel.ConfigSetViewModel.Instance.BeltVideoList));
            appSettingSection.Settings.Remove("StreamServer");
            appSettingSection.Settings.Add("StreamServer", ViewModel.ConfigSetViewModel.Instance.StreamServer);
            appSettingSection.Settings.Remove("BlockMinWidth");
            appSettingSection.Settings.Add("BlockMinWidth", ViewModel.ConfigSetViewModel.Instance.BlockMinWidth.ToString());
            appSettingSection.Settings.Remove("BlockMinHeight");
            appSettingSection.Settings.Add("BlockMinHeight", ViewModel.ConfigSetViewModel.Instance.BlockMinHeight.ToString());
            appSettingSection.Settings.Remove("TransPort");
            appSettingSection.Settings.Add("TransPort", ViewModel.ConfigSetViewModel.Instance.TransPort.ToString());
            appSettingSection.Settings.Remove("ChartYAxisWidth");
            appSettingSection.Settings.Add("ChartYAxisWidth", ViewModel.ConfigSetViewModel.Instance.ChartYAxisWidth.ToString());
            appSettingSection.Settings.Remove("MachineCode");
            appSettingSection.Settings.Add("MachineCode", ViewModel.ConfigSetViewModel.Instance.MachineCode);
            //保存摄像头信息
            for (int i = 1; i <= ViewModel.ConfigSetViewModel.Instance.HoldCount; i++)
            {
                string key = "Hold" + i.ToString();
                appSettingSection.Settings.Remove(key);
                // The precondition is that PositionCameras holds at least HoldCount entries,
                // otherwise the indexer throws. A null placeholder is serialized as "null", which
                // loads back as null and so keeps its slot.
                appSettingSection.Settings.Add(key, Newtonsoft.Json.JsonConvert.SerializeObject(ViewModel.ConfigSetViewModel.Instance.PositionCameras[i - 1]));
            }
            // Keys left from a larger earlier count are deleted. With LastHoldCount 40 and
            // HoldCount 30, Hold31 through Hold40 are removed.
            if (ViewModel.ConfigSetViewModel.Instance.LastHoldCount > ViewModel.ConfigSetViewModel.Instance.HoldCount)
            {
                for (int i = ViewModel.ConfigSetViewModel.Instance.HoldCount + 1; i <= ViewModel.ConfigSetViewModel.Instance.LastHoldCount; i++)
                {
                    string key = "Hold" + i.ToString();
                    appSettingSection.Settings.Remove(key);
                }
            }
            // Entries skipped at load leave HoldCameras shorter than HoldCameraCount; the keys past
            // its end are removed, so the next load reads the same list.
            for (int i = 1; i <= ViewModel.ConfigSetViewModel.Instance.HoldCameraCount; i++)
            {
                string key = "HoldCamera" + i.ToString();
                appSettingSection.Settings.Remove(key);
                if (i <= ViewModel.ConfigSetViewModel.Instance.HoldCameras.Count)
                {
                    // Index i - 1 in HoldCameras is written to key HoldCamera{i}, so cameras are
                    // renumbered from 1 in list order.
                    appSettingSection.Settings.Add(key, Newtonsoft.Json.JsonConvert.SerializeObject(ViewModel.ConfigSetViewModel.Instance.HoldCameras[i - 1]));
                }
            }
            // This works the same way as the Hold cleanup. With LastCameraCount 8 and
            // HoldCameraCount 6, HoldCamera7 and HoldCamera8 are removed.
            if (ViewModel.ConfigSetViewModel.Instance.LastCameraCount > ViewModel.ConfigSetViewModel.Instance.HoldCameraCount)
            {
                for (int i = ViewModel.ConfigSetViewModel.Instance.HoldCameraCount + 1; i <= ViewModel.ConfigSetViewModel.Instance.LastCameraCount; i++)
                {
                    string key = "HoldCamera" + i.ToString();
                    appSettingSection.Settings.Remove(key);
                }
            }
            // Without RefreshSection, ConfigurationManager.AppSettings would keep returning the
            // values cached before this save, so a following ConfigSetInit would not see them.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
        /// <summary>
        /// 把字符转成字符列表
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        static List<string> TranslateString2List(string text)
        {
            // The text is split on every "~". For example, "3~-1~7" gives ["3","-1","7"], "a~~b"
            // gives an empty middle entry, and "" gives one empty entry.
            string[] ret = Regex.Split(text, "~", RegexOptions.IgnoreCase);
            int i = 0;
            foreach (var item in ret)
            {
                ret[i] = item;
                i++;
            }
            // A new List is returned, so the caller can append padding without touching the array.
            return new List<string>(ret);
        }
        /// <summary>
        /// 把数组组合成字符串
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        static string TranslateList2String(List<string> list)
        {
            // This is the inverse of TranslateString2List. ["3","-1"] becomes "3~-1", and an empty
            // list becomes "". The round trip keeps the same entries as long as none of them
            // contains "~".
            string[] str = list.ToArray();
            return string.Join("~", str);
        }
    }
}
