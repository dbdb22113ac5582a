/*
 * Wraps a string as one unmasked WebSocket text frame: the UTF-8 bytes go after a header whose
 * length field takes the 7-bit, 16-bit or 64-bit form depending on payload size.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AiVideoSystem.Common
{
    class JsonAnalysis
    {
        public static byte[] JSON2ByteArray(string msg)
        {
            byte[] returnByte = null;
            byte[] jsonBytes = UTF8Encoding.UTF8.GetBytes(msg);
            // Payloads of up to 125 bytes put the length in the second byte; for example, 5 bytes
            // give 0x81 0x05 followed by the payload.
            if (jsonBytes.Length < 126)
            {
                returnByte = new byte[jsonBytes.Length + 2];
                // << binds tighter than |, so this is 0x81: the final-frame bit plus the text
                // opcode.
                returnByte[0] = 0x1 | 1 << 7;
                returnByte[1] = (byte)jsonBytes.Length;
                Buffer.BlockCopy(jsonBytes, 0, returnByte, 2, jsonBytes.Length);
            }
            else if (jsonBytes.Length <= 65535)
            {
                returnByte = new byte[jsonBytes.Length + 4];
                returnByte[0] = 0x1 | 1 << 7;
                // 126 (0x7E) signals a 16-bit big-endian length, so a 200-byte payload gives 0x81
                // 0x7E 0x00 0xC8.
                returnByte[1] = 0x7E;
                returnByte[2] = (byte)(jsonBytes.Length >> 8 & 0xff);
                returnByte[3] = (byte)(jsonBytes.Length & 0xff);
                Buffer.BlockCopy(jsonBytes, 0, returnByte, 4, jsonBytes.Length);
            }
            else
            {
                //超过 65535 字节时长度占 8 字节（高位在前）
                returnByte = new byte[jsonBytes.Length + 10];
                returnByte[0] = 0x1 | 1 << 7;
                returnByte[1] = 0x7F;
                for (int i = 0; i < 8; i++)
                {
                    returnByte[2 + i] = (byte)((long)jsonBytes.Length >> (56 - 8 * i) & 0xff);
                }
                Buffer.BlockCopy(jsonBytes, 0, returnByte, 10, jsonBytes.Length);
            }
            return returnByte;
        }
    }
}
