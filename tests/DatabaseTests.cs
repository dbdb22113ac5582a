/*
 * Exercises AiLogic, Database, LogLogic and DataModel against a live database. Each test writes
 * rows tagged with its own host code, then reads them back through the query methods to check
 * order, filtering, sums, and the moved or deleted state. Apart from CleanData and the schema's
 * built-in admin user, every check filters on host, so tests do not see each other's rows. Raw SQL
 * through Database seeds rows that the logic layer has no writer for, and reads results back
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AiVideoSystem.DB;
using AiVideoSystem.Logic;
using AiVideoSystem.Model;
using AiVideoSystem.ViewModel;
using Xunit;

namespace AiVideoSystem.Tests
{
    /// <summary>
    /// 经数据库的作业；按序运行，因为 CleanData 会移动所有过期报警
    /// </summary>
    [Collection("Database")]
    public class DatabaseTests
    {
        /// <summary>
        /// A fresh AiLogic for every test, since xUnit builds a new instance of the class per test.
        /// CleanData, by contrast, is called statically.
        /// </summary>
        private readonly AiLogic logic = new AiLogic();
        // 每个测试用自己的分析主机编码，互不干扰
        private readonly string host = "T" + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>
        /// Gives the date offset days from today as yyyy-MM-dd, e.g. Day(-1) is yesterday. Dates
        /// read back are compared in this form.
        /// </summary>
        private static string Day(int offset)
        {
            return DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Builds an alarm whose AiCode is this test's host, so host-filtered queries see only this
        /// test's alarms. Only type and time vary; every other field is fixed.
        /// </summary>
        private RealAlarms Alarm(string type, string time)
        {
            return new RealAlarms { Camera = "10.0.0.1", AiCode = host, AiChanel = "1", Seq = "1", Type = "HIK", Time = time, AlarmType = type, Message = "{}" };
        }

        [Fact]
        public void WrittenAlarmsComeBackFromQueryRealAlarms()
        {
            // Written out of type order: RQ_001 at 08:00, then XW_001 at 09:00.
            Assert.True(logic.WriteRealAlarm(Alarm("RQ_001", Day(0) + " 08:00:00")));
            Assert.True(logic.WriteRealAlarm(Alarm("XW_001", Day(0) + " 09:00:00")));

            // A start date with slashes and an end date with dashes both match today. The expected
            // order, XW_001 before RQ_001, shows that results come newest first.
            List<RealAlarms> all = logic.QueryRealAlarms(Day(0).Replace('-', '/'), Day(0), host);
            Assert.Equal(new[] { "XW_001", "RQ_001" }, all.Select(a => a.AlarmType));

            // Passing an alarm type narrows the same range to that type alone.
            List<RealAlarms> intrusions = logic.QueryRealAlarms(Day(0), Day(0), host, "RQ_001");
            Assert.Equal("RQ_001", Assert.Single(intrusions).AlarmType);

            // A range ending yesterday misses both of today's alarms.
            Assert.Empty(logic.QueryRealAlarms(Day(-3), Day(-1), host));
        }

        [Fact]
        public void AlarmPictureComesFromTheFileElseFromThePictureTable()
        {
            // A temp file holding bytes 1, 2, 3, whose Base64 form is AQID.
            string file = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            RealAlarms withFile = Alarm("RQ_001", Day(0) + " 08:00:00");
            withFile.Picture = file;
            withFile.ImageId = "unused";
            // This alarm points at a file that does not exist, so its image has to come from the
            // picture row whose name equals its ImageId.
            RealAlarms stored = Alarm("RQ_001", Day(0) + " 09:00:00");
            stored.Picture = "/no/such/file.jpg";
            stored.ImageId = host;
            Assert.True(logic.WriteRealAlarm(withFile));
            Assert.True(logic.WriteRealAlarm(stored));
            // Picture row keyed by host, holding the text QUJD.
            Assert.True(Database.InsertDataTable("insert into picture (name,picture) values ('" + host + "','QUJD')"));

            List<RealAlarms> alarms = logic.QueryRealAlarms(Day(0), Day(0), host);

            // Newest first. The 09:00 alarm gets the table value unchanged. The 08:00 alarm's
            // ImageId matches no picture row, so AQID can only come from reading its file.
            Assert.Equal(new[] { "QUJD", "AQID" }, alarms.Select(x => x.Image));
            // 读完图片后文件已关闭，可以独占打开
            using (new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None)) { }
            System.IO.File.Delete(file);
        }

        [Fact]
        public void CoalReadingsAreSummedByDayMonthAndYear()
        {
            // Five readings of 1.25 each: two on 5 March, one on 6 March, one in April 2021 and
            // one in 2022. Times are written with slashes and milliseconds.
            foreach (string time in new[] { "2021/03/05 08:00:00.000", "2021/03/05 20:00:00.000", "2021/03/06 08:00:00.000", "2021/04/01 08:00:00.000", "2022/01/01 08:00:00.000" })
            {
                Assert.True(logic.WriteCoalWeight(new CoalWeight { Camera = host, AiCode = host, AiChanel = "1", Seq = "1", Time = time, Message = "{}", PerVolume = "50", Volume = "1.25", Speed = "2.5", VolumeTs = "1614931200" }));
            }

            // Keys come back as dashed dates. 5 March sums its two readings: 1.25 + 1.25 = 2.5.
            var byDay = logic.QueryCoalWeightByDay("2021-03-05", "2021-03-06", host).ToDictionary(w => w.Time, w => double.Parse(w.Volume));
            Assert.Equal(new Dictionary<string, double> { { "2021-03-05", 2.5 }, { "2021-03-06", 1.25 } }, byDay);

            // The three March readings sum to 3 × 1.25 = 3.75 and April stays at 1.25. The 2022
            // reading lies outside this range.
            var byMonth = logic.QueryCoalWeightByMonth("2021-01-01", "2021-12-31", host).ToDictionary(w => w.Time, w => double.Parse(w.Volume));
            Assert.Equal(new Dictionary<string, double> { { "2021-03", 3.75 }, { "2021-04", 1.25 } }, byMonth);

            // The 2021 total is 4 × 1.25 = 5.
            var byYear = logic.QueryCoalWeightByYear("2021-01-01", "2022-12-31", host).ToDictionary(w => w.Time, w => double.Parse(w.Volume));
            Assert.Equal(new Dictionary<string, double> { { "2021", 5 }, { "2022", 1 } }, byYear);
        }

        [Fact]
        public void GetNewCoalWeightGivesOnlyRowsAfterTheIdWithTheirIds()
        {
            // Three rows that differ only in Seq, so the ids read back below can be told apart.
            foreach (string seq in new[] { "1", "2", "3" })
            {
                Assert.True(logic.WriteCoalWeight(new CoalWeight { Camera = host, AiCode = host, AiChanel = "1", Seq = seq, Time = "2021/03/05 08:00:00.000", Message = "{}", PerVolume = "50", Volume = "1", Speed = "2", VolumeTs = "1614931200" }));
            }
            // Ids in insert order; ids[0] is the oldest of the three rows.
            int[] ids = Database.SelectDataTable("select id from coal_weight where ai_code='" + host + "' order by id").Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r["id"])).ToArray();

            List<CoalWeight> newer = logic.GetNewCoalWeight(ids[0]);

            // Only the two rows with an id above ids[0] come back, highest id first, each with Id
            // filled from the table.
            Assert.Equal(new[] { (ids[2], "3"), (ids[1], "2") }, newer.Select(w => (w.Id, w.Seq)));
        }

        [Fact]
        public void LaserDistancesAndCarPlatesKeepToTheirOwnQueries()
        {
            // The laser and plate rows share camera, host and day. The plate row has empty
            // channel, seq and plate fields and is still accepted.
            Assert.True(logic.WriteLaserDistance(new LaserDistance { Camera = "C1", AiCode = host, AiChanel = "1", Seq = "1", Time = "2021-03-05 08:00:00", Message = "{}", Distance = "12.5", Unit = "m" }));
            Assert.True(logic.WriteCarPlate(new CarPlate { Camera = "C1", AiCode = host, AiChanel = "", Seq = "", Time = "2021-03-05 09:00:00", Message = "{}", Plate = "", PlateType = "" }));

            // Each query returns only its own kind: one laser row with its distance, and one plate
            // row with its message.
            Assert.Equal("12.5", Assert.Single(logic.QueryLaserDistance("2021-03-05", "2021-03-05", host)).Distance);
            Assert.Equal("{}", Assert.Single(logic.QueryCarPlate("2021-03-05", "2021-03-05", host)).Message);
            // A direct count shows that the plate was not also written into laser_distance.
            Assert.Equal("1", Database.SelectOne("select count(*) from laser_distance where ai_code='" + host + "'"));
        }

        [Fact]
        public void CameraIsWrittenUpdatedAndDeleted()
        {
            // The code is the host value so the new row can be found by code. The Id is then read
            // from the table, not taken from WriteCamera.
            Camera camera = new Camera { Code = host, Name = "前摄像头", Ip = "10.0.0.2", User = "admin", IsVoice = true, Chanel = 1 };
            Assert.True(logic.WriteCamera(camera));
            camera.Id = Convert.ToInt32(Database.SelectOne("select id from camera where code='" + host + "'"));

            camera.Name = "后摄像头";
            camera.IsVoice = false;
            // The update is matched on Id and changes both the name and the voice flag.
            Assert.True(logic.UpdateCamera(camera));
            Assert.Equal("后摄像头", Database.SelectOne("select name from camera where id=" + camera.Id));

            Assert.True(logic.DeleteCamera(camera.Id));
            // Counting this id's rows whose status is not '0' passes whether DeleteCamera removes
            // the row or sets its status to '0'.
            Assert.Equal("0", Database.SelectOne("select count(*) from camera where status <>'0' and id=" + camera.Id));
        }

        [Fact]
        public void OperatorLogIsFilteredByDateAndName()
        {
            // Template for logs rows: {0} is the time and {1} the operator name. Everything else
            // is fixed, with operator 1.
            string insert = "INSERT INTO logs (operator,position,module,type,data,host,time,operator_name,url) VALUES (1,'客户端行为','用户操作','登录','',' ','{0}','{1}',' ')";
            Assert.True(Database.InsertDataTable(string.Format(insert, "2021-03-05 08:00:00", host)));
            Assert.True(Database.InsertDataTable(string.Format(insert, "2021-03-07 08:00:00", host)));
            // Three rows: in range with the host name, out of range (7 March) with the host name,
            // and in range with host + "x".
            Assert.True(Database.InsertDataTable(string.Format(insert, "2021-03-05 09:00:00", host + "x")));

            // The range 5 March 00:00 to 6 March 00:00 with name host leaves one row. host + "x"
            // is not matched, so the name is not compared as a prefix.
            List<OperatorLog> logs = LogLogic.QueryOperatorLog("2021-03-05 00:00:00", "2021-03-06 00:00:00", host);

            OperatorLog log = Assert.Single(logs);
            Assert.Equal(host, log.Name);
            Assert.Equal(1, log.Operator);

            // 姓名为空时不按姓名过滤
            var names = LogLogic.QueryOperatorLog("2021-03-05 00:00:00", "2021-03-06 00:00:00", "").Select(x => x.Name).ToList();
            Assert.Contains(host, names);
            Assert.Contains(host + "x", names);
        }

        [Fact]
        public void TopOneIsRewrittenForMySql()
        {
            // Two users with the same code; 乙 gets the higher id.
            Assert.True(Database.InsertDataTable("insert into users (code,name) values ('" + host + "','甲')"));
            Assert.True(Database.InsertDataTable("insert into users (code,name) values ('" + host + "','乙')"));

            // The TOP 1 form goes straight to SelectDataTable; exactly one row must come back, the
            // one with the highest id.
            var table = Database.SelectDataTable("SELECT TOP 1 name FROM users WHERE code = '" + host + "' ORDER BY id DESC");

            Assert.Equal("乙", Assert.Single(table.Rows.Cast<System.Data.DataRow>())["name"]);
        }

        [Fact]
        public void GetPasswordFindsOnlyActiveUsers()
        {
            // The stored password is the encoded form, and GetPassword hands back that same
            // encoded string.
            string coded = Password.Encode("123456");
            string insert = "insert into users (code,name,password,role,status) values ('{0}','{1}','" + coded + "','{2}',{3})";
            // host is an active user (status 1) and host + "d" an inactive one (status 0).
            Assert.True(Database.InsertDataTable(string.Format(insert, host, "张三", "admin", 1)));
            Assert.True(Database.InsertDataTable(string.Format(insert, host + "d", "李四", "user", 0)));
            int expectedId = Convert.ToInt32(Database.SelectOne("select id from users where code='" + host + "'"));

            string name, role;
            int id;
            // For an active user, returns the encoded password and fills name, id and role from
            // that user's row.
            Assert.Equal(coded, DataModel.GetPassword(host, out name, out id, out role));
            Assert.Equal(("张三", expectedId, "admin"), (name, id, role));
            Assert.Equal("张三", logic.GetUsers().Single(u => u.Code == host).Name);

            // An inactive user gives an empty password and an empty name; an unknown code also
            // gives an empty password.
            Assert.Equal("", DataModel.GetPassword(host + "d", out name, out id, out role));
            Assert.Equal("", name);
            Assert.Equal("", DataModel.GetPassword(host + "x", out name, out id, out role));

            // 数据库结构自带的用户：README 中的 admin / admin
            Assert.Equal(Password.Encode("admin"), DataModel.GetPassword("admin", out name, out id, out role));
            Assert.Equal("admin", role);
        }

        [Fact]
        public void CleanDataMovesOldAlarmsToHistory()
        {
            // One alarm 40 days old and one 1 day old.
            Assert.True(logic.WriteRealAlarm(Alarm("RQ_001", Day(-40) + " 08:00:00")));
            Assert.True(logic.WriteRealAlarm(Alarm("RQ_001", Day(-1) + " 08:00:00")));

            // Keeping 30 days puts the 40-day alarm past the limit and leaves the 1-day alarm
            // within it.
            AiLogic.CleanData(30);

            string where = " where ai_code='" + host + "'";
            // The alarm left in real_alarm is yesterday's, and the one found in real_alarm_history
            // is the 40-day-old one.
            Assert.Equal(Day(-1), Convert.ToDateTime(Database.SelectOne("select time from real_alarm" + where)).ToString("yyyy-MM-dd"));
            Assert.Equal(Day(-40), Convert.ToDateTime(Database.SelectOne("select time from real_alarm_history" + where)).ToString("yyyy-MM-dd"));
        }
    }
}
