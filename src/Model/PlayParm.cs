/*
 * Holds per-view state for live playback through the CHCNetSDK: the target panel and camera, SDK
 * login and play handles (−1 or IntPtr.Zero meaning none), the data callback, and running and
 * playing flags.
 */
using System;
using System.Windows.Forms;
using HIK;
namespace AiVideoSystem.Model
{
	public class PlayParam
	{
		#region 播放用参数

		public Panel readPlay;
		public ViewModel.Camera camera;
		public int clear;

		public int m_lUserID = -1;
		public int m_lRealHandle = -1;
		public IntPtr m_ptrRealHandle = IntPtr.Zero;
		public CHCNetSDK.REALDATACALLBACK RealData = null;
		public string filename = string.Empty;

		public bool isRunning = false;
		public bool isPlaying = false;
		#endregion

		#region 音频参数
		public int m_VoiceTalkHandle = -1;
		#endregion
	}

	public class PlayList
	{
		public int m_lRealHandle = -1;
		public CHCNetSDK.REALDATACALLBACK RealData = null;
	}
}
