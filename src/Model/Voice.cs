/*
 * Speaks text aloud through a SpeechLib SpVoice on a background task. One static voice is created
 * on first use and reused by later calls.
 */
using System;
using System.Threading.Tasks;
using SpeechLib;

namespace AiVideoSystem.Model
{
    class Voice
    {
        public static SpeechLib.SpVoice voiceHandle;

        /// <summary>
        /// 语音播放文字
        /// </summary>
        /// <param name="txt"></param>
        public static void Speaking(string txt)
        {
            //处理语音未完成，又需要播报的情况
            var voiceThread = new Task(() =>
            {
                try
                {
                    if (voiceHandle == null)
                    {
                        voiceHandle = new SpVoice();
                    }
                    // Any exception from creating the voice or speaking is caught and dropped
                    // inside the task.
                    voiceHandle.Speak(txt,SpeechVoiceSpeakFlags.SVSFDefault);
                }
                catch (Exception)
                {
                }
            });
            // Start returns at once, so Speaking does not wait for speech to finish.
            voiceThread.Start();
        }

        public static void Speaking1(string saying)
        {
        }
    }
}
