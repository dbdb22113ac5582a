/*
 * Converts between strings and GB2312 bytes through one shared encoding instance, and formats byte
 * arrays as hex text.
 */
using System.Text;

namespace AiVideoSystem.Common
{
    class StringConvert
    {
        /// <summary>
        /// string转字节码数组
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        private static System.Text.Encoding gb2312 = System.Text.Encoding.GetEncoding("gb2312");
        public static byte[] StringToBytes(string src)
        {
            // Characters that GB2312 cannot represent are replaced by the encoding's fallback
            // character instead of throwing.
            return gb2312.GetBytes(src);
        }

        /// <summary>
        /// 字节码转字符串
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string BytesToString(byte[] src)
        {
            return gb2312.GetString(src);
        }
        public static string HexToString(byte[] src)
        {
            string returnStr = string.Empty;
            foreach (byte item in src)
            {
                // Two uppercase hex digits per byte with no separator, so {0x0A, 0xFF} gives
                // "0AFF"; an empty array gives the empty string.
                returnStr += item.ToString("X2");
            }
         
            return returnStr;
        }
    }
}
