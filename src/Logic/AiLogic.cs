/*
 * Reads and writes a database of cameras, analysis hosts, users, alarms and measurement records,
 * turning rows into model objects and model objects into SQL text. GetCameras and GetHosts fill
 * the shared singleton ConfigSetViewModel.Instance. GetCameras rebuilds the camera collections,
 * builds stream URLs and registers cameras per host IP in ChnCameraDict. GetHosts then matches
 * each host's channel list against CameraList, so it needs GetCameras to have run first. GetNew*
 * methods poll for rows newer than a given id, Query* methods select by date range and optional
 * ai_code, and Write*, Update* and DeleteCamera build insert and update statements whose string
 * values pass through SqlText first.
 */
using AiVideoSystem.Common;
using AiVideoSystem.ViewModel;
using Core.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace AiVideoSystem.Logic
{
    /// <summary>
    /// Has no fields of its own. Every query goes through DB.Database, and results end up either in
    /// the returned lists or in the collections of ConfigSetViewModel.Instance.
    /// </summary>
    internal class AiLogic
    {
        /// <summary>
        /// Doubles each backslash and each single quote so the text can sit inside a single-quoted
        /// SQL literal, and leaves null as null. For example, a'b\c becomes a''b\\c.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
        /// <summary>
        /// Rewrites each string entry of the array in place through SqlText and returns that same
        /// array for string.Format. Ints, bools and other values are left as they are, so Format
        /// renders them with their own ToString, for example True or False for a bool.
        /// </summary>
        private static object[] SqlArgs(params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string text = args[i] as string;
                if (text != null)
                {
                    args[i] = SqlText(text);
                }
            }
            return args;
        }
        /// <summary>
        /// Rebuilds the in-memory camera state from the camera table and returns CameraList. Each
        /// row becomes a Camera with a status mapping, a stream type, and a URL that is derived
        /// when needed. The camera is also registered by IP in ChnCameraDict, and ZA/YY AI cameras
        /// and belt cameras additionally produce AnalysisHost entries. Belt cameras go to
        /// BeltCameraLists instead of CameraList, so they are not in the returned list and GetHosts
        /// never matches them to channels.
        /// </summary>
        public List<Camera> GetCameras()
        {
            // Excludes rows with status '0', which is the value DeleteCamera writes, so
            // soft-deleted cameras disappear on the next load.
            string sql = string.Format("select * from camera where status <>'0'");
            // Clears these four collections first so repeated calls do not pile up cameras.
            // AnalysisLists is not among them, so the hosts added below accumulate with whatever
            // it already holds. BeltAnalysisLists is cleared but not refilled in this method.
            ConfigSetViewModel.Instance.ChnCameraDict.Clear();
            ConfigSetViewModel.Instance.CameraList.Clear();
            ConfigSetViewModel.Instance.BeltCameraLists.Clear();
            ConfigSetViewModel.Instance.BeltAnalysisLists.Clear();
            // When the query yields null, the loop is skipped and the method still logs and
            // returns the freshly cleared, empty CameraList.
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Camera cam = new Camera();
                    cam.Id = Convert.ToInt32(dr["id"]);
                    cam.Uid = dr["uid"].ToString();
                    cam.Url = dr["url"].ToString();
                    cam.Ip = dr["ip"].ToString();
                    cam.Port = dr["port"].ToString();
                    cam.User = dr["user"].ToString();
                    cam.Passwd = dr["password"].ToString();
                    int status = 0;
                    // TryParse leaves 0 when the text is not a number.
                    int.TryParse(dr["status"].ToString(), out status);
                    // A stored status of 1 is shown as 2, and every other value is kept. For
                    // example, "1" gives 2, "3" gives 3 and "abc" gives 0.
                    cam.Status = status == 1 ? 2 : status;
                    cam.Name = dr["name"].ToString();
                    cam.Description = dr["description"].ToString();
                    cam.Code = dr["code"].ToString();
                    cam.Type = dr["type"].ToString();
                    cam.Purpose = dr["purpose"].ToString();
                    cam.IsAICamera = dr["is_ai"].ToString().Equals("1");
                    cam.HostCode = dr["ai_code"].ToString();
                    cam.HostIp = dr["ai_ip"].ToString();
                    cam.HostPort = dr["ai_port"].ToString();
                    cam.HostUser = dr["ai_user"].ToString();
                    // A DataRow indexer returns DBNull for a database NULL, so a NULL column
                    // falls back to "0".
                    cam.Chn = Convert.ToInt32(dr["chn"] != DBNull.Value ? dr["chn"] : "0");
                    // A DBNull value's ToString is empty, so both NULL and empty text fall back to
                    // channel 1. Non-numeric text makes Convert.ToInt32 throw.
                    cam.Chanel = Convert.ToInt32(dr["chanel"].ToString().Length > 0 ? dr["chanel"] : "1");
                    cam.HostPasswd = dr["ai_passwd"].ToString();
                    cam.Department = dr["department"].ToString();
                    cam.Address = dr["position"].ToString();
                    // The status variable is reused as a scratch integer for x and y, and
                    // unparsable coordinates become 0.
                    int.TryParse(dr["x"].ToString(), out status);
                    cam.X = status;
                    int.TryParse(dr["y"].ToString(), out status);
                    cam.Y = status;
                    // The value is uppercased so the comparisons below match rtsp, Rtsp and so on.
                    // The ONVIF check therefore needs no further case folding.
                    string st = dr["stream_type"].ToString().ToUpper();
                    // Empty or NULL gives false. Any other value goes through Convert.ToBoolean,
                    // so it must be a type or text that the call accepts, such as True or False.
                    cam.IsVoice = dr["is_voice"].ToString().Length != 0 && Convert.ToBoolean(dr["is_voice"]);
                    // A global PlayMode of RTSP forces every camera to RTSP, whatever its own
                    // stream_type says.
                    if (ConfigSetViewModel.Instance.PlayMode.ToUpper().Equals("RTSP") || st.ToUpper().Equals("RTSP"))
                    {
                        cam.StreamType = "RTSP";
                        // A URL stored in the table is kept here and is only built when the column
                        // is empty. The Contains checks below match ZA, YY or IR anywhere in the
                        // type text.
                        if (cam.Url.Length == 0)
                        {
                            if (cam.Type.Contains("ZA") || cam.Type.Contains("YY"))
                            {
                                cam.Url = string.Format("rtsp://{0}:{1}@{2}/live/s001", cam.User, cam.Passwd, cam.Ip);
                            }
                            else if (cam.Type.Contains("IR"))
                            {
                                cam.Url = string.Format("rtsp://{0}:{1}/chn{2}_h264", cam.Ip, cam.Port, cam.Chanel);
                            }
                            else
                            {
                                cam.Url = string.Format("rtsp://{0}:{1}@{2}", cam.User, cam.Passwd, cam.Ip);
                            }
                        }
                    }
                    else if (st.Equals("ONVIF"))
                    {
                        cam.StreamType = "ONVIF";
                        // An ONVIF camera gets its channel from onvif_chn, and NULL becomes 0. Its
                        // Url is left as read.
                        cam.OnvifChn = Convert.ToInt32(dr["onvif_chn"] != DBNull.Value ? dr["onvif_chn"] : "0");
                    }
                    else
                    {
                        // Any other stream_type is kept as uppercased text, and an empty value
                        // means SDK.
                        cam.StreamType = st.Length == 0 ? "SDK" : st;
                    }
                    // This second dispatch on Type runs after the stream-type branch and can
                    // overwrite the Url chosen there.
                    if (cam.Type.Contains("ZA") || cam.Type.Contains("YY"))
                    {
                        if (cam.IsAICamera)
                        {
                            Dictionary<string, Camera> cdict = new Dictionary<string, Camera>() { { "0", cam } };
                            // The dictionary was cleared above, so the key is unique per call only
                            // if no two AI cameras share an Ip. A repeated Ip makes Add throw, and
                            // nothing in this method catches it.
                            ConfigSetViewModel.Instance.ChnCameraDict.Add(cam.Ip, cdict);
                            // An AI camera's URL is always rebuilt in the /live/s001 form, even
                            // when the url column held a value.
                            cam.Url = string.Format("rtsp://{0}:{1}@{2}/live/s001", cam.User, cam.Passwd, cam.Ip);
                            // The logged URL shows the password as asterisks.
                            LocalLog.LogDebug("摄像头IP:" + cam.Ip, "摄像头用户:" + cam.User, "url=" + string.Format("rtsp://{0}:***@{1}/live/s001", cam.User, cam.Ip));
                            // An AI camera doubles as its own analysis host. Each host field takes
                            // the camera's ai_ value when present and otherwise falls back to the
                            // camera's own value, or to "82" for the port and ZA for the brand.
                            AnalysisHost h = new AnalysisHost();
                            h.Name = cam.Name;
                            h.Code = cam.Code;
                            h.Status = cam.Status.ToString();
                            h.Ip = cam.HostIp.Length == 0 ? cam.Ip : cam.HostIp;
                            h.Port = cam.HostPort.Length == 0 ? "82" : cam.HostPort;
                            h.Brand = cam.Type.Length == 0 ? "ZA" : cam.Type;
                            h.User = cam.HostUser.Length == 0 ? cam.User : cam.HostUser;
                            h.Passwd = cam.HostPasswd.Length == 0 ? cam.Passwd : cam.HostPasswd;
                            h.Address = cam.Address;
                            h.Description = cam.Description;
                            ConfigSetViewModel.Instance.AnalysisLists.Add(h);
                        }
                    }
                    else if (cam.Type.Equals("IR"))
                    {
                        // This test is an exact match. A type that only contains IR keeps whatever
                        // URL the stream-type branch set, while a type of exactly IR always gets
                        // this URL.
                        cam.Url = string.Format("rtsp://{0}:{1}/chn{2}_h264", cam.Ip, cam.Port, cam.Chanel);
                    }
                    else
                    {
                        // A camera of any other type with no HostIp is not registered in
                        // ChnCameraDict at all.
                        if (cam.HostIp.Length > 0)
                        {
                            // Keyed by the host IP, with an entry keyed by the camera uid. Further
                            // cameras on the same HostIp are added to that host's dictionary.
                            if (!ConfigSetViewModel.Instance.ChnCameraDict.ContainsKey(cam.HostIp))
                            {
                                ConfigSetViewModel.Instance.ChnCameraDict.Add(cam.HostIp, new Dictionary<string, Camera>());
                            }
                            // Assigning through the indexer means a repeated uid on the same host
                            // replaces the earlier camera instead of throwing.
                            ConfigSetViewModel.Instance.ChnCameraDict[cam.HostIp][cam.Uid] = cam;
                        }
                    }
                    // The English word is matched case-insensitively and the Chinese term is
                    // matched as written. A matching camera gets a host entry holding only its
                    // connection fields and name.
                    if (cam.Purpose.Length > 0 && (cam.Purpose.ToLower().Contains("belt") || cam.Purpose.Contains("皮带")))
                    {
                        AnalysisHost h = new AnalysisHost();
                        h.Ip = cam.Ip;
                        h.Port = cam.Port;
                        h.User = cam.User;
                        h.Passwd = cam.Passwd;
                        h.Name = cam.Name;
                        ConfigSetViewModel.Instance.AnalysisLists.Add(h);
                        ConfigSetViewModel.Instance.BeltCameraLists.Add(cam);
                    }
                    else
                    {
                        ConfigSetViewModel.Instance.CameraList.Add(cam);
                    }
                }
            }
            LocalLog.LogDebug("查询所有的摄像头", "分析装置数量=" + ConfigSetViewModel.Instance.AnalysisLists.Count.ToString(), "摄像头数量=" + ConfigSetViewModel.Instance.CameraList.Count.ToString());
            // The caller receives CameraList from the view model rather than a new list built
            // here.
            return ConfigSetViewModel.Instance.CameraList;
        }
        /// <summary>
        /// Loads active analysis hosts and appends them to AnalysisLists, which is not cleared
        /// here. It parses each host's chanels JSON into a channel-to-IP map and links every
        /// channel to the first camera in CameraList with that IP. The resulting dictionary becomes
        /// both host.Chanels and ChnCameraDict[host.Ip].
        /// </summary>
        public List<AnalysisHost> GetHosts()
        {
            string sql = string.Format("select * from aiboard where status='1'");
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    AnalysisHost host = new AnalysisHost();
                    host.Name = dr["name"].ToString();
                    host.Code = dr["code"].ToString();
                    host.Status = dr["status"].ToString();
                    host.Ip = dr["ip"].ToString();
                    host.Port = dr["port"].ToString();
                    host.Brand = dr["brand"].ToString();
                    host.User = dr["user"].ToString();
                    host.Passwd = dr["password"].ToString();
                    host.Address = dr["address"].ToString();
                    host.Description = dr["description"].ToString();
                    // The purpose column is read only if the result set has it, so tables without
                    // that column still load.
                    if (dt.Columns.Contains("purpose"))
                    {
                        host.Purpose = dr["purpose"].ToString();
                    }
                    // Expects a JSON object such as {"1":"camA","2":"camB"}, whose keys Json.NET
                    // turns into ints. Malformed JSON throws, and nothing in this method catches
                    // it.
                    host.ChanelIpList = JsonConvert.DeserializeObject<Dictionary<int, string>>(dr["chanels"].ToString());
                    ConfigSetViewModel.Instance.AnalysisLists.Add(host);
                    Dictionary<string, Camera> dict = new Dictionary<string, Camera>();
                    // Entries that GetCameras already put under this IP are reused, so the channel
                    // matches below are merged into them rather than replacing them.
                    if (ConfigSetViewModel.Instance.ChnCameraDict.ContainsKey(host.Ip))
                    {
                        dict = ConfigSetViewModel.Instance.ChnCameraDict[host.Ip];
                    }
                    if (host.ChanelIpList != null)
                    {
                        // Example: ChanelIpList {1:"camA"} and a camera with Ip camA in CameraList
                        // give dict["1"] set to that camera.
                        foreach (int chn in host.ChanelIpList.Keys)
                        {
                            foreach (Camera cam in ConfigSetViewModel.Instance.CameraList)
                            {
                                if (cam.Ip.Equals(host.ChanelIpList[chn]))
                                {
                                    // Skips a camera that already sits in the dictionary under any
                                    // key, so one camera never appears on two channels. Add still
                                    // throws if the channel number as text is already a key, such
                                    // as "0" from an AI camera.
                                    if (!dict.ContainsValue(cam))
                                    {
                                        dict.Add(chn.ToString(), cam);
                                    }
                                    // Stops at the first camera with a matching IP, so later
                                    // cameras with the same IP are never considered for this
                                    // channel.
                                    break;
                                }
                            }
                        }

                    }
                    host.Chanels = dict;
                    // The same dictionary instance is stored in both places, so a change through
                    // one is visible through the other.
                    ConfigSetViewModel.Instance.ChnCameraDict[host.Ip] = dict;
                }
            }
            LocalLog.LogDebug("查询所有的分析主机", "数量", ConfigSetViewModel.Instance.AnalysisLists.Count.ToString());
            return ConfigSetViewModel.Instance.AnalysisLists;
        }
        /// <summary>
        /// Returns a new list on every call, holding active users with every column copied as text.
        /// </summary>
        public List<Model.Users> GetUsers()
        {
            List<Model.Users> ulist = new List<Model.Users>();
            string sql = string.Format("select * from users where status='1'");
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.Users user = new Model.Users();
                    user.Code = dr["code"].ToString();
                    user.Name = dr["name"].ToString();
                    user.Password = dr["password"].ToString();
                    user.Telephone = dr["telephone"].ToString();
                    user.Email = dr["email"].ToString();
                    user.Role = dr["role"].ToString();
                    user.Department = dr["department"].ToString();
                    user.IsReceive = dr["is_receive"].ToString();
                    ulist.Add(user);
                }
            }
            return ulist;
        }
        /// <summary>
        /// Returns every active alarm with an id above the given one, newest first. Ids are fetched
        /// first, then each alarm's full row is fetched separately, so N new alarms cost N+1
        /// queries. The image is attached as base64 only when the picture path exists on this
        /// machine.
        /// </summary>
        public List<Model.RealAlarms> GetNewRealAlarms(int id)
        {
            List<Model.RealAlarms> alarms = new List<Model.RealAlarms>();
            // The id is an int, so it is formatted directly without quoting or escaping.
            string sql = string.Format("select id from v_real_alarm where status='1' and id > {0} order by id desc", id);
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.RealAlarms alarm = new Model.RealAlarms();
                    alarm.Id = Convert.ToInt32(dr["id"]);
                    sql = string.Format("select * from v_real_alarm where id={0}", alarm.Id);
                    DataTable dd = DB.Database.SelectDataTable(sql);
                    if (dd != null)
                    {
                        // Every field is read from the first row of the per-id result.
                        alarm.Camera = dd.Rows[0]["camera"].ToString();
                        alarm.CameraName = dd.Rows[0]["name"].ToString();
                        alarm.AiCode = dd.Rows[0]["ai_code"].ToString();
                        alarm.AiChanel = dd.Rows[0]["ai_chanel"].ToString();
                        alarm.Count = dd.Rows[0]["count"].ToString();
                        alarm.Picture = dd.Rows[0]["alarm_picture"].ToString();
                        alarm.Message = dd.Rows[0]["message"].ToString();
                        alarm.CameraIp = dd.Rows[0]["ip"].ToString();
                        alarm.Address = dd.Rows[0]["position"].ToString();
                        alarm.Seq = dd.Rows[0]["seq"].ToString();
                        alarm.AlarmType = dd.Rows[0]["alarm_type"].ToString();
                        alarm.AlarmGrade = dd.Rows[0]["alarm_grade"].ToString();
                        alarm.AlarmDesc = dd.Rows[0]["alarm_desc"].ToString();
                        alarm.Boxes = dd.Rows[0]["boxes"].ToString();
                        alarm.Time = dd.Rows[0]["time"].ToString();
                        alarm.Position = dd.Rows[0]["position"].ToString();
                        alarm.ImageId = dd.Rows[0]["image_id"].ToString();
                        if (File.Exists(alarm.Picture))
                        {
                            alarm.Image = PictureProcess.ReadPictureToBase64(alarm.Picture);
                        }
                    }
                    alarms.Add(alarm);
                }
            }
            return alarms;
        }
        /// <summary>
        /// Returns the highest active alarm id, or 0 when SelectOne yields an empty string. Passing
        /// the result to GetNewRealAlarms returns only alarms added after this call.
        /// </summary>
        public int GetMaxRealAlarms()
        {
            string sql = string.Format("select max(id) from v_real_alarm where status='1'");
            string maxId = DB.Database.SelectOne(sql);
            if (maxId != "")
            {
                return Convert.ToInt32(maxId);
            }
            return 0;
        }
        /// <summary>
        /// Maps each coal-weight row, including its Id, into a list, newest first. The Id lets the
        /// caller remember the highest one for the next poll.
        /// </summary>
        public List<Model.CoalWeight> GetNewCoalWeight(int id)
        {
            List<Model.CoalWeight> weights = new List<Model.CoalWeight>();
            // With id 0 or below, only the newest row comes back (TOP 1 after select). With a
            // positive id, only rows newer than that id come back, newest first, so the caller can
            // keep the highest id it has seen and poll again.
            string sql = string.Format("select {1} * from v_coal_weight where status='1' {0} order by id desc", id > 0 ? "and id > " + id : "", id > 0 ? "" : "TOP 1");
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.CoalWeight weight = new Model.CoalWeight();
                    weight.Id = Convert.ToInt32(dr["id"]);
                    weight.Camera = dr["camera"].ToString();
                    weight.AiCode = dr["ai_code"].ToString();
                    weight.AiChanel = dr["ai_chanel"].ToString();
                    weight.Message = dr["message"].ToString();
                    weight.PerVolume = dr["per_volume"].ToString();
                    weight.Volume = dr["volume"].ToString();
                    weight.CameraIp = dr["ip"].ToString();
                    weight.Address = dr["position"].ToString();
                    weight.Speed = dr["speed"].ToString();
                    weight.VolumeTs = dr["volume_ts"].ToString();
                    weight.Seq = dr["seq"].ToString();
                    weight.Time = dr["time"].ToString();
                    weights.Add(weight);
                }
            }
            return weights;
        }
        public List<Model.LaserDistance> GetNewLaserDistance(int id)
        {
            List<Model.LaserDistance> ds = new List<Model.LaserDistance>();
            // Uses the same id rule as the coal-weight poll: TOP 1 when id is 0 or below,
            // otherwise every row above id.
            string sql = string.Format("select {1} * from v_laser_distance where status='1' {0} order by id desc", id > 0 ? "and id > " + id : "", id > 0 ? "" : "TOP 1");
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.LaserDistance d = new Model.LaserDistance();
                    d.Id = Convert.ToInt32(dr["id"]);
                    d.Camera = dr["camera"].ToString();
                    d.AiCode = dr["ai_code"].ToString();
                    d.AiChanel = dr["ai_chanel"].ToString();
                    d.Message = dr["message"].ToString();
                    d.CameraIp = dr["ip"].ToString();
                    d.Address = dr["position"].ToString();
                    d.Distance = dr["distance"].ToString();
                    d.Unit = dr["unit"].ToString();
                    d.Seq = dr["seq"].ToString();
                    d.Time = dr["time"].ToString();
                    ds.Add(d);
                }
            }
            return ds;
        }
        /// <summary>
        /// Polls people-count rows with the same id rule as the other GetNew methods. Time is not
        /// read here.
        /// </summary>
        public List<Model.PeopleCount> GetNewPeopleCount(int id)
        {
            List<Model.PeopleCount> ds = new List<Model.PeopleCount>();
            string sql = string.Format("select {1} * from v_people_count where status='1' {0} order by id desc", id > 0 ? "and id > " + id : "", id > 0 ? "" : "TOP 1");
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.PeopleCount d = new Model.PeopleCount();
                    d.Id = Convert.ToInt32(dr["id"]);
                    d.Camera = dr["camera"].ToString();
                    d.AiCode = dr["ai_code"].ToString();
                    d.AiChanel = dr["ai_chanel"].ToString();
                    d.Message = dr["message"].ToString();
                    d.CameraIp = dr["ip"].ToString();
                    d.Address = dr["position"].ToString();
                    d.Count = dr["count"].ToString();
                    d.Seq = dr["seq"].ToString();
                    ds.Add(d);
                }
            }
            return ds;
        }
        /// <summary>
        /// Polls car-plate rows with the same id rule. Time is not read here.
        /// </summary>
        public List<Model.CarPlate> GetNewCarPlate(int id)
        {
            List<Model.CarPlate> ds = new List<Model.CarPlate>();
            string sql = string.Format("select {1} * from v_car_plate where status='1' {0} order by id desc", id > 0 ? "and id > " + id : "", id > 0 ? "" : "TOP 1");
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.CarPlate d = new Model.CarPlate();
                    d.Id = Convert.ToInt32(dr["id"]);
                    d.Camera = dr["camera"].ToString();
                    d.AiCode = dr["ai_code"].ToString();
                    d.AiChanel = dr["ai_chanel"].ToString();
                    d.Message = dr["message"].ToString();
                    d.CameraIp = dr["ip"].ToString();
                    d.Address = dr["position"].ToString();
                    d.Plate = dr["plate"].ToString();
                    d.PlateType = dr["plate_type"].ToString();
                    d.Seq = dr["seq"].ToString();
                    ds.Add(d);
                }
            }
            return ds;
        }
        /// <summary>
        /// Returns active alarms whose time lies from 00:00:00 on the start day to 23:59:59 on the
        /// end day, inclusive. Slashes in the day strings are replaced with dashes, so Y/M/D
        /// becomes Y-M-D. A non-empty hostIp is compared with the ai_code column. A null start, end
        /// or hostIp throws before the try block.
        /// </summary>
        public List<Model.RealAlarms> QueryRealAlarms(string start, string end, string hostIp)
        {
            List<Model.RealAlarms> ds = new List<Model.RealAlarms>();
            string sql = string.Format("select * from v_real_alarm where status='1' and (time between '{0} 00:00:00' and '{1} 23:59:59')", SqlArgs(start.Replace('/', '-'), end.Replace('/', '-')));
            if (hostIp.Length > 0)
            {
                sql += " and ai_code = '" + SqlText(hostIp) + "'";
            }
            sql+=" order by id desc";
            try
            {
                DataTable dt = DB.Database.SelectDataTable(sql);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        Model.RealAlarms alarm = new Model.RealAlarms();
                        alarm.Id = Convert.ToInt32(dr["id"]);
                        alarm.Camera = dr["camera"].ToString();
                        alarm.AiCode = dr["ai_code"].ToString();
                        alarm.AiName = dr["ai_name"].ToString();
                        // An alarm with no ai_name shows its ai_code instead.
                        if (alarm.AiName.Length == 0)
                        {
                            alarm.AiName = alarm.AiCode;
                        }
                        alarm.Time = dr["time"].ToString();
                        alarm.Type = dr["type"].ToString();
                        alarm.AlarmType = dr["alarm_type"].ToString();
                        alarm.AlarmDesc = dr["alarm_desc"].ToString();
                        alarm.AlarmGrade = dr["alarm_grade"].ToString();
                        alarm.AiChanel = dr["ai_chanel"].ToString();
                        alarm.Count = dr["count"].ToString();
                        alarm.Picture = dr["alarm_picture"].ToString();
                        alarm.Message = dr["message"].ToString();
                        alarm.CameraIp = dr["ip"].ToString();
                        alarm.Address = dr["position"].ToString();
                        alarm.Seq = dr["seq"].ToString();
                        alarm.Boxes = dr["boxes"].ToString();
                        alarm.Steps = dr["steps"].ToString();
                        alarm.Zones = dr["zones"].ToString();
                        // object.Equals is true only when the column value is a string equal to
                        // "T". Any other value or type gives false.
                        alarm.IsNotice = dr["is_notice"].Equals("T") ? true : false;
                        alarm.IsUpload = dr["is_upload"].Equals("T") ? true : false;
                        alarm.ImageId = dr["image_id"].ToString();
                        // A picture file present on disk is read as base64. Otherwise the stored
                        // picture text from the picture table, matched by image_id, is used as is,
                        // and with no image_id Image stays unset.
                        if (File.Exists(alarm.Picture))
                        {
                            alarm.Image = PictureProcess.ReadPictureToBase64(alarm.Picture);
                        }
                        else
                        {
                            if (alarm.ImageId.Length > 0)
                            {
                                alarm.Image = DB.Database.SelectOne("select picture from picture where name = '" + SqlText(alarm.ImageId) + "'");
                            }
                        }
                        ds.Add(alarm);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log includes the full SQL text. Alarms built before the failure stay in the
                // returned list.
                LocalLog.LogError("搜索操作出错", "按条件搜索实时报警[" + sql + "]", ex.Message);
            }
            return ds;
        }
        /// <summary>
        /// Same as the three-argument overload but also filtered by alarm_type. This overload does
        /// not read the type column, so alarm.Type stays unset.
        /// </summary>
        public List<Model.RealAlarms> QueryRealAlarms(string start, string end, string hostIp, string alarm_type)
        {
            List<Model.RealAlarms> ds = new List<Model.RealAlarms>();
            string sql = string.Format("select * from v_real_alarm where status='1' and alarm_type='{2}' and (time between '{0} 00:00:00' and '{1} 23:59:59')", SqlArgs(start.Replace('/', '-'), end.Replace('/', '-'), alarm_type));
            if (hostIp.Length > 0)
            {
                sql += " and ai_code = '" + SqlText(hostIp) + "'";
            }
            sql += " order by id desc";
            try
            {
                DataTable dt = DB.Database.SelectDataTable(sql);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        Model.RealAlarms alarm = new Model.RealAlarms();
                        alarm.Id = Convert.ToInt32(dr["id"]);
                        alarm.Camera = dr["camera"].ToString();
                        alarm.AiCode = dr["ai_code"].ToString();
                        alarm.AiName = dr["ai_name"].ToString();
                        if (alarm.AiName.Length == 0)
                        {
                            alarm.AiName = alarm.AiCode;
                        }
                        alarm.Time = dr["time"].ToString();
                        alarm.AlarmType = dr["alarm_type"].ToString();
                        alarm.AlarmDesc = dr["alarm_desc"].ToString();
                        alarm.AlarmGrade = dr["alarm_grade"].ToString();
                        alarm.AiChanel = dr["ai_chanel"].ToString();
                        alarm.Count = dr["count"].ToString();
                        alarm.Picture = dr["alarm_picture"].ToString();
                        alarm.Message = dr["message"].ToString();
                        alarm.CameraIp = dr["ip"].ToString();
                        alarm.Address = dr["position"].ToString();
                        alarm.Seq = dr["seq"].ToString();
                        alarm.Boxes = dr["boxes"].ToString();
                        alarm.Steps = dr["steps"].ToString();
                        alarm.Zones = dr["zones"].ToString();
                        alarm.IsNotice = dr["is_notice"].Equals("T") ? true : false;
                        alarm.IsUpload = dr["is_upload"].Equals("T") ? true : false;
                        alarm.ImageId = dr["image_id"].ToString();
                        if (File.Exists(alarm.Picture))
                        {
                            alarm.Image = PictureProcess.ReadPictureToBase64(alarm.Picture);
                        }
                        else
                        {
                            if (alarm.ImageId.Length > 0)
                            {
                                alarm.Image = DB.Database.SelectOne("select picture from picture where name = '" + SqlText(alarm.ImageId) + "'");
                            }
                        }
                        ds.Add(alarm);
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("搜索操作出错", "按条件搜索护帮报警[" + sql + "]", ex.Message);
            }
            return ds;
        }
        /// <summary>
        /// Unlike the other range queries, this one has no status filter, does not set Id, and has
        /// no try block, so database errors reach the caller.
        /// </summary>
        public List<Model.CoalWeight> QueryCoalWeight(string start, string end, string hostIp)
        {
            List<Model.CoalWeight> ds = new List<Model.CoalWeight>();
            string sql = string.Format("select * from v_coal_weight where (time between '{0} 00:00:00' and '{1} 23:59:59')", SqlArgs(start.Replace('/', '-'), end.Replace('/', '-')));
            if (hostIp.Length > 0)
            {
                sql += " and ai_code = '" + SqlText(hostIp) + "'";
            }
            sql += " order by id desc";
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.CoalWeight weight = new Model.CoalWeight();
                    weight.Camera = dr["camera"].ToString();
                    weight.AiCode = dr["ai_code"].ToString();
                    weight.AiChanel = dr["ai_chanel"].ToString();
                    weight.Message = dr["message"].ToString();
                    weight.PerVolume = dr["per_volume"].ToString();
                    weight.Volume = dr["volume"].ToString();
                    weight.Time = dr["time"].ToString();
                    weight.CameraIp = dr["ip"].ToString();
                    weight.Address = dr["position"].ToString();
                    weight.Speed = dr["speed"].ToString();
                    weight.VolumeTs = dr["volume_ts"].ToString();
                    weight.Seq = dr["seq"].ToString();
                    ds.Add(weight);
                }
            }
            return ds;
        }
        public List<Model.CoalWeight> QueryCoalWeightByDay(string start, string end, string hostIp)
        {
            List<Model.CoalWeight> ds = new List<Model.CoalWeight>();
            // SUBSTRING_INDEX(time,' ',1) keeps the text before the first space, which is the day
            // part of a "day time" value. Volumes are summed per day and rounded to 2 decimals.
            string sql = string.Format("select SUBSTRING_INDEX(time,' ',1) as time, round(sum(volume),2) as sum from v_coal_weight where (time between '{0} 00:00:00' and '{1} 23:59:59')", SqlArgs(start.Replace('/', '-'), end.Replace('/', '-')));
            if (hostIp.Length > 0)
            {
                sql += " and ai_code = '" + SqlText(hostIp) + "'";
            }
            sql += " group by SUBSTRING_INDEX(time,' ',1) order by id desc";
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.CoalWeight weight = new Model.CoalWeight();
                    // Only Time, here the day, and Volume, here the day's sum, are filled in these
                    // aggregate records.
                    weight.Time = dr["time"].ToString();
                    weight.Volume = dr["sum"].ToString();
                    ds.Add(weight);
                }
            }
            return ds;
        }
        public List<Model.CoalWeight> QueryCoalWeightByMonth(string start, string end, string hostIp)
        {
            List<Model.CoalWeight> ds = new List<Model.CoalWeight>();
            // left(time,7) keeps the first seven characters, the year-month prefix of a Y-M-D
            // value, so the sums are per month.
            string sql = string.Format("select left(time,7) as time, round(sum(volume),2) as sum from v_coal_weight where (time between '{0} 00:00:00' and '{1} 23:59:59')", SqlArgs(start.Replace('/', '-'), end.Replace('/', '-')));
            if (hostIp.Length > 0)
            {
                sql += " and ai_code = '" + SqlText(hostIp) + "'";
            }
            sql += " group by left(time,7) order by id desc";
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.CoalWeight weight = new Model.CoalWeight();
                    weight.Time = dr["time"].ToString();
                    weight.Volume = dr["sum"].ToString();
                    ds.Add(weight);
                }
            }
            return ds;
        }
        public List<Model.CoalWeight> QueryCoalWeightByYear(string start, string end, string hostIp)
        {
            List<Model.CoalWeight> ds = new List<Model.CoalWeight>();
            // left(time,4) keeps the year, and yearly sums are rounded to whole numbers.
            string sql = string.Format("select left(time,4) as time, round(sum(volume),0) as sum from v_coal_weight where (time between '{0} 00:00:00' and '{1} 23:59:59')", SqlArgs(start.Replace('/', '-'), end.Replace('/', '-')));
            if (hostIp.Length > 0)
            {
                sql += " and ai_code = '" + SqlText(hostIp) + "'";
            }
            sql += " group by left(time,4) order by id desc";
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.CoalWeight weight = new Model.CoalWeight();
                    weight.Time = dr["time"].ToString();
                    weight.Volume = dr["sum"].ToString();
                    ds.Add(weight);
                }
            }
            return ds;
        }
        /// <summary>
        /// Same date-range and ai_code filtering as QueryRealAlarms, over active laser-distance
        /// rows. Id and Time are not set.
        /// </summary>
        public List<Model.LaserDistance> QueryLaserDistance(string start, string end, string hostIp)
        {
            List<Model.LaserDistance> ds = new List<Model.LaserDistance>();
            string sql = string.Format("select * from v_laser_distance where status='1' and (time between '{0} 00:00:00' and '{1} 23:59:59')", SqlArgs(start.Replace('/', '-'), end.Replace('/', '-')));
            if (hostIp.Length > 0)
            {
                sql += " and ai_code = '" + SqlText(hostIp) + "'";
            }
            sql += " order by id desc";
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.LaserDistance d = new Model.LaserDistance();
                    d.Camera = dr["camera"].ToString();
                    d.AiCode = dr["ai_code"].ToString();
                    d.AiChanel = dr["ai_chanel"].ToString();
                    d.Message = dr["message"].ToString();
                    d.CameraIp = dr["ip"].ToString();
                    d.Address = dr["position"].ToString();
                    d.Distance = dr["distance"].ToString();
                    d.Unit = dr["unit"].ToString();
                    d.Seq = dr["seq"].ToString();
                    ds.Add(d);
                }
            }
            return ds;
        }
        /// <summary>
        /// Same filtering over active people-count rows. Id and Time are not set.
        /// </summary>
        public List<Model.PeopleCount> QueryPeopleCount(string start, string end, string hostIp)
        {
            List<Model.PeopleCount> ds = new List<Model.PeopleCount>();
            string sql = string.Format("select * from v_people_count where status='1' and (time between '{0} 00:00:00' and '{1} 23:59:59')", SqlArgs(start.Replace('/', '-'), end.Replace('/', '-')));
            if (hostIp.Length > 0)
            {
                sql += " and ai_code = '" + SqlText(hostIp) + "'";
            }
            sql += " order by id desc";
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.PeopleCount d = new Model.PeopleCount();
                    d.Camera = dr["camera"].ToString();
                    d.AiCode = dr["ai_code"].ToString();
                    d.AiChanel = dr["ai_chanel"].ToString();
                    d.Message = dr["message"].ToString();
                    d.CameraIp = dr["ip"].ToString();
                    d.Address = dr["position"].ToString();
                    d.Count = dr["count"].ToString();
                    d.Seq = dr["seq"].ToString();
                    ds.Add(d);
                }
            }
            return ds;
        }
        /// <summary>
        /// Same filtering over active car-plate rows. Id and Time are not set.
        /// </summary>
        public List<Model.CarPlate> QueryCarPlate(string start, string end, string hostIp)
        {
            List<Model.CarPlate> ds = new List<Model.CarPlate>();
            string sql = string.Format("select * from v_car_plate where status='1' and (time between '{0} 00:00:00' and '{1} 23:59:59')", SqlArgs(start.Replace('/', '-'), end.Replace('/', '-')));
            if (hostIp.Length > 0)
            {
                sql += " and ai_code = '" + SqlText(hostIp) + "'";
            }
            sql += " order by id desc";
            DataTable dt = DB.Database.SelectDataTable(sql);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Model.CarPlate d = new Model.CarPlate();
                    d.Camera = dr["camera"].ToString();
                    d.AiCode = dr["ai_code"].ToString();
                    d.AiChanel = dr["ai_chanel"].ToString();
                    d.Message = dr["message"].ToString();
                    d.CameraIp = dr["ip"].ToString();
                    d.Address = dr["position"].ToString();
                    d.Plate = dr["plate"].ToString();
                    d.PlateType = dr["plate_type"].ToString();
                    d.Seq = dr["seq"].ToString();
                    ds.Add(d);
                }
            }
            return ds;
        }
        /// <summary>
        /// Inserts one camera row and returns InsertDataTable's result, or false after logging an
        /// exception.
        /// </summary>
        public bool WriteCamera(Camera camera)
        {
            // Indexes 0 to 18 are quoted string literals, and 19 to 24 are inserted bare. X, Y,
            // Chanel and OnvifChn go in as numbers, IsVoice as the bare word True or False, and
            // IsAICamera as 1 or 0.
            string sql = string.Format("insert into camera (uid,url,ip,port,user,password,status,name,description,code,type,ai_code,ai_ip,ai_port,ai_user,ai_passwd,department,position,stream_type,x,y,is_voice,chanel,is_ai,onvif_chn) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','{12}','{13}','{14}','{15}','{16}','{17}','{18}',{19},{20},{21},{22},{23},{24})", SqlArgs(camera.Uid, camera.Url, camera.Ip, camera.Port, camera.User, camera.Passwd, camera.Status, camera.Name, camera.Description, camera.Code, camera.Type, camera.HostCode, camera.HostIp, camera.HostPort, camera.HostUser, camera.HostPasswd, camera.Department, camera.Address, camera.StreamType, camera.X, camera.Y, camera.IsVoice, camera.Chanel, (camera.IsAICamera ? 1 : 0), camera.OnvifChn));
            try
            {
                return DB.Database.InsertDataTable(sql);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("写表操作出错", "写入摄像头信息", ex.Message);
                return false;
            }
        }
        public bool WriteRealAlarm(Model.RealAlarms item)
        {
            // Status is fixed at '1' so the row shows up in the active-alarm queries. A null
            // NoticeTime or UploadTime is replaced by the current local time in the current
            // culture's format. LINES is a MySQL reserved word, so lines is backquoted.
            string sql = string.Format("insert into real_alarm (`status`,camera,ai_code,ai_name,ai_chanel,seq,type,time,alarm_picture,message,notice_time,is_notice,upload_time,is_upload,alarm_type,start_time,stop_time,image_id,alarm_desc,alarm_grade,count,boxes,steps,zones,`lines`) values('1','{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','{12}','{13}','{14}','{15}','{16}','{17}','{18}','{19}','{20}','{21}','{22}','{23}')", SqlArgs(item.Camera, item.AiCode, item.AiName, item.AiChanel, item.Seq, item.Type, item.Time, item.Picture, item.Message, item.NoticeTime == null? System.DateTime.Now.ToString(): item.NoticeTime, item.IsNotice, item.UploadTime==null? System.DateTime.Now.ToString(): item.UploadTime, item.IsUpload, item.AlarmType, item.StartTime, item.StopTime, item.ImageId, item.AlarmDesc, item.AlarmGrade, item.Count, item.Boxes, item.Steps, item.Zones, item.Lines));
            try
            {
                // The insert's return value is not checked. The method returns false only when an
                // exception is thrown.
                DB.Database.InsertDataTable(sql);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("写表操作出错", "写入实时报警", ex.Message);
                return false;
            }
            return true;
        }
        public bool WriteCoalWeight(Model.CoalWeight item)
        {
            // No status column is written, and QueryCoalWeight does not filter on status, so these
            // rows are still returned there.
            string sql = string.Format("insert into coal_weight (camera,ai_code,ai_chanel,seq,time,message,per_volume,volume,speed,volume_ts) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')", SqlArgs(item.Camera, item.AiCode, item.AiChanel, item.Seq, item.Time, item.Message, item.PerVolume, item.Volume, item.Speed, item.VolumeTs));
            try
            {
                return DB.Database.InsertDataTable(sql);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("写表操作出错", "写入煤量", ex.Message);
                return false;
            }
        }
        public bool WriteLaserDistance(Model.LaserDistance item)
        {
            // Status is fixed at '1'. Unlike WriteRealAlarm, null notice or upload times are
            // passed on as they are, which Format renders as an empty string.
            string sql = string.Format("insert into laser_distance (status,camera,ai_code,ai_name,ai_chanel,seq,type,time,message,notice_time,is_notice,upload_time,is_upload,distance,unit) values('1','{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','{12}','{13}')", SqlArgs(item.Camera, item.AiCode, item.AiName, item.AiChanel, item.Seq, item.Type, item.Time, item.Message, item.NoticeTime, item.IsNotice, item.UploadTime, item.IsUpload, item.Distance, item.Unit));
            try
            {
                return DB.Database.InsertDataTable(sql);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("写表操作出错", "写入距离", ex.Message);
                return false;
            }
        }
        public bool WriteCarPlate(Model.CarPlate item)
        {
            // Same layout as the laser-distance insert, with plate and plate_type as the last two
            // values.
            string sql = string.Format("insert into car_plate (status,camera,ai_code,ai_name,ai_chanel,seq,type,time,message,notice_time,is_notice,upload_time,is_upload,plate,plate_type) values('1','{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','{12}','{13}')", SqlArgs(item.Camera, item.AiCode, item.AiName, item.AiChanel, item.Seq, item.Type, item.Time, item.Message, item.NoticeTime, item.IsNotice, item.UploadTime, item.IsUpload, item.Plate, item.PlateType));
            try
            {
                return DB.Database.InsertDataTable(sql);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("写表操作出错", "写入车牌", ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Copies the in-memory AnalysisLists into the aiboard table. If the table has no rows, or
        /// the query yields null, every host is inserted. Otherwise hosts whose ip already has a
        /// row are updated and the rest are inserted. Table rows with no matching host in memory
        /// are left untouched. Errors are logged per host, and the method returns true on every
        /// path.
        /// </summary>
        public bool UpdateAllHosts()
        {
            string sql = string.Format("select id,status,ip,port,user,password,chanels from aiboard");
            try
            {
                DataTable dt = DB.Database.SelectDataTable(sql);
                if (dt == null || dt.Rows.Count == 0)
                {
                    foreach (AnalysisHost h in ConfigSetViewModel.Instance.AnalysisLists)
                    {
                        // Placeholder {1} appears twice, so both name and description get the
                        // host's Name. chanel_count is 0, and a null ChanelIpList is stored as the
                        // JSON text null.
                        sql = string.Format("insert into aiboard (code,name,description,status,address,ip,port,user,password,chanel_count,brand,chanels) values ('{0}','{1}','{1}','1','{2}','{3}','{4}','{5}','{6}',0,'{7}','{8}')", SqlArgs(h.Code, h.Name, h.Address, h.Ip, h.Port, h.User, h.Passwd, h.Brand, JsonConvert.SerializeObject(h.ChanelIpList)));
                        try
                        {
                            DB.Database.InsertDataTable(sql);
                        }
                        catch (Exception ex)
                        {
                            LocalLog.LogError("更新表操作出错", "增加所有分析主机：" + h.Ip, ex.Message);
                        }
                    }
                    return true;
                }
                foreach (AnalysisHost host in ConfigSetViewModel.Instance.AnalysisLists)
                {
                    bool exist = false;
                    // A linear scan of the fetched rows per host, matching on the exact ip text.
                    foreach (DataRow dr in dt.Rows)
                    {
                        string ip = dr["ip"].ToString();
                        if (ip.Equals(host.Ip))
                        {
                            exist = true;
                            break;
                        }
                    }
                    if (exist)
                    {
                        string chn = JsonConvert.SerializeObject(host.ChanelIpList);
                        // The update keys on ip and leaves code and status unchanged.
                        sql = string.Format("update aiboard set port='{0}',user='{1}',password='{2}',name='{3}',description='{4}',address='{5}',brand='{6}',chanels='{7}' where ip='{8}'", SqlArgs(host.Port, host.User, host.Passwd, host.Name, host.Description, host.Address, host.Brand, chn, host.Ip));
                        try
                        {
                            DB.Database.UpdataDataTable(sql);
                        }
                        catch (Exception ex)
                        {
                            LocalLog.LogError("更新表操作出错", "更新所有分析主机：" + host.Ip, ex.Message);
                        }
                    }
                    else
                    {
                        sql = string.Format("insert into aiboard (code,name,description,status,address,ip,port,user,password,chanel_count,brand,chanels) values ('{0}','{1}','{1}','1','{2}','{3}','{4}','{5}','{6}',0,'{7}','{8}')", SqlArgs(host.Code, host.Name, host.Address, host.Ip, host.Port, host.User, host.Passwd, host.Brand, JsonConvert.SerializeObject(host.ChanelIpList)));
                        try
                        {
                            DB.Database.InsertDataTable(sql);
                        }
                        catch (Exception ex)
                        {
                            LocalLog.LogError("更新表操作出错", "新增所有分析主机：" + host.Ip, ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("更新表操作出错", "更新所有分析主机", ex.Message);
            }
            return true;
        }
        /// <summary>
        /// Updates the aiboard row with the host's ip. ip is always in the SET list, and every
        /// other field is added only when it is non-empty, or above 0 for the port. Example: Port
        /// "0" and Name "A", with the rest empty, gives SET ip='x',name='A'. A non-numeric Port
        /// makes Convert.ToInt32 throw before the try block. The method returns false on every
        /// path.
        /// </summary>
        public bool UpdateHost(AnalysisHost host)
        {
            string pramas = "ip='" + SqlText(host.Ip) + "'";
            if (Convert.ToInt32(host.Port) > 0)
            {
                pramas += ",port='" + SqlText(host.Port) + "'";
            }
            if (host.Code.Length > 0)
            {
                pramas += ",code='" + SqlText(host.Code) + "'";
            }
            if (host.Name.Length > 0)
            {
                pramas += ",name='" + SqlText(host.Name) + "'";
            }
            if (host.User.Length > 0)
            {
                pramas += ",user='" + SqlText(host.User) + "'";
            }
            if (host.Passwd.Length > 0)
            {
                pramas += ",password='" + SqlText(host.Passwd) + "'";
            }
            if (host.Brand.Length > 0)
            {
                pramas += ",brand='" + SqlText(host.Brand) + "'";
            }
            string sql = string.Format("update aiboard set {0} where ip='{1}'", pramas, SqlText(host.Ip));
            try
            {
                DB.Database.UpdataDataTable(sql);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("更新表操作出错", "更新指定分析主机", ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Walks the camera rows with ai_ip equal to hostIp and looks in HostCameras for a camera
        /// on that host with the same ip. If one is found and the row's port, user or password
        /// differ from that camera's host credentials, the aiboard row keyed by the camera ip is
        /// updated. If none is found and no host with that IP is in AnalysisLists, a host row is
        /// inserted whose name, code, description, address and ip are all hostIp, with brand HT.
        /// AnalysisLists is not changed, so each unmatched row in one call inserts again.
        /// </summary>
        public bool UpdateAllCameras(string hostIp)
        {
            string sql = string.Format("select * from camera where ai_ip='{0}'", SqlText(hostIp));
            try
            {
                DataTable dt = DB.Database.SelectDataTable(sql);
                // A null table makes this loop throw. The outer catch logs it, and the method
                // returns false.
                foreach (DataRow dr in dt.Rows)
                {
                    bool exist = false;
                    string ip = dr["ip"].ToString();
                    Camera vc = null;
                    foreach (Camera c in ConfigSetViewModel.Instance.HostCameras)
                    {
                        if (!hostIp.Equals(c.HostIp))
                        {
                            continue;
                        }
                        if (ip.Equals(c.Ip))
                        {
                            exist = true;
                            vc = c;
                            break;
                        }
                    }
                    if (exist)
                    {
                        // The row's plain port, user and password columns are compared with the
                        // in-memory camera's Host* fields.
                        if (!(dr["port"].ToString().Equals(vc.HostPort) && dr["user"].ToString().Equals(vc.HostUser) && dr["password"].ToString().Equals(vc.HostPasswd)))
                        {
                            sql = string.Format("update aiboard set port='{1}',user='{2}',password='{3}' where ip='{0}'", SqlArgs(ip, vc.HostPort, vc.HostUser, vc.HostPasswd));
                            try
                            {
                                DB.Database.UpdataDataTable(sql);
                            }
                            catch (Exception ex)
                            {
                                LocalLog.LogError("更新表操作出错", "更新所有摄像头：" + ip, ex.Message);
                            }
                        }
                    }
                    else if (!ConfigSetViewModel.Instance.AnalysisLists.Exists(h => h.Ip.Equals(hostIp)))
                    {
                        // No camera in memory here, so a host that is not yet known is added
                        // from the row's own ai_ fields.
                        sql = string.Format("insert into aiboard (name,code,description,status,address,ip,port,user,password,chanel_count,brand) values ('{0}','{0}','{0}','1','{0}','{0}','{1}','{2}','{3}',0,'HT')", SqlArgs(hostIp, dr["ai_port"].ToString(), dr["ai_user"].ToString(), dr["ai_passwd"].ToString()));
                        try
                        {
                            DB.Database.InsertDataTable(sql);
                        }
                        catch (Exception ex)
                        {
                            LocalLog.LogError("更新表操作出错", "新增所有摄像头：" + hostIp, ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LocalLog.LogError("更新表操作出错", "更新所有摄像头", ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Overwrites every column of the camera row with this Id and returns UpdataDataTable's
        /// result, or false after logging. Here x and y are quoted, is_voice is the bare True or
        /// False, and is_ai is 1 or 0.
        /// </summary>
        public bool UpdateCamera(Camera camera)
        {
            string sql = string.Format("update camera set uid='{0}',url='{1}',ip='{2}',port='{3}',user='{4}',password='{5}',status='{6}',name='{7}',description='{8}',code='{9}',type='{10}',ai_code='{11}',ai_ip='{12}',ai_port='{13}',ai_user='{14}',ai_passwd='{15}',department='{16}',position='{17}',stream_type='{18}',x='{19}',y='{20}',is_voice={21},chanel='{22}',is_ai={23},onvif_chn={24} where id={25}", SqlArgs(camera.Uid, camera.Url, camera.Ip, camera.Port, camera.User, camera.Passwd, camera.Status, camera.Name, camera.Description, camera.Code, camera.Type, camera.HostCode, camera.HostIp, camera.HostPort, camera.HostUser, camera.HostPasswd, camera.Department, camera.Address, camera.StreamType, camera.X, camera.Y, camera.IsVoice, camera.Chanel, camera.IsAICamera?1:0, camera.OnvifChn, camera.Id));
            try
            {
                return DB.Database.UpdataDataTable(sql);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("更新表操作出错", "更新摄像头：" + camera.Ip, ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Deletes softly by setting status '0'. The row stays in the table, but GetCameras no
        /// longer loads it.
        /// </summary>
        public bool DeleteCamera(int id)
        {
            string sql = string.Format("update camera set status='0' where id={0}", id);
            try
            {
                return DB.Database.UpdataDataTable(sql);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("更新表操作出错", "删除摄像头：" + id, ex.Message);
                return false;
            }
        }
        public int UserEdit(Model.Users user, bool isupdate = false)
        {
            return 0;
        }
        /// <summary>
        /// Runs the stored procedure BackupAlarm with the day count as its only argument. Errors
        /// are logged and nothing is returned.
        /// </summary>
        public static void CleanData(int days)
        {
            string sql = string.Format("call BackupAlarm({0})", days);
            try
            {
                DB.Database.UpdataDataTable(sql);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("清理表操作出错", "移动到历史表", ex.Message);
            }
        }
    }
}
