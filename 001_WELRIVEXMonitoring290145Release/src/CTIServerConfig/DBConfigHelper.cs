/*
 * Static helpers that talk to SQL Server through ADO.NET or ODBC. The two connection checks build
 * their own connection from their arguments and return the service_broker_guid of the database
 * reached, so callers can compare two routes to the same server. Every other method opens a new
 * connection from the shared SQLConnection string on each call, so that string must be set first.
 * SystemMetaInfo is used as a name/content table: values are read raw and then turned into bool or
 * Guid, and written with update-or-insert. The memory methods read and change the "max server
 * memory (MB)" option and convert between MB and GB.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlClient;
using CTIServerConfig.Models;

namespace CTIServerConfig
{
    /// <summary>
    /// Database access of the setup: connection checks, SystemMetaInfo values, organizations and SQL Server memory.
    /// </summary>
    public static class DBConfigHelper
    {
        // identifies a database whatever the way it is reached (ADO.NET or ODBC)
        private const String C_DATABASE_ID_QUERY = "SELECT service_broker_guid FROM sys.databases WHERE name = DB_NAME()";
        /// <summary>
        /// Option name shared by the read and the write, so both act on the same server setting.
        /// </summary>
        private const String C_MAX_SERVER_MEMORY = "max server memory (MB)";

        /// <summary>
        /// Connection string used by every method except the two checks; while it is unset, their
        /// Open call throws.
        /// </summary>
        public static String SQLConnection { get; set; }

        /// <summary>
        /// Uses a 5 second connect timeout so that a wrong server fails fast, and leaves
        /// SQLConnection untouched; login and query errors reach the caller.
        /// </summary>
        public static Guid CheckADOConnection(String server, String dbName, String user, String pwd)
        {
            String connectionString = "Persist Security Info=False;" + "User ID=" + user + ";Password=" + pwd +
                ";Initial Catalog=" + dbName + ";Server=" + server + ";Connect Timeout=5";
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                return (Guid)new SqlCommand(C_DATABASE_ID_QUERY, conn).ExecuteScalar();
            }
        }

        public static Guid CheckODBCConnection(String dsn, String user, String pwd)
        {
            using (OdbcConnection conn = new OdbcConnection("DSN=" + dsn + ";UID=" + user + ";PWD=" + pwd))
            {
                conn.Open();
                // Goes through ToString and new Guid, so the result is the same whether the driver
                // returns a Guid or its text.
                return new Guid(new OdbcCommand(C_DATABASE_ID_QUERY, conn).ExecuteScalar().ToString());
            }
        }

        /// <summary>
        /// Returns MetaContent of the matching row: null when no row matches, DBNull.Value when the
        /// column is NULL.
        /// </summary>
        private static Object ReadMetaInfoValue(String metaName)
        {
            using (SqlConnection conn = new SqlConnection(SQLConnection))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand("SELECT [MetaContent] FROM [SystemMetaInfo] WHERE MetaName=@metaName", conn);
                cmd.Parameters.AddWithValue("@metaName", metaName);
                return cmd.ExecuteScalar();
            }
        }

        public static bool GetBoolValue(String metaName)
        {
            Object value = ReadMetaInfoValue(metaName);
            // Only text equal to "true" in any letter case gives true, so "True" gives true; a
            // missing row, NULL, "1" or "yes" give false.
            return value != null && value != DBNull.Value && value.ToString().ToUpper() == "TRUE";
        }

        public static Guid GetGuidValue(String metaName)
        {
            Object value = ReadMetaInfoValue(metaName);
            Guid res;
            // A missing row or text that is not a Guid gives Guid.Empty; DBNull turns into empty
            // text, which fails TryParse.
            return (value != null && Guid.TryParse(value.ToString(), out res)) ? res : Guid.Empty;
        }

        public static void WriteMetaInfoValue(String metaName, String metaContent)
        {
            using (SqlConnection conn = new SqlConnection(SQLConnection))
            {
                conn.Open();
                // One batch: the UPDATE replaces the content of every row with that name, and only
                // if it touched no row is a new row inserted.
                SqlCommand cmd = new SqlCommand(
                    "UPDATE [SystemMetaInfo] SET MetaContent=@metaContent WHERE MetaName=@metaName " +
                    "IF @@ROWCOUNT = 0 INSERT INTO [SystemMetaInfo] (MetaName, MetaContent) VALUES (@metaName, @metaContent)", conn);
                cmd.Parameters.AddWithValue("@metaName", metaName);
                cmd.Parameters.AddWithValue("@metaContent", metaContent);
                cmd.ExecuteNonQuery();
            }
        }

        public static List<Organization> GetAvailableOrganizations()
        {
            List<Organization> res = new List<Organization>();
            using (SqlConnection conn = new SqlConnection(SQLConnection))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand("SELECT [OrganizationID], [OrganizationName] FROM [dbo].[Organization] ORDER BY [OrganizationName]", conn);
                using (SqlDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        // An empty table gives an empty list; a NULL id or name makes GetGuid or
                        // GetString throw.
                        res.Add(new Organization(rd.GetGuid(0), rd.GetString(1)));
                    }
                }
            }
            return res;
        }

        public static Double GetLimitSQLServerMemory_GB()
        {
            using (SqlConnection conn = new SqlConnection(SQLConnection))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand("SELECT value_in_use FROM sys.configurations WHERE name = @name", conn);
                cmd.Parameters.AddWithValue("@name", C_MAX_SERVER_MEMORY);
                return Convert.ToDouble(cmd.ExecuteScalar()) / 1024.0;
            }
        }

        public static void SetMaxSQLServerMemory_GB(Double limit_GB)
        {
            using (SqlConnection conn = new SqlConnection(SQLConnection))
            {
                conn.Open();
                // The memory limit is an advanced option, so 'show advanced options' is switched
                // on first, and each RECONFIGURE applies the change before it.
                SqlCommand cmd = new SqlCommand(
                    "EXEC sp_configure 'show advanced options', 1; RECONFIGURE; " +
                    "EXEC sp_configure @name, @value; RECONFIGURE;", conn);
                cmd.Parameters.AddWithValue("@name", C_MAX_SERVER_MEMORY);
                // GB to MB, truncated: 2.5 gives 2560, 0.0015 gives 1 (1.536 truncated).
                cmd.Parameters.AddWithValue("@value", (Int32)(limit_GB * 1024));
                cmd.ExecuteNonQuery();
            }
        }
    }
}
