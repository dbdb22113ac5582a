/*
 * Reads and writes alarm log entries, AI board names, and weight and distance measurements through
 * hand-built SQL, escaping each string value with Escape. Alarm status is stored as an integer
 * that indexes _status; new entries get 1, and the list and update methods translate between
 * number and label. DeleteAlarmLog only sets status 0 and GetAllAlarmLog lists rows above 0, so a
 * deleted entry drops out of the list while its row stays. Weight and distance come either as
 * typed lists over a time range or as raw tables for one day.
 */
using AiVideoSystem.DB;
using AiVideoSystem.Model;
using System;
using System.Collections.Generic;
using System.Data;

namespace AiVideoSystem.Logic
{
    class MessageLogic
    {
        /// <summary>
        /// The index equals the stored alarm_status, 0 to 3; GetAllAlarmLog maps number to label
        /// and UpdateAlarmLog maps back with Array.IndexOf, so reordering or renaming entries
        /// changes what existing rows mean.
        /// </summary>
        public string[] _status = { "撤消", "正常", "已上报", "结束" };
        public string[] _control = { "处理一", "处理二", "处理三" };
        public string[] _level = { "1", "2", "3" };

        public MessageLogic() {}
        public bool AddAlarmLog(Message model)
        {
            // An entry is added only when v_alarm_log has no status-1 entry for the same camera
            // and alarm code; otherwise true comes back without an insert, so repeated triggers of
            // an open alarm collapse into one row.
            string query = string.Format("SELECT COUNT(*) FROM v_alarm_log WHERE alarm_status='1' AND alarm_camera='{0}' AND code='{1}'", Escape(model.CameraCode), Escape(model.Code));
            string count = Database.SelectOne(query);
            // SelectOne returns the count as text, so the test is against the string "0".
            if (count.Equals("0"))
            {
                // New entries always start at status 1; alarm_time takes model.Time as given.
                query = string.Format("INSERT INTO alarm_log (alarm_status,alarm_camera,code,name,message,persons,phones,type,alarm_time) VALUES('1','{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}')",
                                Escape(model.CameraCode), Escape(model.Code), Escape(model.Name), Escape(model.MessageInfo), Escape(model.Persons), Escape(model.Phones), Escape(model.Type), Escape(model.Time));
                return Database.InsertDataTable(query);
            } else
            {
                return true;
            }
        }
        
        public List<Message> GetAllAlarmLog()
        {
            List<Message> messages = new List<Message>();
            // Status-0 rows are left out; oldest id first.
            string query = string.Format("SELECT * FROM v_alarm_log WHERE alarm_status > 0 order by id");
            DataTable table = Database.SelectDataTable(query);

            foreach (DataRow row in table.Rows)
            {
                Message message = new Message();
                message.ID = row["id"].ToString();
                message.Code = row["code"].ToString();
                message.Name = row["name"].ToString();
                message.CameraCode = row["alarm_camera"].ToString();
                message.CameraName = row["camera_name"].ToString();
                message.Level = row["level"].ToString();
                message.Type = row["type"].ToString();

                int x, y, status;
                // Non-numeric or empty x, y or status read as 0, since TryParse then outputs 0.
                int.TryParse(row["x"].ToString(), out x);
                int.TryParse(row["y"].ToString(), out y);
                message.X = x;
                message.Y = y;
                message.Phones = row["phones"].ToString();
                message.Persons = row["persons"].ToString();
                message.Time = row["alarm_time"].ToString();
                int.TryParse(row["alarm_status"].ToString(), out status);
                // A status from 0 to 3 maps to its label; any other stored value throws
                // IndexOutOfRangeException and the method returns no rows.
                message.Status = _status[status];
                message.PushTime = row["push_time"].ToString();
                message.RetrunTime = row["return_time"].ToString();
                message.Result = row["result"].ToString();
                message.MessageInfo = row["message"].ToString();
                messages.Add(message);
            }
            return messages;
        }

        public bool GetAllAlarmLog(string time, string camera_code, string alarm_code)
        {
            return true;
        }

        public bool DeleteAlarmLog(Message model)
        {
            // Soft delete: the row stays, but status 0 hides it from GetAllAlarmLog and from
            // AddAlarmLog's open-entry check, so the same alarm can be logged again.
            string query = string.Format("UPDATE alarm_log SET alarm_status='0' WHERE id = '{0}'", Escape(model.ID));
            return Database.UpdataDataTable(query);
        }

        public bool UpdateAlarmLog(Message model)
        {
            // Label back to number, e.g. the third label gives 2; a label not in _status gives -1,
            // which is written as is.
            string query = string.Format("UPDATE alarm_log SET alarm_status='{0}' WHERE id = '{1}'", Array.IndexOf(_status, model.Status), Escape(model.ID));
            return Database.UpdataDataTable(query);
        }

        public Dictionary<string, string> GetAllAiBoard()
        {
            // Only active boards (status 1); the result maps code to name, and a null table gives
            // an empty map.
            string query = string.Format("SELECT code,name FROM ai WHERE status='1'");
            DataTable table = Database.SelectDataTable(query);

            Dictionary<string, string> board = new Dictionary<string, string>();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // Dictionary.Add throws on a repeated code, so codes must be unique among
                    // active boards.
                    board.Add(row["code"].ToString(), row["name"].ToString());
                }
            }
            return board;
        }

        public bool AddWeight(Weight item)
        {
            // Every value, numeric ones included, is written as a quoted string literal.
            string query = string.Format("INSERT INTO weight (code,name,chanel,time,per_volume,volume,speed,unit) VALUES('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}')",
                                           Escape(item.Code), Escape(item.Name), Escape(item.Chanel), Escape(item.Time), Escape(item.PerVolume), Escape(item.Volume), Escape(item.Speed), Escape(item.Unit));
            return Database.InsertDataTable(query);
        }

        public List<Weight> QueryWeight(string start, string end, string code)
        {
            // BETWEEN includes both ends. An empty code drops the code filter, while a null code
            // throws at Length.
            string query = string.Format("SELECT id,code,name,chanel,time,per_volume,volume,speed,unit FROM weight WHERE time BETWEEN '{0}' AND '{1}'", Escape(start), Escape(end));
            if (code.Length > 0)
            {
                query = query + " AND code='" + Escape(code) + "'";
            }
            query += " ORDER BY id";

            List<Weight> _weight = new List<Weight>();
            // A null table gives an empty list.
            DataTable table = Database.SelectDataTable(query);
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    Weight item = new Weight();
                    item.ID = row["id"].ToString();
                    item.Code = row["code"].ToString();
                    item.Name = row["name"].ToString();
                    item.Chanel = row["chanel"].ToString();
                    item.Time = row["time"].ToString();
                    item.PerVolume = row["per_volume"].ToString();
                    item.Volume = row["volume"].ToString();
                    item.Speed = row["speed"].ToString();
                    item.Unit = row["unit"].ToString();
                    _weight.Add(item);
                }
            }
            return _weight;
        }

        public DataTable QueryWeightTable(string day, string code)
        {
            // DATE_FORMAT turns time into zero-padded year-month-day text, so day must use the
            // same form to match; unlike QueryWeight, the table is returned as is, null included.
            string query = string.Format("SELECT id,code,name,chanel,time,per_volume,volume,speed,unit FROM weight WHERE DATE_FORMAT(time,'%Y-%m-%d')='{0}'", Escape(day));
            if (code.Length > 0)
            {
                query = query + " AND code='" + Escape(code) + "'";
            }
            query += " ORDER BY id";
            return Database.SelectDataTable(query);
        }

        public bool AddDistance(Disdance item)
        {
            string query = string.Format("INSERT INTO distance (code,name,chanel,time,distance,unit)" + "VALUES('{0}', '{1}', '{2}', '{3}', '{4}', '{5}')",
                                          item.Code, item.Name, item.Chanel, item.Time, item.Distance, item.Unit);
            return true;
        }

        public List<Disdance> QueryDistance(string start, string end, string code)
        {
            // Same range and code rules as QueryWeight, applied to the distance table.
            string query = string.Format("SELECT id,code,name,chanel,time,distance,unit FROM distance WHERE time BETWEEN '{0}' AND '{1}'", Escape(start), Escape(end));
            if (code.Length > 0)
            {
                query = query + " AND code='" + Escape(code) + "'";
            }
            query += " ORDER BY id";

            List<Disdance> _disdance = new List<Disdance>();
            DataTable table = Database.SelectDataTable(query);
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    Disdance item = new Disdance();
                    item.ID = row["id"].ToString();
                    item.Code = row["code"].ToString();
                    item.Name = row["name"].ToString();
                    item.Chanel = row["chanel"].ToString();
                    item.Time = row["time"].ToString();
                    item.Distance = row["distance"].ToString();
                    item.Unit = row["unit"].ToString();
                    _disdance.Add(item);
                }
            }
            return _disdance;
        }

        public DataTable QueryDistanceTable(string day, string code)
        {
            // Same day match as QueryWeightTable, on the distance table.
            string query = string.Format("SELECT id,code,name,chanel,time,distance,unit FROM distance WHERE DATE_FORMAT(time,'%Y-%m-%d')='{0}'", Escape(day));
            if (code.Length > 0)
            {
                query = query + " AND code='" + Escape(code) + "'";
            }
            query += " ORDER BY id";
            return Database.SelectDataTable(query);
        }

        private static string Escape(object value)
        {
            // Doubles single quotes so values stay inside their literals; null becomes an empty
            // string.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
