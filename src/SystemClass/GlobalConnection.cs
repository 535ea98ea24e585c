using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SystemClass
{
    public static class GlobalConnection
    {
        private static DbCommand OpenCommand(string text, CommandType type, string[] paramNames, object[] paramValues, DbTransaction transaction)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["EMilan"];
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            DbCommand command = connection.CreateCommand();
            command.CommandText = text;
            command.CommandType = type;
            command.Transaction = transaction;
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
            using (DbCommand command = OpenCommand(spName, CommandType.StoredProcedure, new string[0], new object[0], null))
            using (command.Connection)
            {
                dataTable.Load(command.ExecuteReader());
            }
        }

        public static DataSet ExecuteQuery(string query)
        {
            DataSet dataSet = new DataSet();
            using (DbCommand command = OpenCommand(query, CommandType.Text, new string[0], new object[0], null))
            using (command.Connection)
            {
                dataSet.Load(command.ExecuteReader(), LoadOption.OverwriteChanges, "Table");
            }
            return dataSet;
        }

        public static string ExecuteSPReturnString(string spName, string[] paramNames, object[] paramValues, DbTransaction transaction)
        {
            using (DbCommand command = OpenCommand(spName, CommandType.StoredProcedure, paramNames, paramValues, transaction))
            using (command.Connection)
            {
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        public static void SetAddDataXML(string spName, DataSet dataSet, long id, string[] paramNames, object[] paramValues)
        {
            string[] names = new string[] { "XML", "ID" }.Concat(paramNames).ToArray();
            object[] values = new object[] { dataSet.GetXml(), id }.Concat(paramValues).ToArray();
            using (DbCommand command = OpenCommand(spName, CommandType.StoredProcedure, names, values, null))
            using (command.Connection)
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
