/*
 * Turns text into DES-encrypted Base64 and back with one ASCII key and IV shared by Encode and
 * Decode, and separately gives a one-way MD5 hex digest.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
namespace AiVideoSystem.Model
{

    public class Password
    {
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Encode(string data)
        {
            byte[] key = Encoding.ASCII.GetBytes("KEY_HERE");
            byte[] iv = Encoding.ASCII.GetBytes("IV__HERE");
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            // The writer uses StreamWriter's default UTF-8 and the provider its default CBC mode
            // with PKCS7 padding, which Decode mirrors.
            CryptoStream encStream = new CryptoStream(ms, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(encStream);
            sw.Write(data);
            sw.Flush();
            // Flushing the writer pushes all text into the cipher, then FlushFinalBlock pads and
            // emits the last block; without it the output is short and cannot be decrypted.
            encStream.FlushFinalBlock();
            sw.Flush();
            // GetBuffer returns the whole internal array, which can be longer than the data, so
            // the Base64 is limited to ms.Length bytes.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Decode(string data)
        {
            byte[] key = Encoding.ASCII.GetBytes("KEY_HERE");
            byte[] iv = Encoding.ASCII.GetBytes("IV__HERE");
            byte[] byEnc;
            try
            {
                byEnc = Convert.FromBase64String(data);
            }
            catch
            {
                // Only malformed Base64 gives null; valid Base64 that Encode did not produce fails
                // later, in ReadToEnd, with an exception.
                return null;
            }
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(byEnc);
            CryptoStream encStream = new CryptoStream(ms, des.CreateDecryptor(key, iv), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(encStream);
            return sr.ReadToEnd();
        }

        /// <summary>
        /// MD5加密（32位小写十六进制）
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string MD5Encode(string data)
        {
            Byte[] encryptData = Encoding.UTF8.GetBytes(data);
            MD5 md5Hasher = MD5.Create();
            Byte[] encryptResult = md5Hasher.ComputeHash(encryptData);
            StringBuilder sb = new StringBuilder(40);
            for (int i = 0; i < encryptResult.Length; i++)
                sb.Append(encryptResult[i].ToString("x2"));
            return sb.ToString();
        }


    }
}
