/*
 * Encrypts and decrypts strings with DES in two separate schemes. EncryptDES and DecryptDES fit
 * the key to eight characters, use the Keys array as the IV and carry the ciphertext as Base64;
 * both return their input unchanged when any step throws. The private helpers form the second
 * scheme. There the key and IV are the first eight characters of the key's lowercase MD5 hex, the
 * ciphertext is uppercase hex, and fanzhuan reverses the text before Encrypt and after DecryptTxt,
 * so the two mirror each other. Two more helpers shift each character code by four in either
 * direction.
 */
using System;
using System.Linq;
using System.Text;

namespace AiVideoSystem.Common.Encryp
{
    public class EncryptUtil
    {
        //默认密钥向量
        private static byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// DES加密算法
        /// </summary>
        /// <param name="encryptString"></param>
        /// <param name="encryptKey"></param>
        /// <returns></returns>
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            string result;
            try
            {
                // Keys longer than eight characters are cut to their first eight, and shorter ones
                // are left-padded with '0', so "abc" becomes "00000abc". A null key throws here
                // and ends in the catch.
                encryptKey = encryptKey.Length > 8 ? encryptKey.Substring(0, 8) : encryptKey.PadLeft(8, '0');

                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey).Take(8).ToArray();//DES 密钥为 8 字节，多字节字符的密钥只取前 8 字节
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                System.Security.Cryptography.DESCryptoServiceProvider dCSP = new System.Security.Cryptography.DESCryptoServiceProvider();
                System.IO.MemoryStream mStream = new System.IO.MemoryStream();
                System.Security.Cryptography.CryptoStream cStream = new System.Security.Cryptography.CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), System.Security.Cryptography.CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                // DES in its default CBC mode pads to whole 8-byte blocks. For example, 5 UTF-8
                // bytes of plaintext give 8 bytes of ciphertext, which is 12 Base64 characters.
                result = Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
                // Any exception, such as a null string or key, gives back the input unchanged
                // instead of an error.
                result = encryptString;
            }
            return result;
        }

        /// <summary>
        /// DES解密算法
        /// </summary>
        /// <param name="decryptString"></param>
        /// <param name="decryptKey"></param>
        /// <returns></returns>
        public static string DecryptDES(string decryptString, string decryptKey)
        {
            string result;
            try
            {
                // The key must be fitted exactly as in EncryptDES, or the 8 key bytes differ and
                // decryption fails.
                decryptKey = decryptKey.Length > 8 ? decryptKey.Substring(0, 8) : decryptKey.PadLeft(8, '0');
                byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey).Take(8).ToArray();//DES 密钥为 8 字节，多字节字符的密钥只取前 8 字节
                byte[] rgbIV = Keys;
                // Input that is not valid Base64 throws here, and a wrong key usually fails at
                // FlushFinalBlock on bad padding. The catch then returns the input as given, which
                // is the value Database's static constructor keeps as its connection string.
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                System.Security.Cryptography.DESCryptoServiceProvider DCSP = new System.Security.Cryptography.DESCryptoServiceProvider();
                System.IO.MemoryStream mStream = new System.IO.MemoryStream();
                System.Security.Cryptography.CryptoStream cStream = new System.Security.Cryptography.CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), System.Security.Cryptography.CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                result = Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                result = decryptString;
            }
            return result;
        }
        /// <summary>
        /// Adds 4 to each UTF-16 code, so "abc" becomes "efg". A character within 4 of 0xFFFF makes
        /// Convert.ToChar throw OverflowException.
        /// </summary>
        private static string StringEncoding(string pwd)//字符移位加密
        {

            char[] pwdNum = pwd.ToCharArray();

            string decryptPwd = "";

            for (int i = 0; i < pwdNum.Length; i++)
            {

                pwdNum[i] = Convert.ToChar(pwdNum[i] + 4);

                decryptPwd += pwdNum[i].ToString();

            }

            return decryptPwd;

        }

        /// <summary>
        /// The inverse of StringEncoding: subtracts 4 from each code, so "efg" gives "abc". A
        /// character below 4 goes negative and Convert.ToChar throws OverflowException.
        /// </summary>
        private static string StringDecoding(string pwd)//字符移位解密
        {

            char[] pwdNum = pwd.ToCharArray();

            string encryptPwd = "";

            for (int i = 0; i < pwdNum.Length; i++)
            {

                pwdNum[i] = Convert.ToChar(pwdNum[i] - 4);

                encryptPwd += pwdNum[i].ToString();

            }

            return encryptPwd;

        }
        /// <summary>
        /// Only text longer than 3 characters that starts with ".@#" is decoded. The marker is
        /// stripped, the rest goes through the hex/MD5 DES decrypt, and the result is reversed.
        /// Anything else, including ".@#" alone, comes back unchanged.
        /// </summary>
        private static string Decrypt(string textStr)
        {
            string result;
            if (textStr.Length <= 3 || textStr.Substring(0, 3) != ".@#")
            {
                result = textStr;
            }
            else
            {
                string dealtxt = textStr.Substring(3, textStr.Length - 3);
                dealtxt = Decrypt(dealtxt, "YOUR_SECRET_KEY");
                dealtxt = fanzhuan(dealtxt);
                result = dealtxt;
            }
            return result;
        }
        /// <summary>
        /// Same path as the marked Decrypt, but with no prefix. Strings of 6 characters or fewer
        /// come back unchanged; Encrypt always emits at least 16 hex characters, one DES block.
        /// </summary>
        private static string DecryptTxt(string textStr)
        {
            string result;
            if (textStr.Length <= 6)
            {
                result = textStr;
            }
            else
            {
                string dealtxt = Decrypt(textStr, "YOUR_SECRET_KEY");
                dealtxt = fanzhuan(dealtxt);
                result = dealtxt;
            }
            return result;
        }
        private static string Decrypt(string Text, string sKey)
        {
            System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
            int len;
            // Each byte is two hex digits, so "0AFF" gives {0x0A, 0xFF}. An odd trailing digit is
            // ignored, and Convert.ToInt32 in base 16 accepts either letter case.
            len = Text.Length / 2;
            byte[] inputByteArray = new byte[len];
            int x;
            for (x = 0; x < len; x++)
            {
                int i = Convert.ToInt32(Text.Substring(x * 2, 2), 16);
                inputByteArray[x] = (byte)i;
            }

            // The key and the IV are both the first 8 characters of the lowercase MD5 hex of sKey,
            // read as ASCII. Encrypt derives them the same way, which lets the two interoperate.
            des.Key = ASCIIEncoding.ASCII.GetBytes(Md5(sKey).Substring(0, 8));
            des.IV = ASCIIEncoding.ASCII.GetBytes(Md5(sKey).Substring(0, 8));
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            // Encrypt turned the plaintext into bytes with Encoding.Default, and this must use the
            // same encoding for non-ASCII text to come back intact.
            return System.Text.Encoding.Default.GetString(ms.ToArray());

        }
        private static string Encrypt(string txt)
        {
            // Reversing first means DecryptTxt, which decrypts and then reverses, restores the
            // original order.
            txt = fanzhuan(txt);
            return Encrypt(txt, "YOUR_SECRET_KEY");

        }
        /// <summary>
        /// Returns the 16-byte hash as 32 lowercase hex characters; the DES helpers take only the
        /// first 8.
        /// </summary>
        private static string Md5(string input)
        {
            System.Security.Cryptography.MD5 md5Hasher = System.Security.Cryptography.MD5.Create();
            byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));
            System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();

        }
        private static string DESEnCode(string pToEncrypt, string sKey)
        {
            System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();

            byte[] inputByteArray = Encoding.GetEncoding("UTF-8").GetBytes(pToEncrypt);
            // Unlike Encrypt, sKey itself supplies the key and IV bytes, so it must be exactly 8
            // characters or the DES Key setter throws. The plaintext here is UTF-8, not
            // Encoding.Default.
            des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
            des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            byte[] TempData = ms.ToArray();
            for (int i = 0; i < TempData.Length; i++)
            {
                byte b = TempData[i];
                // Each ciphertext byte becomes two uppercase hex digits; for example, 0x0A gives
                // "0A".
                ret.AppendFormat("{0:X2}", b);
            }
            return ret.ToString();

        }
        private static string Encrypt(string testStr, string sKey)
        {
            System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.Default.GetBytes(testStr);
            des.Key = ASCIIEncoding.ASCII.GetBytes(Md5(sKey).Substring(0, 8));
            des.IV = ASCIIEncoding.ASCII.GetBytes(Md5(sKey).Substring(0, 8));
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            byte[] TempData = ms.ToArray();
            for (int i = 0; i < TempData.Length; i++)
            {
                byte b = TempData[i];
                ret.AppendFormat("{0:X2}", b);
            }
            return ret.ToString();


        }
        /// <summary>
        /// Reverses by UTF-16 code unit, so "abc" gives "cba". Empty text stays empty, and applying
        /// it twice restores the input.
        /// </summary>
        private static string fanzhuan(string text)
        {
            int len = text.Length;
            string reversed = "";
            for (int i = len - 1; i >= 0; i--)
            {
                reversed = reversed + text.Substring(i, 1);
            }
            return reversed;

        }
    }
}
