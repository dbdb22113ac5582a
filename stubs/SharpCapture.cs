// 替身：SharpCapture 音频采集库（麦克风）。本机没有麦克风：采集器启动后不产生任何音频数据。
using SharpCapture.Interface;

namespace SharpCapture.Interface
{
    public delegate void AudioDataCapturedEventHandler(byte[] audioData);

    public interface IMicrophoneCapture
    {
        event AudioDataCapturedEventHandler AudioDataCaptured;
        void Start();
        void Stop();
    }
}

namespace SharpCapture
{
    public static class KeyMgr
    {
        public static void SetKey(string key)
        {
        }
    }

    public static class CaptureFactory
    {
        public static IMicrophoneCapture GetMicrophoneCapture(int deviceIndex)
        {
            return new SilentMicrophone();
        }

        private class SilentMicrophone : IMicrophoneCapture
        {
#pragma warning disable CS0067
            public event AudioDataCapturedEventHandler AudioDataCaptured;
#pragma warning restore CS0067

            public void Start()
            {
            }

            public void Stop()
            {
            }
        }
    }
}
