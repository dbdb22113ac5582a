/*
 * Drives one camera through the device SDK. Each instance logs in lazily and reuses the stored
 * user id for previews, snapshots, PTZ moves, presets and voice talk. The SDK is initialized once
 * per process under a shared lock, while login and talk state belong to the instance. Every
 * started preview is recorded in ConfigSetViewModel.Instance.HandlePlayList, keyed by its
 * real-play handle, and camera.IsPlay mirrors whether any entry for this camera remains. Full
 * shutdown runs in order: previews first, then voice talk, then logout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AiVideoSystem.Model;
using Core.IO;
using HIK;

namespace AiVideoSystem.ViewModel
{
    /// <summary>
    /// 摄像机操作：经海康 SDK 预览、停止、抓图、云台、预置位和语音对讲。
    /// 每路预览的状态保存在 PlayParam 中，按预览句柄登记在 ConfigSetViewModel.HandlePlayList。
    /// </summary>
    public class CameraOperation
    {
        /// <summary>
        /// Shared by all instances so that only one thread at a time runs the SDK initialization
        /// check.
        /// </summary>
        private static readonly object Padlock = new object();
        /// <summary>
        /// Set only when NET_DVR_Init succeeds, so a failed init is tried again on the next Login.
        /// </summary>
        private static bool isSdkInit = false;
        private readonly Camera camera;
        /// <summary>
        /// -1 means not logged in. Login fills it and CameraStop resets it.
        /// </summary>
        private int userId = -1;
        /// <summary>
        /// -1 means no talk session. While it holds a handle, VoiceTalkStart will not open a second
        /// session.
        /// </summary>
        private int voiceTalkHandle = -1;

        public CameraOperation(Camera camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// 设备通道号，未配置时为 1
        /// </summary>
        private int Channel
        {
            get { return camera.Chanel > 0 ? camera.Chanel : 1; }
        }

        /// <summary>
        /// 登录设备，已登录时直接返回；失败返回 -1
        /// </summary>
        private int Login()
        {
            lock (Padlock)
            {
                if (!isSdkInit)
                {
                    isSdkInit = CHCNetSDK.NET_DVR_Init();
                }
            }
            // A stored id is reused, so the device is contacted only on the first call, after
            // CameraStop, or after a failed login.
            if (userId < 0)
            {
                CHCNetSDK.NET_DVR_DEVICEINFO_V30 info = new CHCNetSDK.NET_DVR_DEVICEINFO_V30();
                int port;
                // An empty or non-numeric Port leaves port at 0, which is passed to the SDK as is.
                int.TryParse(camera.Port, out port);
                // Login is attempted even if init failed. A failure stores -1, so the next call
                // tries again.
                userId = CHCNetSDK.NET_DVR_Login_V30(camera.Ip, port, camera.User, camera.Passwd, ref info);
                if (userId < 0)
                {
                    LocalLog.LogError("摄像机操作", "登录设备失败：Ip=" + camera.Ip, "错误码=" + CHCNetSDK.NET_DVR_GetLastError());
                }
            }
            return userId;
        }

        /// <summary>
        /// 本摄像机的所有预览
        /// </summary>
        private List<KeyValuePair<int, PlayParam>> Plays()
        {
            // Matches by reference to this Camera object, so previews started by any
            // CameraOperation wrapping the same object are included.
            return ConfigSetViewModel.Instance.HandlePlayList.Where(p => p.Value.camera == camera).ToList();
        }

        /// <summary>
        /// 在面板上预览，streamType：0 主码流，1 子码流
        /// </summary>
        public void CameraPlay(Panel panel, int streamType)
        {
            if (Login() < 0)
            {
                return;
            }
            PlayParam param = new PlayParam();
            param.readPlay = panel;
            param.camera = camera;
            param.clear = streamType;
            param.m_lUserID = userId;
            CHCNetSDK.NET_DVR_PREVIEWINFO preview = new CHCNetSDK.NET_DVR_PREVIEWINFO();
            preview.lChannel = Channel;
            preview.dwStreamType = (uint)streamType;
            preview.hPlayWnd = panel.Handle;
            preview.bBlocked = true;
            // Passes param.RealData as the stream callback with no user pointer; a negative handle
            // means failure.
            param.m_lRealHandle = CHCNetSDK.NET_DVR_RealPlay_V40(userId, ref preview, param.RealData, IntPtr.Zero);
            if (param.m_lRealHandle < 0)
            {
                LocalLog.LogError("摄像机操作", "预览失败：Ip=" + camera.Ip, "错误码=" + CHCNetSDK.NET_DVR_GetLastError());
                return;
            }
            param.isRunning = true;
            param.isPlaying = true;
            // Registered only once a valid handle exists, keyed by that handle; an existing entry
            // with the same handle is overwritten.
            ConfigSetViewModel.Instance.HandlePlayList[param.m_lRealHandle] = param;
            camera.IsPlay = true;
        }

        /// <summary>
        /// 停止本摄像机的所有预览和对讲，并退出登录
        /// </summary>
        public void CameraStop()
        {
            // Plays() returns a copied list, so StopPlay can remove entries from HandlePlayList
            // while this loop runs.
            foreach (var play in Plays())
            {
                StopPlay(play.Key);
            }
            // Talk is stopped before logging out of the session it was opened on.
            VoiceTalkStop();
            if (userId >= 0)
            {
                // The logout result is not checked; userId is reset either way, so the next call
                // logs in afresh.
                CHCNetSDK.NET_DVR_Logout(userId);
                userId = -1;
            }
        }

        /// <summary>
        /// 停止本摄像机在该面板上的预览
        /// </summary>
        public void CameraStop(Panel panel)
        {
            // Another camera's preview on the same panel is left running.
            foreach (var play in Plays().Where(p => p.Value.readPlay == panel))
            {
                StopPlay(play.Key);
            }
        }

        private void StopPlay(int realHandle)
        {
            if (!CHCNetSDK.NET_DVR_StopRealPlay(realHandle))
            {
                LocalLog.LogError("摄像机操作", "停止预览失败：Ip=" + camera.Ip, "错误码=" + CHCNetSDK.NET_DVR_GetLastError());
            }
            // The entry is removed even when the SDK fails to stop the preview; that failure is
            // only logged.
            ConfigSetViewModel.Instance.HandlePlayList.Remove(realHandle);
            // Recomputed after the removal: with previews on two panels, stopping one keeps IsPlay
            // true.
            camera.IsPlay = Plays().Count > 0;
        }

        /// <summary>
        /// 抓取 JPEG 图片到缓冲区，返回图片长度；失败返回 -1
        /// </summary>
        public int CameraCapturePictureEx(byte[] buffer, int size)
        {
            if (Login() < 0)
            {
                return -1;
            }
            CHCNetSDK.NET_DVR_JPEGPARA para = new CHCNetSDK.NET_DVR_JPEGPARA();
            uint length = 0;
            // buffer must hold at least size bytes. On success the SDK writes the JPEG into it and
            // reports the real byte count through length, which is returned.
            if (!CHCNetSDK.NET_DVR_CaptureJPEGPicture_NEW(userId, Channel, ref para, buffer, (uint)size, ref length))
            {
                LocalLog.LogError("摄像机操作", "抓图失败：Ip=" + camera.Ip, "错误码=" + CHCNetSDK.NET_DVR_GetLastError());
                return -1;
            }
            return (int)length;
        }

        /// <summary>
        /// 抓取 JPEG 图片保存到文件
        /// </summary>
        public bool CameraCapturePicture(string fileName)
        {
            if (Login() < 0)
            {
                return false;
            }
            CHCNetSDK.NET_DVR_JPEGPARA para = new CHCNetSDK.NET_DVR_JPEGPARA();
            // The SDK writes the file itself. JPEGPARA is passed with its size and quality fields
            // left at 0.
            bool ok = CHCNetSDK.NET_DVR_CaptureJPEGPicture(userId, Channel, ref para, fileName);
            if (!ok)
            {
                LocalLog.LogError("摄像机操作", "抓图保存失败：Ip=" + camera.Ip, "错误码=" + CHCNetSDK.NET_DVR_GetLastError());
            }
            return ok;
        }

        /// <summary>
        /// 转到预置位
        /// </summary>
        public bool CameraGotoPreSet(int preset)
        {
            if (Login() < 0)
            {
                return false;
            }
            bool ok = CHCNetSDK.NET_DVR_PTZPreset_Other(userId, Channel, CHCNetSDK.GOTO_PRESET, (uint)preset);
            if (!ok)
            {
                LocalLog.LogError("摄像机操作", "调用预置位失败：Ip=" + camera.Ip + " 预置位=" + preset, "错误码=" + CHCNetSDK.NET_DVR_GetLastError());
            }
            return ok;
        }

        /// <summary>
        /// 云台控制，action：0 开始，1 停止
        /// </summary>
        public bool CameraPTZControl(int command, int action, int speed)
        {
            // Like every public method here, this logs in first if needed, so PTZ commands work
            // without an open preview.
            if (Login() < 0)
            {
                return false;
            }
            bool ok = CHCNetSDK.NET_DVR_PTZControlWithSpeed_Other(userId, Channel, (uint)command, (uint)action, (uint)speed);
            if (!ok)
            {
                LocalLog.LogError("摄像机操作", "云台控制失败：Ip=" + camera.Ip + " 命令=" + command, "错误码=" + CHCNetSDK.NET_DVR_GetLastError());
            }
            return ok;
        }

        /// <summary>
        /// 开始语音对讲，voiceChannel 为语音通道序号（从 0 起）
        /// </summary>
        public void VoiceTalkStart(int voiceChannel)
        {
            // A running session is left untouched, so repeated starts do nothing.
            if (voiceTalkHandle >= 0 || Login() < 0)
            {
                return;
            }
            // The SDK numbers voice channels from 1, hence the +1: voiceChannel 0 opens channel 1.
            voiceTalkHandle = CHCNetSDK.NET_DVR_StartVoiceCom_V30(userId, (uint)(voiceChannel + 1), true, IntPtr.Zero, IntPtr.Zero);
            if (voiceTalkHandle < 0)
            {
                LocalLog.LogError("摄像机操作", "开始对讲失败：Ip=" + camera.Ip, "错误码=" + CHCNetSDK.NET_DVR_GetLastError());
            }
        }

        /// <summary>
        /// 停止语音对讲
        /// </summary>
        public void VoiceTalkStop()
        {
            if (voiceTalkHandle < 0)
            {
                return;
            }
            if (!CHCNetSDK.NET_DVR_StopVoiceCom(voiceTalkHandle))
            {
                LocalLog.LogError("摄像机操作", "停止对讲失败：Ip=" + camera.Ip, "错误码=" + CHCNetSDK.NET_DVR_GetLastError());
            }
            // Reset even when the stop call fails, so a later VoiceTalkStart can open a new
            // session.
            voiceTalkHandle = -1;
        }
    }
}
