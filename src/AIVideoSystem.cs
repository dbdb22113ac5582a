/*
 * Holds small enums for message-box buttons and message events, a COM binding to the SAPI voice's
 * Speak call, and two header structs that describe one slice of a larger binary payload. That
 * payload is described by its total size, the slice's size and sequence number, a timestamp, a
 * channel byte and an alarm byte. The two header structs have the same fields in the same order,
 * so they marshal to the same layout.
 */
namespace AiVideoSystem{public enum CustomMessageBoxButton : int{OK = 0,YesNo = 2}public enum MessageEvents : int{None = 0,LogOff = 1,Close = 2,Active = 3,Disable = 4,Shutdown = 99}}
namespace SpeechLib {
    using System;
    using System.Reflection.Emit;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [TypeIdentifier("c866ca3a-32f7-11d2-9602-00c04f8ee628", "SpeechLib.SpeechVoiceSpeakFlags")]
    public enum SpeechVoiceSpeakFlags {
        SVSFDefault = 0,
        SVSFlagsAsync = 1,
        SVSFPurgeBeforeSpeak = 2,
        SVSFIsFilename = 4,
        SVSFIsXML = 8,
        SVSFIsNotXML = 16,
        SVSFPersistXML = 32,
        SVSFNLPSpeakPunc = 64,
        SVSFParseSapi = 128,
        SVSFParseSsml = 256,
        SVSFParseAutodetect = 0,
        SVSFNLPMask = 64,
        /// <summary>
        /// 384 is SVSFParseSapi (128) plus SVSFParseSsml (256).
        /// </summary>
        SVSFParseMask = 384,
        /// <summary>
        /// 511 is 0x1FF, covering every defined flag bit.
        /// </summary>
        SVSFVoiceMask = 511,
        /// <summary>
        /// -512 is the bitwise complement of 511, which sets every bit above the defined flags.
        /// </summary>
        SVSFUnusedFlags = -512,
    }

    [TypeIdentifier]
    [Guid("269316D8-57BD-11D2-9EEE-00C04F797396")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface ISpeechVoice {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        int Speak([In, MarshalAs(UnmanagedType.BStr)] string Text, [In, Optional, DefaultParameterValue(SpeechVoiceSpeakFlags.SVSFDefault)] SpeechVoiceSpeakFlags Flags);
    }

    /// <summary>
    /// Through CoClass, writing new SpVoice() creates a SpVoiceClass object and hands it back
    /// through this interface.
    /// </summary>
    [Guid("269316D8-57BD-11D2-9EEE-00C04F797396")]
    [CoClass(typeof(SpVoiceClass))]
    [ComImport()]
    public interface SpVoice : ISpeechVoice {
    }

    [Guid("96749377-3391-11D2-9EE3-00C04F797396")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class SpVoiceClass {
    }
}
namespace AiVideoSystem.Model {
    using System;
    using System.Runtime.InteropServices;

    public struct WsBinHeader {
        // Fields
        public short tag;
        public int total_size;
        public int slice_size;
        public int slice_seq;
        public long ts;
        /// <summary>
        /// With default sequential layout, tag is padded to 4 bytes and ts starts at offset 16, so
        /// these 62 inline bytes end at 86 and the header marshals to 88 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x3e, ArraySubType=UnmanagedType.I1)]
        public byte[] reserved;
        public byte chn;
        public byte alarm_extern;
    }
    public struct AiHTWsBinHeader {
        // Fields
        public short tag;
        public int total_size;
        public int slice_size;
        public int slice_seq;
        public long ts;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x3e, ArraySubType=UnmanagedType.I1)]
        public byte[] reserved;
        public byte chn;
        public byte alarm_extern;
    }
}
