/*
 * Holds audio format values as public fields, none of which is derived from another here.
 */
namespace AiVideoSystem.Model
{
    public class WaveFormat
    {
        public int SamplesPerSecond;
        public short BitsPerSample;
        public short Channels;
        public short BlockAlign;
        public int AverageBytesPerSecond;
    }
}
