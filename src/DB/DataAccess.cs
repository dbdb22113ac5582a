/*
 * Runs SQL against SQL Server or MySQL. The connection string is chosen from app settings by
 * DBType and passed once through DecryptDES when Database is first used. Each Database method
 * sends the statement to SQLServer only when DBType is exactly "MSSQL", and to MySQL otherwise.
 * Four of them catch and log exceptions and then return false or null. The two image methods
 * always open a SqlConnection and bind the bytes as @image, and DataModel builds the login lookup
 * on top of Database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using AiVideoSystem.ViewModel;

using Core.DBService;
using Core.IO;
using AiVideoSystem.Common.Encryp;

namespace AiVideoSystem.DB
{
     #region 数据库服务
    static class Database
    {
        static string dbType;//当前数据库类型
        private static string _conStr;//数据库连接字符串
        /// <summary>
        /// 构造函数
        /// </summary>
        static Database()
        {
            dbType = ConfigurationManager.AppSettings["DBType"];
            _conStr = string.Empty;
            switch (dbType)
            {
                case "MSSQL":
                    _conStr =  ConfigurationManager.AppSettings["DBMSConStr"];
                    break;
                case "MySQL":
                    _conStr =  ConfigurationManager.AppSettings["DBMyConStr"];
                    break;
                default:
                    _conStr = ConfigurationManager.AppSettings["DBMSConStr"];
                    break;
            }
            // DecryptDES returns its input when decryption fails, so a connection string stored
            // without encryption is used as written.
            _conStr = EncryptUtil.DecryptDES(_conStr, "YOUR_KEY");
        }
        #region 基础数据操作
        /// <summary>
        /// 连接检测
        /// </summary>
        /// <returns>成功</returns>
        public static bool IsConnection()
        {
            bool boo = false;
            try
            {
                boo = dbType == "MSSQL" ? SQLServer.IsConnection(_conStr) : MySQL.IsConnection(_conStr);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("DB", "捕获到Exception", ex.Message);
            }
            return boo;
        }
        /// <summary>
        /// 选择方法，DataTable类型返回
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataTable SelectDataTable(string sql)
        {
            DataTable dt = null;
            try
            {
                // MySQL has no TOP, so "SELECT TOP 1 * FROM t" becomes "SELECT  * FROM t LIMIT
                // 1;". IndexOf > 0 holds whenever "TOP 1" appears after the first character.
                if (dbType == "MySQL" && sql.IndexOf("TOP 1") > 0)
                {
                    sql = sql.Replace("TOP 1", "");
                    sql += " LIMIT 1;";
                }
                dt = dbType == "MSSQL" ? SQLServer.SelectDataTable(sql, _conStr) : MySQL.SelectDataTable(sql, _conStr);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("DB", "捕获到Exception", ex.Message);
            }
            // A caught exception leaves dt null, so callers must check for null before reading
            // rows.
            return dt;
        }
        public static string SelectOne(string sql)
        {
            if (dbType == "MySQL" && sql.IndexOf("TOP 1") > 0)
            {
                sql = sql.Replace("TOP 1", "");
                sql += " LIMIT 1;";
            }
            // There is no try here, so a failed query throws to the caller, and SelectOne applies
            // the same TOP 1 rewrite as SelectDataTable.
            return dbType == "MSSQL" ? SQLServer.SelectOne(sql, _conStr) : MySQL.SelectOne(sql, _conStr);
        }

            
        /// <summary>
        /// 更新方法
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static bool UpdataDataTable(string sql)
        {
            bool boo = false;
            try
            {
                boo = dbType == "MSSQL" ? SQLServer.UpdataDataTable(sql, _conStr) : MySQL.UpdataDataTable(sql, _conStr);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("DB", "捕获到Exception", ex.Message);
            }
            return boo;
        }
        /// <summary>
        /// 插入方法
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static bool InsertDataTable(string sql)
        {
            bool boo = false;
            try
            {
                boo = dbType == "MSSQL" ? SQLServer.InsertDataTable(sql, _conStr) : MySQL.InsertDataTable(sql, _conStr);
            }
            catch (Exception ex)
            {
                LocalLog.LogError("DB", "捕获到Exception", ex.Message);
            }
            return boo;
        }
        public static bool InsertData(string sql, byte[] imageBytes)
        {
            // Uses SqlConnection whatever DBType is. The SQL must reference the @image parameter,
            // which carries the bytes as VarBinary.
            using (SqlConnection con = new SqlConnection(_conStr))
            {
                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    try
                    {
                        con.Open();
                        SqlParameter pImgList = new SqlParameter("@image", SqlDbType.VarBinary);
                        pImgList.Value = imageBytes;
                        cmd.Parameters.Add(pImgList);
                        int nr = cmd.ExecuteNonQuery();
                        con.Close();
                        // Returns true once ExecuteNonQuery returns, even if no row was affected;
                        // any exception gives false without logging.
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }
        public static bool UpdateData(string sql, byte[] imageBytes)
        {
            using (SqlConnection con = new SqlConnection(_conStr))
            {
                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    try
                    {
                        con.Open();
                        SqlParameter pImgList = new SqlParameter("@image", SqlDbType.VarBinary);
                        pImgList.Value = imageBytes;
                        cmd.Parameters.Add(pImgList);
                        int nr = cmd.ExecuteNonQuery();
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }

        #endregion
    }
    #endregion

    #region 数据更新

    public static class DataModel
    {
        static DataModel()
        {
        }

        public static bool IsConnection()
        {
            return Database.IsConnection();
        }
        
        public static string GetPassword(string user, out string name, out int id, out string role)
        {
            name = string.Empty;
            id = 0; role = string.Empty;
            try
            {
                // Single quotes are doubled and a null user becomes empty. Only rows with status =
                // 1 match, and SelectDataTable rewrites TOP 1 for MySQL.
                string sqlComm = string.Format("SELECT TOP 1 * FROM users WHERE code = '{0}' and status = 1", (user ?? string.Empty).Replace("'", "''"));
                DataTable dtLogin = Database.SelectDataTable(sqlComm);
                // No match or a failed query returns the empty string; the out values were reset
                // above, so they are set on every path.
                if (dtLogin == null || dtLogin.Rows.Count == 0) return string.Empty;
                name = Convert.ToString(dtLogin.Rows[0]["name"]);
                id = Convert.ToInt32(dtLogin.Rows[0]["id"]);
                role = Convert.ToString(dtLogin.Rows[0]["Role"]);
                return Convert.ToString(dtLogin.Rows[0]["password"]);
            }
            catch (Exception ex)
            {
                LocalLog.LogError(ex.StackTrace, "捕获到Exception", ex.Message);
                return string.Empty;
            }
        }

        public static bool GetAlarms()
        {
            return true;
        }
    }
    #endregion
}
