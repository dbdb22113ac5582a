/*
 * Loads every row of the alarm table into Alarm objects, copying only the code and name columns;
 * database nulls become empty strings through ToString, and an empty table gives an empty list.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using AiVideoSystem.DB;
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using Core.IO;

namespace AiVideoSystem.Logic
{
    class AlarmLogic
    {
        public AlarmLogic() { }

        public List<Alarm> GetAllAlarm()
        {
            string query = string.Format("SELECT * FROM alarm");
            DataTable table = Database.SelectDataTable(query);

            List<Alarm> alarms = new List<Alarm>();
            foreach (DataRow row in table.Rows)
            {
                Alarm alarm = new Alarm();
                alarm.Code = row["code"].ToString();
                alarm.Name = row["name"].ToString();
                alarms.Add(alarm);
            }

            return alarms;
        }

        public bool Add(Alarm model)
        {
            return true;
        }

        public bool Delete(Alarm model)
        {
            return true;
        }

        public bool Update(Alarm model)
        {
            return true;
        }
    }
}
