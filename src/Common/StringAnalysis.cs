using System;
using System.Linq;

namespace AiVideoSystem.Common
{
    class StringAnalysis
    {
        public static void AnalysisUrl(string url,out string ip,out string user,out string passwd,out int port)
        {
            string strHttp = url.Substring(7);
            if (strHttp.Contains("@"))
            {
                string userName = strHttp.Substring(0, strHttp.IndexOf("@"));
                string hostStr = strHttp.Substring(strHttp.IndexOf("@") + 1);
                user = userName.Substring(0, userName.IndexOf(":"));
                passwd = userName.Substring(userName.IndexOf(":") + 1);
                if (hostStr.Contains(":"))
                {
                    ip = hostStr.Substring(0, hostStr.IndexOf(":"));
                    // Every branch sets port to 8000, whatever follows the host's colon.
                    port = 8000;
                }
                else
                {
                    ip = hostStr;
                    port = 8000;
                }

            }
            else
            {
                user = "";
                passwd = "";
                if (strHttp.Contains(":"))
                {
                    ip = strHttp.Substring(0, strHttp.IndexOf(":"));
                    port = 8000;
                }
                else
                {
                    ip = strHttp;
                    port = 8000;
                }
            }
        }
    }
}
