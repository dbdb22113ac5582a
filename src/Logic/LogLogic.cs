/*
 * Writes client operation records to the logs table and reads them back by time range, with
 * optional filters on operator name, position and host. Queries are built as text, with each
 * string value passed through Escape so an embedded single quote is doubled. The host column comes
 * from IP, looked up once when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using AiVideoSystem.DB;
using AiVideoSystem.ViewModel;
using static Core.IO.LocalLog;

namespace AiVideoSystem.Logic
{
    class LogLogic
    {
        public static string IP = GetAddressIP();

        /// <summary>
        /// 添加操作日志
        /// </summary>
        public static void AddOperatorLog(string operatorName, string operatoreType, string data)
        {
            // operator is inserted unquoted as the numeric user ID, position is always the fixed
            // client-action label and url a single space; time comes from DateTime.Now.ToString(),
            // so its text follows the current culture.
            string query = string.Format("INSERT INTO logs (operator,position,module,type,data,host,time,operator_name,url) VALUES ({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')",
                ConfigSetViewModel.Instance.UserID, "客户端行为", Escape(operatorName), Escape(operatoreType), Escape(data), IP, DateTime.Now.ToString(), Escape(ConfigSetViewModel.Instance.UserName), " ");

            try
            {
                Database.InsertDataTable(query);
            }
            catch (Exception ex) {
                // A failed insert is only logged; the caller gets no signal.
                LogError("写操作日志", "捕获到Exception", ex.Message);
            }
        }

        //查询操作日志
        public static List<OperatorLog> QueryOperatorLog(string start, string end, string name, string position="", string host="")
        {
            // An empty filter is left out of the WHERE clause; a null filter throws at Length,
            // before the try.
            List<OperatorLog> operatorLogs = new List<OperatorLog>();
            string query = string.Format("SELECT * FROM logs WHERE time BETWEEN '{0}' AND '{1}'", Escape(start), Escape(end));
            if (name.Length > 0)
            {
                query = query + " AND operator_name='" + Escape(name) + "'";
            }
            if (position.Length > 0)
            {
                query = query + " AND position='" + Escape(position) + "'";
            }
            if (host.Length > 0)
            {
                query = query + " AND host='" + Escape(host) + "'";
            }
            // Newest records first.
            query += " ORDER BY time DESC";
            try
            {
                // A conversion error in any row, such as a non-numeric operator, ends the loop; it
                // is logged and the rows read before it are still returned.
                DataTable table = Database.SelectDataTable(query);
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        OperatorLog item = new OperatorLog();
                        item.Id = Convert.ToInt32(row["id"]);
                        item.Operator = Convert.ToInt32(row["operator"].ToString());
                        item.Position = row["position"].ToString();
                        item.Module = row["module"].ToString();
                        item.Type = row["type"].ToString();
                        item.Data = row["data"].ToString();
                        item.Host = row["host"].ToString();
                        item.Time = row["time"].ToString();
                        item.Name = row["operator_name"].ToString();
                        item.Url = row["url"].ToString();

                        operatorLogs.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("查询操作日志", "捕获到Exception", ex.Message);
            }
     
            return operatorLogs;
        }

        //本机IP地址
        private static string GetAddressIP()
        {
            string AddressIP = string.Empty;
            // Keeps the last IPv4 (InterNetwork) address in the host's DNS entry, not the first,
            // and returns an empty string when there is none.
            foreach (IPAddress _IPAddress in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (_IPAddress.AddressFamily.ToString() == "InterNetwork")
                {
                    AddressIP = _IPAddress.ToString();
                }
            }
            return AddressIP;
        }

        private static string Escape(object value)
        {
            // Doubles single quotes so a value stays inside its quoted SQL literal, e.g. it's
            // becomes it''s; null becomes an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

    }

    /// <summary>
    /// 操作日志类
    /// </summary>
    class OperatorLog
    {
        /// <summary>
        /// Operator holds the user ID written by AddOperatorLog, Name the user name, and Time the
        /// database value as text.
        /// </summary>
        public int Id { get; set; }
        public int Operator { get; set; }
        public string Position { get; set; }
        public string Module { get; set; }
        public string Type { get; set; }
        public string Data { get; set; }
        public string Host { get; set; }
        public string Time { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
