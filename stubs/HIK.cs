// 替身：海康设备网络 SDK（CHCNetSDK）。本机没有设备：各调用按“设备无应答”返回，
// 登录失败（-1），其余返回 false 或 -1，错误码为连接失败。
using System;

namespace HIK
{
    public class CHCNetSDK
    {
        public const uint GOTO_PRESET = 39;
        /// <summary>
        /// 连接设备失败
        /// </summary>
        public const uint NET_DVR_NETWORK_FAIL_CONNECT = 7;

        public delegate void REALDATACALLBACK(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr pUser);

        public struct NET_DVR_DEVICEINFO_V30
        {
            public byte byChanNum;
            public byte byStartChan;
        }

        public struct NET_DVR_PREVIEWINFO
        {
            public int lChannel;
            public uint dwStreamType;
            public IntPtr hPlayWnd;
            public bool bBlocked;
        }

        public struct NET_DVR_JPEGPARA
        {
            public ushort wPicSize;
            public ushort wPicQuality;
        }

        public static bool NET_DVR_Init() { return true; }

        /// <summary>
        /// Always 7, whatever failed, whereas the real SDK reports the error of the last failing
        /// call.
        /// </summary>
        public static uint NET_DVR_GetLastError() { return NET_DVR_NETWORK_FAIL_CONNECT; }

        /// <summary>
        /// Always -1 for any address or credentials; the real SDK returns an id of 0 or more once a
        /// device accepts the login.
        /// </summary>
        public static int NET_DVR_Login_V30(string sDVRIP, int wDVRPort, string sUserName, string sPassword, ref NET_DVR_DEVICEINFO_V30 lpDeviceInfo) { return -1; }

        public static bool NET_DVR_Logout(int lUserID) { return false; }

        public static int NET_DVR_RealPlay_V40(int lUserID, ref NET_DVR_PREVIEWINFO lpPreviewInfo, REALDATACALLBACK fRealDataCallBack, IntPtr pUser) { return -1; }

        public static bool NET_DVR_StopRealPlay(int lRealHandle) { return false; }

        public static bool NET_DVR_CaptureJPEGPicture(int lUserID, int lChannel, ref NET_DVR_JPEGPARA lpJpegPara, string sPicFileName) { return false; }

        public static bool NET_DVR_CaptureJPEGPicture_NEW(int lUserID, int lChannel, ref NET_DVR_JPEGPARA lpJpegPara, byte[] sJpegPicBuffer, uint dwPicSize, ref uint lpSizeReturned) { return false; }

        public static bool NET_DVR_PTZPreset_Other(int lUserID, int lChannel, uint dwPTZPresetCmd, uint dwPresetIndex) { return false; }

        public static bool NET_DVR_PTZControlWithSpeed_Other(int lUserID, int lChannel, uint dwPTZCommand, uint dwStop, uint dwSpeed) { return false; }

        public static int NET_DVR_StartVoiceCom_V30(int lUserID, uint dwVoiceChan, bool bNeedCBNoEncData, IntPtr fVoiceDataCallBack, IntPtr pUser) { return -1; }

        public static bool NET_DVR_StopVoiceCom(int lVoiceComHandle) { return false; }
    }
}
