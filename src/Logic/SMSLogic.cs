/*
 * Reads SMS recipients and pending warning, maintenance and calibration records from a SQL Server
 * database, marks records as sent, and looks up today's send history per client and code. The
 * three Get*Info methods only run stored procedures and return their tables.
 */
using AiVideoSystem.DB;
using System;
using System.Data;

namespace AiVideoSystem.Logic
{
    class SMSLogic
    {
        public SMSLogic() { }

        /// <summary>
        /// Returns three parts joined by ';': query-string style receiver parameters, then names
        /// and phones, each followed by a comma. Two users named n1 and n2 with phones t1 and t2
        /// give "&amp;message.receiver[0]=t1&amp;message.receiver[1]=t2;n1,n2,;t1,t2,". With no
        /// users it returns ";;", so splitting on ';' still gives three parts.
        /// </summary>
        public string GetAllUserTelephone()
        {
            string query = $"SELECT * FROM dbo.users WHERE is_receive = 1 and status = 1";
            DataTable table = Database.SelectDataTable(query);

            if (table.Rows.Count > 0)
            {
                string tel = string.Empty;
                string name = string.Empty;
                string phone = string.Empty;
                int count = 0;
                foreach (DataRow row in table.Rows)
                {
                    tel += "&message.receiver[" + count.ToString() + "]=" + row["telephone"].ToString();
                    name += row["name"].ToString() + ",";
                    phone += row["telephone"].ToString() + ",";
                    count++;
                }
                return tel + ";" + name + ";" + phone;
            }
            else
            {
                return ";;";
            }
        }

        public DataTable GetWarningInfo()
        {
            string query = $"EXEC [p_sms_warning_get]";
            return Database.SelectDataTable(query);
        }

        public DataTable GetMaintainInfo()
        {
            string query = $"EXEC [p_sms_maintain_get]";
            return Database.SelectDataTable(query);
        }

        public DataTable GetCalibrationInfo()
        {
            string query = $"EXEC [p_sms_calibration_get]";
            return Database.SelectDataTable(query);
        }

        public void UpdateWarning(string id)
        {
            // Marks one warning record as sent; the update's result is not passed back, and
            // UpdateMaintain does the same for maintenance records.
            string query = $"update warning_record set is_send = 1 where id = '{Escape(id)}'";
            Database.UpdataDataTable(query);
        }

        public void UpdateMaintain(string id)
        {
            string query = $"update maintain_record set is_send = 1 where id = '{Escape(id)}'";
            Database.UpdataDataTable(query);
        }

        public DataTable CheckWarningCount(string client, string code)
        {
            // Matches records sent today for this client and code; the date string must match
            // what style 120 produces from time (yyyy-mm-dd).
            string query = $"select * from message_send_history where client = '{Escape(client)}' and code = '{Escape(code)}' and convert(varchar(10),[time],120) = '{System.DateTime.Now.ToString("yyyy-MM-dd")}'";
            return Database.SelectDataTable(query);
        }

        private static string Escape(object value)
        {
            // Doubles single quotes so the id and other values stay inside their quoted literals;
            // null becomes an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
