/*
 * Wraps blocking HTTP calls for login, role-menu lookup, preset listing, JSON posting and stream
 * fetching. Except GetPreset, each builds a fresh HttpClient with a 3-second timeout, waits on the
 * async call through .Result and reports the status name through an out parameter. Request
 * failures are logged through Core.IO.LocalLog and turned into an empty string, an empty stream or
 * false instead of an exception reaching the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Text;
using AiVideoSystem.ViewModel;
namespace AiVideoSystem.Model
{
    class RestfulClient
    {
        public string Login(string url,string username,string password,out string statusCode)
        {
            string returnValue = string.Empty;
            // statusCode stays empty if the request throws; Post and GetStream start it at FAILED
            // instead.
            statusCode = string.Empty;
            HttpClient httpClient = new HttpClient();
            // Basic auth sends Base64 of UTF-8 user:password; user a with password b gives a:b and
            // the header value YTpi.
            string up =username+":"+password;
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",Convert.ToBase64String(Encoding.UTF8.GetBytes(up)));
            // TimeSpan(days, hours, minutes, seconds) here means 3 seconds; a timeout surfaces as
            // an exception and lands in the catch.
            httpClient.Timeout = new TimeSpan(0,0,0,3);
            try
            {
                // .Result wraps any failure in an AggregateException, so the logged message is the
                // wrapper's rather than the inner error's.
                var response = httpClient.GetAsync(url).Result;                
                // ToString gives the HttpStatusCode name such as OK or Unauthorized; a non-success
                // code still sets it while the returned body stays empty.
                statusCode = response.StatusCode.ToString();
                if (response.IsSuccessStatusCode)
                {
                    returnValue = response.Content.ReadAsStringAsync().Result;
                }
            }
            catch(Exception ex)
            {
                Core.IO.LocalLog.LogError("HTTP操作", "登陆", ex.Message);
                httpClient.Dispose();
                return returnValue;
            }
            httpClient.Dispose();
            return returnValue;
        }

        public string GetRoleMenu(string url, string username, out string statusCode)
        {
            string returnValue = string.Empty;
            statusCode = string.Empty;
            HttpContent httpContent = new StringContent("username=" + username);
            // The body is sent as form data with a utf-8 charset.
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            httpContent.Headers.ContentType.CharSet = "utf-8";
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 0, 3);
            try
            {
                var response = httpClient.PostAsync(url, httpContent).Result;
                statusCode = response.StatusCode.ToString();
                if (response.IsSuccessStatusCode)
                {
                    returnValue = response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                Core.IO.LocalLog.LogError("HTTP操作", "GET发送", ex.Message);
                httpClient.Dispose();
                return returnValue;
            }
            httpClient.Dispose();
            return returnValue;
        }


        public bool GetPreset(string url, string username, out List<string> presets)
        {
            string returnValue = string.Empty;
            // presets is created before the try so the out value is set even when the method
            // returns false.
            presets = new List<string>();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // A null proxy sends the request straight to the host, bypassing any system proxy.
                request.Proxy = null;
                request.Method = "GET";
                // GetResponse throws on non-success status codes, so those also end in the catch
                // and return false.
                var response = (HttpWebResponse)request.GetResponse();
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        returnValue = reader.ReadToEnd();
                    }
                }
                if (returnValue != null)
                {
                    JObject jsonObj = JObject.Parse(returnValue);
                    // Expects a top-level list array whose items have preset and num; for list
                    // [{num:1,preset:true},{num:2,preset:false}] presets becomes ["1"]. A missing
                    // list throws and returns false, and a failure mid-loop leaves the entries
                    // added so far.
                    foreach (JToken objItem in jsonObj["list"])
                    {
                        JObject jobjItem = (JObject)objItem;
                        if (Convert.ToBoolean(jobjItem["preset"]))
                        {
                            presets.Add(jobjItem["num"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Core.IO.LocalLog.LogError("HTTP操作", "GET发送", ex.Message);
                return false;
            }
            // true means the request and parse succeeded, even when no item had preset set.
            return true;
        }


        public string Post(string url,string body,out string statusCode)
        {
            string returnValue = string.Empty;
            // FAILED remains only when no response arrives; any response replaces it with its
            // status name.
            statusCode = "FAILED";
            HttpContent httpContent = new StringContent(body);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            httpContent.Headers.ContentType.CharSet = "utf-8";
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 0, 3);
            try
            {
                var response = httpClient.PostAsync(url, httpContent).Result;
                statusCode = response.StatusCode.ToString();
                if (response.IsSuccessStatusCode)
                {
                    returnValue = response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                Core.IO.LocalLog.LogError("HTTP操作", "POST发送", ex.Message);
                return returnValue;
            }
            httpClient.Dispose();
            return returnValue;
        }

        public Stream GetStream(string url,out string statusCode)
        {
            statusCode = "FAILED";
            // Stream.Null is returned on failure, so callers get an empty stream rather than null.
            Stream returnValue = Stream.Null;
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 0, 3);
            try
            {
                var response = httpClient.GetAsync(url).Result;
                statusCode = response.StatusCode.ToString();
                if (response.IsSuccessStatusCode)
                {
                    returnValue = response.Content.ReadAsStreamAsync().Result;
                }
            }
            catch (Exception ex)
            {
                Core.IO.LocalLog.LogError("HTTP操作", "取流", ex.Message);
                return returnValue;
            }
            httpClient.Dispose();
            return returnValue;
        }




    }
}
