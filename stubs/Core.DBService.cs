// 替身：Core.DBService 数据库访问库。MySQL 经 MySqlConnector，SQLServer 经 System.Data.SqlClient，真实执行 SQL。
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using MySqlConnector;

namespace Core.DBService
{
    public static class MySQL
    {
        public static bool IsConnection(string conStr) { return Sql.IsConnection(new MySqlConnection(conStr)); }

        public static DataTable SelectDataTable(string sql, string conStr) { return Sql.SelectDataTable(new MySqlConnection(conStr), sql); }

        public static string SelectOne(string sql, string conStr) { return Sql.SelectOne(new MySqlConnection(conStr), sql); }

        public static bool UpdataDataTable(string sql, string conStr) { Sql.Execute(new MySqlConnection(conStr), sql); return true; }

        public static bool InsertDataTable(string sql, string conStr) { return Sql.Execute(new MySqlConnection(conStr), sql) > 0; }
    }

    public static class SQLServer
    {
        public static bool IsConnection(string conStr) { return Sql.IsConnection(new SqlConnection(conStr)); }

        public static DataTable SelectDataTable(string sql, string conStr) { return Sql.SelectDataTable(new SqlConnection(conStr), sql); }

        public static string SelectOne(string sql, string conStr) { return Sql.SelectOne(new SqlConnection(conStr), sql); }

        public static bool UpdataDataTable(string sql, string conStr) { Sql.Execute(new SqlConnection(conStr), sql); return true; }

        public static bool InsertDataTable(string sql, string conStr) { return Sql.Execute(new SqlConnection(conStr), sql) > 0; }
    }

    /// <summary>
    /// 两种数据库共用的 ADO.NET 操作
    /// </summary>
    internal static class Sql
    {
        public static bool IsConnection(DbConnection con)
        {
            using (con)
            {
                try
                {
                    con.Open();
                    return con.State == ConnectionState.Open;
                }
                catch (DbException)
                {
                    return false;
                }
            }
        }

        public static DataTable SelectDataTable(DbConnection con, string sql)
        {
            using (con)
            using (DbCommand cmd = Command(con, sql))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// 第一行第一列；无行或 NULL 时为空串
        /// </summary>
        public static string SelectOne(DbConnection con, string sql)
        {
            using (con)
            using (DbCommand cmd = Command(con, sql))
            {
                object value = cmd.ExecuteScalar();
                return value == null || value is DBNull ? string.Empty : Convert.ToString(value);
            }
        }

        public static int Execute(DbConnection con, string sql)
        {
            using (con)
            using (DbCommand cmd = Command(con, sql))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        private static DbCommand Command(DbConnection con, string sql)
        {
            con.Open();
            DbCommand cmd = con.CreateCommand();
            cmd.CommandText = sql;
            return cmd;
        }
    }
}
