/*
 * Builds HTTP requests to the configured upload server, which is also the server that hands out
 * tokens, and returns the raw or lightly parsed replies. Each public method makes a URL from
 * UploadServer and UploadPort plus a path, and then calls HttpSend. For GET, HttpSend takes any
 * query string from the data argument. For POST, it sends the data as a form body. GetToken and
 * GetMineStatus read JSON replies and return either the value they want or a fixed failure text.
 */
using AiVideoSystem.Model;
using Core.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace AiVideoSystem.ViewModel
{
    /// <summary>
    /// HTTP发送
    /// </summary>
    class HTTPModel
    {
        /// <summary>
        /// This single client is shared across calls and is used only by SendCommand.
        /// </summary>
        static RestfulClient http = new RestfulClient();
        public static string GetToken()
        {

            // HttpSend keeps only the part of data from '?' onward for a GET request. So the final
            // address is this URL followed by
            // ?username=…&password=…&grant_type=password&scope=server&encrypt=SM2, and the path
            // repeated at the front of data is dropped.
            string url = string.Format("HTTP://{0}:{1}/auth/oauth/token",
                ConfigSetViewModel.Instance.UploadServer,
                ConfigSetViewModel.Instance.UploadPort);
            string data = string.Format("/auth/oauth/token?username={0}&password={1}&grant_type=password&scope=server&encrypt=SM2",
                    ConfigSetViewModel.Instance.UploadUser,
                    ConfigSetViewModel.Instance.UploadPasswd);
            var res = HttpSend(url, data, "GET");
            // The reply must be a flat JSON object of string values, or deserializing throws to
            // the caller. When access_token is missing, the caller gets the fixed failure text in
            // place of a token.
            Dictionary<string, string> resDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(res);
            if (!resDic.ContainsKey("access_token"))
            {
                return "取Token失败";
            }
            else
                return resDic["access_token"];
        }
        /// <summary>
        /// 取公钥
        /// </summary>
        public static string GetSM2()
        {
            string url = string.Format("HTTP://{0}:{1}/sm2",
            ConfigSetViewModel.Instance.UploadServer,
            ConfigSetViewModel.Instance.UploadPort);
            string data = "";
            var res = HttpSend(url, data, "GET");
            // The raw reply is returned with the text "HTTP/1.1 200 OK", every space, every
            // carriage return and every backslash-d pair removed.
            return res.Replace("HTTP/1.1 200 OK", "").Replace(" ", "").Replace("\r", "").Replace("\\d", "");
        }
        public static string GetMineStatus()
        {
            string url = string.Format("HTTP://{0}:{1}/jy-essa/electronicSeal/camera/mineStatus",
                ConfigSetViewModel.Instance.UploadServer,
                ConfigSetViewModel.Instance.UploadPort);
            // The mine id goes in the query string, so the request becomes
            // …/mineStatus?mineId=<MineId>.
            string data = string.Format("/jy-essa/electronicSeal/camera/mineStatus?mineId={0}", ConfigSetViewModel.Instance.MineId);
            var res = HttpSend(url, data, "GET");
            Dictionary<string, string> resDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(res);
            // Success needs a code field equal to the string "0". The data field is itself a JSON
            // string, so it is parsed a second time to read status.
            if (!resDic.ContainsKey("code") || !resDic["code"].Equals("0"))
            {
                return "取状态失败";

            }
            else
            {
                resDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(resDic["data"]);
                return resDic["status"];
            }
        }
        /// <summary>
        /// This data has no '?', so HttpSend sends it as the form body of the POST.
        /// </summary>
        public static void PostPerson()
        {
            string url = string.Format("HTTP://{0}:{1}/jy-essa/electronicSeal/fileOperator/personVideo",
                ConfigSetViewModel.Instance.UploadServer,
                ConfigSetViewModel.Instance.UploadPort);
            string data = string.Format("jy-essa/electronicSeal/fileOperator/personVideo");
            HttpSend(url, data, "POST");
        }
        public static void PostTruck()
        {
            string url = string.Format("HTTP://{0}:{1}/jy-essa/electronicSeal/fileOperator/truckVideo",
               ConfigSetViewModel.Instance.UploadServer,
               ConfigSetViewModel.Instance.UploadPort);
            string data = string.Format("jy-essa/electronicSeal/fileOperator/truckVideo");
            HttpSend(url, data, "POST");
        }
        public static void PostBelt()
        {
            string url = string.Format("HTTP://{0}:{1}/jy-essa/electronicSeal/fileOperator/beltVideo",
                ConfigSetViewModel.Instance.UploadServer,
                ConfigSetViewModel.Instance.UploadPort);
            string data = string.Format("jy-essa/electronicSeal/fileOperator/beltVideo");
            HttpSend(url, data, "POST");
        }
        /// <summary>
        /// The out argument of Post overwrites url, and whatever Post puts there is what this
        /// method returns.
        /// </summary>
        public static string SendCommand(string ip, int port, string data)
        {
            string url = string.Format("HTTP://{0}:{1}",
                ip,
                80);

            http.Post(url, data, out url);
            return url;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string HttpSend(string url, string data, string type)
        {
            // The data is encoded up front; its bytes are written only for methods other than GET.
            byte[] mybyte = Encoding.UTF8.GetBytes(data);
            // GET 不能带请求体：数据中的查询参数接在地址后
            bool isGet = type.Equals("GET");
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(new Uri(isGet && data.Contains("?") ? url + data.Substring(data.IndexOf('?')) : url));
            webRequest.Method = type;
            if (!isGet)
            {
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.ContentLength = mybyte.Length;

                // The body is written and its stream closed before GetResponse sends the request.
                Stream newStream = webRequest.GetRequestStream();
                newStream.Write(mybyte, 0, mybyte.Length);
                newStream.Close();
            }

            using HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
            using StreamReader sr = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
            string strRet = sr.ReadToEnd();

            return strRet;
        }

        /// <summary>
        /// Returns the text of the top-level code field. If that field is missing, ToString on the
        /// null token throws, and the exception message is returned in its place.
        /// </summary>
        private static string GetResult(string strRet)
        {
            Dictionary<string, string> resDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(strRet);
            JObject jo = JObject.Parse(strRet);

            try
            {
                strRet = jo["code"].ToString();

            }
            catch (Exception ex)
            {
                strRet = ex.Message;
            }
            return strRet;
        }
    }
}
