/*
 * Runs commands on the database in the EMilan connection string, through whatever provider that
 * entry names. Every public method gets a new open connection from OpenCommand; reader-based
 * methods pass CloseConnection so that closing the reader closes it, and the others dispose it in
 * a using block.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SystemClass
{
    public static class GlobalConnection
    {
        /// <summary>
        /// The caller owns the returned command and its open connection. Names get an @ prefix and
        /// pair with values by position; with no names, paramValues may be null, as the callers
        /// below pass.
        /// </summary>
        private static DbCommand OpenCommand(string text, CommandType type, string[] paramNames, object[] paramValues)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["EMilan"];
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            DbCommand command = connection.CreateCommand();
            command.CommandText = text;
            command.CommandType = type;
            for (int i = 0; i < paramNames.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@" + paramNames[i];
                parameter.Value = paramValues[i];
                command.Parameters.Add(parameter);
            }
            return command;
        }

        public static void GetDataTable(DataTable dataTable, string spName)
        {
            dataTable.Load(OpenCommand(spName, CommandType.StoredProcedure, new string[0], null).ExecuteReader(CommandBehavior.CloseConnection));
        }

        public static DataSet ExecuteQuery(string query)
        {
            DataSet dataSet = new DataSet();
            // The first result table is named Table.
            dataSet.Load(OpenCommand(query, CommandType.Text, new string[0], null).ExecuteReader(CommandBehavior.CloseConnection), LoadOption.OverwriteChanges, "Table");
            return dataSet;
        }

        public static string ExecuteSPReturnString(string spName, string[] paramNames, object[] paramValues, DbTransaction transaction)
        {
            DbCommand command = OpenCommand(spName, CommandType.StoredProcedure, paramNames, paramValues);
            command.Transaction = transaction;
            using (command.Connection)
            {
                // Null or DBNull results come back as an empty string.
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        public static void SetAddDataXML(string spName, DataSet dataSet, long id, string[] paramNames, object[] paramValues)
        {
            // Prepends @XML, the DataSet's XML, and @ID to the caller's parameters, which must not
            // be null; for example, names {IsLink} with values {1} send @XML, @ID and @IsLink.
            DbCommand command = OpenCommand(spName, CommandType.StoredProcedure, new string[] { "XML", "ID" }.Concat(paramNames).ToArray(), new object[] { dataSet.GetXml(), id }.Concat(paramValues).ToArray());
            using (command.Connection)
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
