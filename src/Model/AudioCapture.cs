/*
 * Wraps a native audio capture library through P/Invoke and starts microphone capture with fixed
 * settings. CollectAndSendAudio creates a native capture object, sets up the library's logging
 * environment, and then starts capture with a data callback held in a static field. AudioStop
 * later stops that same object through the shared static handle. Captured buffers arrive in
 * AudioPlay, which returns 0 without reading them.
 */
using AiVideoSystem.ViewModel;
using System;
using System.Runtime.InteropServices;

namespace AiVideoSystem.Model
{
    static class AudioCapture
    {
        /// <summary>
        /// Every entry point here is declared Cdecl, so each signature and its calling convention
        /// must match the native export exactly for the call to unwind the stack correctly.
        /// </summary>
        [DllImport("AudioCaptureWin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern System.IntPtr SDAudioCapture_New();

        [DllImport("AudioCaptureWin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDAudioCapture_Enviroment_Init(string outputPath, int outputLevel);

        [DllImport("AudioCaptureWin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDAudioCapture_Enviroment_Free();

        [DllImport("AudioCaptureWin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDAudioCapture_Stop(System.IntPtr pAudioCapture);

        [DllImport("AudioCaptureWin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SDAudioCapture_Start(System.IntPtr pAudioCapture, UInt32 nSampleRate, UInt32 nChannelNum, UInt32 nBitsPerSample, UInt32 nOutputByteNum, int eCapType, OutputCapturedData pfOutputCaptureData, OutputCapturedStatus pfOutputCapStatus, IntPtr pObject);

        public delegate int OutputCapturedStatus(int eStatus, System.IntPtr pObject);
        public delegate int OutputCapturedData(byte[] data, int nLen, IntPtr pObject);
        /// <summary>
        /// These are the values the native status callback can report as eStatus.
        /// CollectAndSendAudio passes null for that callback, so none of them is received there.
        /// </summary>
        private class AUDIO_CAPTURE_STATUS
        {
            public const int AUDIO_CAPTURE_STATUS_INIT = 0;
            public const int AUDIO_CAPTURE_STATUS_FAILED = 1;
            public const int AUDIO_CAPTURE_STATUS_NOMAL = 2;
            public const int AUDIO_CAPTURE_STATUS_NODATA = 3;
        };

        #region 注意的地方
        /*
		    播放流的采样率
			描述：设定采集和输出数据的采样率（输出和采集的采样率必须相同）。
			取值范围：8000,16000,22100,44100...
			sampleRate;
			播放流的声道个数
			描述：设定采集和输出数据的声道个数（输出和采集的声道个数必须相同）。
			取值范围：8位， 16位
			channelNum;
			是否设置日志
			描述：如果不初始化日志模块，则指定输出的日志级别为AUDIO_CAP_LOG_OUTPUT_LEVEL_NONE
			需要特别注意的是如果需要打印日志，请调用SDAudioCapture_Enviroment_Init()函数进行初始化
			如果没有初始化日志信息，即使初始化audioCap时，也设置了日志路径和日志等级，也不会生成日志输出
			取值范围：*/
        #endregion

        public static void CollectAndSendAudio(Camera camera)
        {
            // This delegate is handed to native code as the data callback. It is kept in a static
            // field so it is not collected while the capture still calls it.
            fOutputCaptureData = new OutputCapturedData(AudioPlay);
            m_Handle = SDAudioCapture_New();
            // Logging is set up after the object exists and before Start. The level 3 equals
            // AUDIO_CAP_LOG_OUTPUT_LEVEL_WARNING defined below.
            SDAudioCapture_Enviroment_Init("log\\", 3);
            // The format is fixed at 44100 Hz, 1 channel and 16-bit samples. Capture type 0 equals
            // AUDIO_SRC_MIC, and no status callback or context object is given.
            SDAudioCapture_Start(m_Handle, 44100, 1, 16, 16, 0, fOutputCaptureData, null, IntPtr.Zero);
        }

        public static void AudioStop()
        {
            // This stops the handle stored by CollectAndSendAudio. If that method has not run yet,
            // m_Handle still holds IntPtr.Zero.
            SDAudioCapture_Stop(m_Handle);
        }

        private static int AudioPlay(byte[] data, int nLen, IntPtr pObject)
        {
            return 0;
        }

        private class AUDIO_CAP_LOG_OUTPUT_LEVEL
        {
            public const int AUDIO_CAP_LOG_OUTPUT_LEVEL_DEBUG = 1;
            public const int AUDIO_CAP_LOG_OUTPUT_LEVEL_INFO = 2;
            public const int AUDIO_CAP_LOG_OUTPUT_LEVEL_WARNING = 3;
            public const int AUDIO_CAP_LOG_OUTPUT_LEVEL_ERROR = 4;
            public const int AUDIO_CAP_LOG_OUTPUT_LEVEL_ALARM = 5;
            public const int AUDIO_CAP_LOG_OUTPUT_LEVEL_FATAL = 6;
            public const int AUDIO_CAP_LOG_OUTPUT_LEVEL_NONE = 7;
        };

        private class AUDIO_CAPTURE_SRC_TYPE
        {
            public const int AUDIO_SRC_MIC = 0;           /// 采集麦克风
            public const int AUDIO_SRC_RENDER = 1;         /// 采集扬声器，如果没有找到扬声器则采集麦克风
            public const int AUDIO_SRC_MIX = 2;           /// 混音之音和麦克风
        };

        /// <summary>
        /// CollectAndSendAudio and AudioStop share this handle. A second call to
        /// CollectAndSendAudio overwrites it with a new native object.
        /// </summary>
        static System.IntPtr m_Handle = default(System.IntPtr);
        static OutputCapturedData fOutputCaptureData;
    }
}
