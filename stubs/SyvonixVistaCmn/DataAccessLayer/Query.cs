// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace SyvonixVistaCmn.DataAccessLayer
{
    /// <summary>
    /// Runs SQL on the database named by the connection string "SyvonixVista". Each connection
    /// runs in MSSQL mode, so names may be quoted as [Name]. Failures return null / -1 and set
    /// LastException.
    /// </summary>
    public class Query
    {
        public Exception LastException { get; private set; }

        public static string ConnectionString
        {
            get
            {
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["SyvonixVista"];
                return settings != null ? settings.ConnectionString : Environment.GetEnvironmentVariable("SYVONIXVISTA_DB");
            }
        }

        public static string FormatString(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// A reader that closes its connection when it is closed.
        /// </summary>
        public IDataReader GetReader(string sql, IDictionary<string, object> parameters = null)
        {
            MySqlConnection connection = null;
            try
            {
                connection = Open();
                return Command(connection, sql, parameters).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                LastException = ex;
                if (connection != null)
                {
                    connection.Dispose();
                }
                return null;
            }
        }

        /// <summary>
        /// Runs a statement; returns the rows affected, or -1 on failure.
        /// </summary>
        public int Execute(string sql, IDictionary<string, object> parameters = null)
        {
            try
            {
                using (MySqlConnection connection = Open())
                {
                    return Command(connection, sql, parameters).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
                return -1;
            }
        }

        /// <summary>
        /// The first column of the first row, or null.
        /// </summary>
        public object Scalar(string sql, IDictionary<string, object> parameters = null)
        {
            try
            {
                using (MySqlConnection connection = Open())
                {
                    object value = Command(connection, sql, parameters).ExecuteScalar();
                    return value == DBNull.Value ? null : value;
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        }

        private static MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(ConnectionString);
            connection.Open();
            using (MySqlCommand mode = new MySqlCommand("SET SESSION sql_mode='MSSQL'", connection))
            {
                mode.ExecuteNonQuery();
            }
            return connection;
        }

        private static MySqlCommand Command(MySqlConnection connection, string sql, IDictionary<string, object> parameters)
        {
            MySqlCommand command = new MySqlCommand(sql, connection);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                }
            }
            return command;
        }
    }
}
