// 替身：Core.Register 授权服务。它代替授权服务器，始终拒绝：不给出永久授权或有效期，也不登记激活码。
using System;
using System.Security.Cryptography;
using System.Text;

namespace Core.Register
{
    public static class Register
    {
        /// <summary>
        /// 由本机名、用户名和处理器数计算机器码；不报错误
        /// </summary>
        public static string GetMachineCode(out string msg)
        {
            msg = string.Empty;
            string source = Environment.MachineName + "|" + Environment.UserName + "|" + Environment.ProcessorCount;
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(source));
            return Convert.ToHexString(hash, 0, 10);
        }

        /// <summary>
        /// 授权服务器始终拒绝：答复既不是 FOREVER 也不是日期
        /// </summary>
        public static string GetResult(string company, string key, int days, bool trial)
        {
            return string.Empty;
        }

        /// <summary>
        /// 不登记任何激活码
        /// </summary>
        public static void SetGetLiceseCode(string title, string code)
        {
        }
    }
}
