/*
 * Talks to a device over a request/response text protocol and turns its replies into database
 * records through MessageLogic. Connect validates and stores the endpoint settings and marks the
 * model connected. Request builds a numbered JSON request from a method name and positional
 * arguments, then flattens the reply into a string dictionary. ListeningNotice loops over incoming
 * notices until IsRunning is cleared, and ReturnMessageControl applies the same handling to one
 * supplied message. Both handlers, and any code that clears IsRunning, share that flag, so a code
 * "600" message seen by either one ends the loop.
 */
using AiVideoSystem.Logic;
using AiVideoSystem.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WebSocket4Net;

namespace AiVideoSystem.Model
{
	class AiHTBoardModel
	{
		public string Ip = string.Empty;
		public int Port = 8108;
		public string User = "admin";
		public string Passwd = "";
		public string Url = string.Empty;

		private string _errmsg = string.Empty;
		public string ErrMsg { get { return _errmsg; } }

		private bool _isConnected = false;
		public bool IsConnected { get { return _isConnected; } }

		/// <summary>
		/// An empty ip keeps the stored Ip and fails only when none was set before, with the reason
		/// left in ErrMsg. Port and User are overwritten only by non-default, non-empty arguments,
		/// so stored values survive a call that uses the defaults.
		/// </summary>
		public bool Connect(string ip, int port = 8108, string user = "admin")
		{
			if (ip == string.Empty)
			{
				if (Ip == string.Empty)
				{
					_errmsg = "没有设置设备IP地址!";
					return false;
				}
			}
			else
			{
				Ip = ip;
			}

			// A port of 8108 is treated as "not given": if Port was earlier set to 9000,
			// Connect("x", 8108) keeps 9000.
			if (port != 8108)
			{
				Port = port;
			}

			if (user != string.Empty)
			{
				User = user;
			}

			string url = string.Format("ws://{0}:{1}/ptuclient?user={2}", Ip, Port, User);
			try
			{
			}
			catch (Exception exx)
			{
				_errmsg = exx.Message;
				return false;
			}

			_isConnected = true;

			return true;
		}

		/// <summary>
		/// Sequence number for outgoing requests, post-incremented so the first request carries 0
		/// and each later one is one higher.
		/// </summary>
		int seq = 0;

		/// <summary>
		/// Loop flag for ListeningNotice; clearing it from any caller, or receiving code "600",
		/// ends the loop after the current pass.
		/// </summary>
		public bool IsRunning = false;
		/// <summary>
		/// values[0] is the method name and the remaining entries fill that method's body fields in
		/// order, so a method needs as many extra values as it has fields (SyncDateTime needs
		/// seven, SetNetworkParam six). devInfo is set only for a successful GetDeviceInfo and
		/// stays null otherwise.
		/// </summary>
		public Dictionary<string, string> Request(out AiHTDevInfo devInfo, params string[] values)
		{
			devInfo = null;
			string body;
			string method = values[0];
			switch (method)
			{
				case "GetDeviceInfo":
					body = " ";
					break;
				case "GetDeviceRunInfo":
				case "GetDeviceOnlineStatus":
				case "GetNetworkParam":
				case "Reboot":
				case "Restart":
					// Unlisted method names fall to the default branch, which sends a blank body.
					body = string.Format("\"devId\":\"{0}\"", values[1]);
					break;
				case "GetProtection":
				case "GetChnOnlineStatus":
					body = string.Format("\"chnId\":\"{0}\"", values[1]);
					break;
				case "SyncDateTime":
					body = string.Format("\"devId\":\"{0}\",\"year\":\"{1}\",\"mon\":\"{2}\",\"day\":\"{3}\",\"hour\":\"{4}\",\"min\":\"{5}\",\"sec\":\"{6}\"",
						values[1], values[2], values[3], values[4], values[5], values[6], values[7]);
					break;
				case "SetNetworkParam":
					body = string.Format("\"devId\":\"{0}\",\"ip1\":\"{1}\",\"ip2\":\"{2}\",\"netmask\":\"{3}\",\"gateway\":\"{4}\",\"dns\":\"{5}\"",
						values[1], values[2], values[3], values[4], values[5], values[6]);
					break;
				case "SetRealTimeImage":
				case "SetAlarmInfo":
				case "Intercom":
					body = string.Format("\"chnId\":\"{0}\",\"enable\":\"{1}\"",
						values[1], values[2]);
					break;
				case "SetProtection":
					body = string.Format("\"devId\":\"{0}\",\"chnId\":\"{1}\",\"enable\":\"{2}\"",
						values[1], values[2], values[3]);
					break;
				default:
					body = " ";
					break;
			}
			// Doubled braces are literal braces. Request(out d, "Reboot", "D1") with seq at 0
			// yields { "type": "request", "method": "Reboot", "seq": 0, "body": { "devId":"D1" }
			// }.
			string text = string.Format("{{ \"type\": \"{0}\", \"method\": \"{1}\", \"seq\": {2}, \"body\": {{ {3} }} }}",
				"request", method, seq++, body);

			string s = "";
			string retMessage = Regex.Unescape(s);

			AiHTParam msg = JsonConvert.DeserializeObject<AiHTParam>(retMessage);

			// The result always holds "Code"; the per-method keys are added only when the code
			// equals "200", so callers should check "Code" before reading anything else.
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("Code", msg.Code.ToString());
			if (!msg.Code.Equals("200")) return dict;

			switch (method)
			{
				case "GetDeviceInfo":
					devInfo = JsonConvert.DeserializeObject<AiHTDevInfo>(msg.Body);
					dict.Add("DevId", devInfo.DevId);
					dict.Add("DevType", devInfo.DevType);
					break;
				case "GetDeviceRunInfo":
					AiHTDevRunInfo info = JsonConvert.DeserializeObject<AiHTDevRunInfo>(msg.Body);
					dict.Add("dayTime", info.dayTime);
					dict.Add("cpuUsage", info.cpuUsage);
					dict.Add("ramUsage", info.ramUsage);
					dict.Add("diskUsage", info.diskUsage);
					dict.Add("temp", info.temp);
					break;
				case "GetNetworkParam":
					AiHTGetNetInfo info1 = JsonConvert.DeserializeObject<AiHTGetNetInfo>(msg.Body);
					dict.Add("ip1", info1.ip1);
					dict.Add("ip2", info1.ip2);
					dict.Add("netmask", info1.netmask);
					dict.Add("gateway", info1.gateway);
					dict.Add("dns", info1.dns);
					dict.Add("mac", info1.mac);
					break;
				case "GetProtection":
					AiHTOnlyInfo info2 = JsonConvert.DeserializeObject<AiHTOnlyInfo>(msg.Body);
					// An enable value of 0 maps to "撤防" and any other value to "布防".
					dict.Add("enable", info2.enable == 0 ? "撤防" : "布防");
					break;
				case "GetDeviceOnlineStatus":
				case "GetChnOnlineStatus":
					AiHTOnlyInfo info3 = JsonConvert.DeserializeObject<AiHTOnlyInfo>(msg.Body);
					// Both online-status methods read the online field but store the label under
					// the key "enable", with 0 giving "离线" and anything else "在线".
					dict.Add("enable", info3.online == 0 ? "离线" : "在线");
					break;
				case "SyncDateTime":
				case "SetNetworkParam":
				case "Reboot":
				case "Restart":
				case "SetRealTimeImage":
				case "SetAlarmInfo":
				case "SetProtection":
				case "Intercom":
					// Set-style commands only report success or failure, so the dictionary holds
					// nothing beyond "Code".
					break;
			}

			return dict;
		}
		/// <summary>
		/// Blocks the calling thread until IsRunning turns false, so it must run on its own thread.
		/// One MessageLogic instance is created for the whole loop and shared by every message.
		/// </summary>
		public void ListeningNotice(Camera camera)
		{
			MessageLogic logic = new MessageLogic();
			IsRunning = true;
			while (IsRunning)
			{
				string str = "";
                AiHTParam _param = new AiHTParam();

                Dictionary<object, object> dict = JsonConvert.DeserializeObject<Dictionary<object, object>>(str);
                _param.Code = dict["code"].ToString();
                if (!_param.Code.Equals("200"))
                {
                    // Code "600" stops listening for good; any other non-200 code skips just that
                    // message.
                    if (_param.Code.Equals("600")) //设备离线
                    {
                        IsRunning = false;
                        break;
                    }
                    continue;
                }
                _param.Body = dict["body"].ToString();
                _param.Method = dict["method"].ToString();
                _param.Type = dict["type"].ToString();
                _param.Seq = Convert.ToInt32(dict["seq"]);

                Message msg = new Message();
                msg.Time = DateTime.Now.ToString();
                msg.MessageInfo = str;
                msg.CameraCode = camera.Code;
                msg.CameraName = camera.Name;
                msg.Code = _param.Method;
                // The category comes from a substring search over the whole raw text, body
                // included, and the first match in this order wins.
                if (str.Contains("DeviceOnlineStatus"))
                {
                    msg.Name = "设备上下线通知";
                    msg.Persons = "";
                    msg.Phones = "";
                }
                else if (str.Contains("ProtectionStateChange"))
                {
                    msg.Name = "布防状态改变通知";
                    msg.Persons = "";
                    msg.Phones = "";
                }
                else if (str.Contains("ChnOnlineStatus"))
                {
                    msg.Name = "通道上下线通知";
                    msg.Persons = "";
                    msg.Phones = "";
                }
                else if (str.Contains("LaserRanging"))
                {
                    msg.Name = "激光测距";
                    msg.Persons = "";
                    msg.Phones = "";

                    // The body is parsed a second time as a dictionary; the "chnId" and "discatce"
                    // keys must be present, or the indexer throws and ends the loop.
                    Dictionary<object, object> dict1 = JsonConvert.DeserializeObject<Dictionary<object, object>>(_param.Body);

                    Disdance msgResult = new Disdance();
                    msgResult.Code = camera.Code;
                    msgResult.Name = camera.Name;
                    msgResult.Chanel = dict1["chnId"].ToString();
                    msgResult.Distance = dict1["discatce"].ToString();
                    msgResult.Time = DateTime.Now.ToString();
                    msgResult.Unit = "米";
                    logic.AddDistance(msgResult);
                    // Ranging results go only to the distance table; continue skips the alarm log.
                    continue;
                }
                else if (str.Contains("CoalSpdValue"))
                {
                    msg.Name = "煤量检测";
                    msg.Persons = "";
                    msg.Phones = "";

                    Dictionary<object, object> dict1 = JsonConvert.DeserializeObject<Dictionary<object, object>>(_param.Body);

                    Weight msgResult = new Weight();
                    msgResult.Code = camera.Code;
                    msgResult.Name = camera.Name;
                    msgResult.Chanel = dict1["chnId"].ToString();
                    msgResult.PerVolume = dict1["coalVolume"].ToString();
                    msgResult.Volume = dict1["beltVolume"].ToString();
                    msgResult.Speed = dict1["beltSpd"].ToString();
                    // The timestamp is taken from the device's "beltTs" field, while the distance
                    // branch uses local time.
                    msgResult.Time = dict1["beltTs"].ToString();
                    msgResult.Unit = "吨";
                    logic.AddWeight(msgResult);

                    // Coal readings go only to the weight table and skip the alarm log.
                    continue;
                }
                else
                {
                    msg.Name = "其它信息";
                    msg.Persons = "";
                    msg.Phones = "";
                }

                // Every notice that is not ranging or coal data is logged as an alarm, including
                // unrecognised ones.
                logic.AddAlarmLog(msg);
            }
		}
		/// <summary>
		/// Same parsing and routing as one pass of ListeningNotice, applied to a single supplied
		/// message; the flag parameter is not read here. A "600" code also clears IsRunning, which
		/// stops a running listener.
		/// </summary>
		public void ReturnMessageControl(Camera camera, int flag, string retMsg)
		{
			MessageLogic logic = new MessageLogic();

			AiHTParam _param = new AiHTParam();
			Dictionary<object, object> dict = JsonConvert.DeserializeObject<Dictionary<object, object>>(retMsg);
			_param.Code = dict["code"].ToString();
			if (!_param.Code.Equals("200"))
			{
				if (_param.Code.Equals("600")) //设备离线
				{
					IsRunning = false;
					return;
				}
				return;
			}

			_param.Body = dict["body"].ToString();
			_param.Method = dict["method"].ToString();
			_param.Type = dict["type"].ToString();
			_param.Seq = Convert.ToInt32(dict["seq"]);

			Message msg = new Message();
			msg.Time = DateTime.Now.ToString();
			msg.MessageInfo = retMsg;
			msg.CameraCode = camera.Code;
			msg.CameraName = camera.Name;
			msg.Code = _param.Method;
			if (retMsg.Contains("DeviceOnlineStatus"))
			{
				msg.Name = "设备上下线通知";
				msg.Persons = "";
				msg.Phones = "";
			}
			else if (retMsg.Contains("ProtectionStateChange"))
			{
				msg.Name = "布防状态改变通知";
				msg.Persons = "";
				msg.Phones = "";
			}
			else if (retMsg.Contains("ChnOnlineStatus"))
			{
				msg.Name = "通道上下线通知";
				msg.Persons = "";
				msg.Phones = "";
			}
			else if (retMsg.Contains("LaserRanging"))
			{
				msg.Name = "激光测距";
				msg.Persons = "";
				msg.Phones = "";

				Dictionary<object, object> dict1 = JsonConvert.DeserializeObject<Dictionary<object, object>>(_param.Body);

				Disdance msgResult = new Disdance();
				msgResult.Code = camera.Code;
				msgResult.Name = camera.Name;
				msgResult.Chanel = dict1["chnId"].ToString();
				msgResult.Distance = dict1["discatce"].ToString();
				msgResult.Time = DateTime.Now.ToString();
				msgResult.Unit = "米";
				logic.AddDistance(msgResult);
                return;
			}
			else if (retMsg.Contains("CoalSpdValue"))
			{
				msg.Name = "煤量检测";
				msg.Persons = "";
				msg.Phones = "";

				Dictionary<object, object> dict1 = JsonConvert.DeserializeObject<Dictionary<object, object>>(_param.Body);

				Weight msgResult = new Weight();
				msgResult.Code = camera.Code;
				msgResult.Name = camera.Name;
				msgResult.Chanel = dict1["chnId"].ToString();
				msgResult.PerVolume = dict1["coalVolume"].ToString();
				msgResult.Volume = dict1["beltVolume"].ToString();
				msgResult.Speed = dict1["beltSpd"].ToString();
				msgResult.Time = dict1["beltTs"].ToString();
				msgResult.Unit = "吨";
				logic.AddWeight(msgResult);
                return;
			}
			else
			{
				msg.Name = "其它信息";
				msg.Persons = "";
				msg.Phones = "";
			}

			logic.AddAlarmLog(msg);
		}
	}
}
