// Stand-in for SQL Server: the company database is the XML file that the connection string names,
// beside the program; commands answer what EMilan sends from that file.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Stubs
{
    public class SqlServerStandIn : DbProviderFactory
    {
        public static readonly SqlServerStandIn Instance = new SqlServerStandIn();

        public override DbConnection CreateConnection() => new StandInConnection();
    }

    public class StandInConnection : DbConnection
    {
        public DataSet Data = new DataSet();
        public override string ConnectionString { get; set; }
        public override string Database => "";
        public override string DataSource => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)new DbConnectionStringBuilder { ConnectionString = ConnectionString }["Data Source"]);
        public override string ServerVersion => "";
        /// <summary>
        /// Always reports Open, unlike SqlConnection, which reports Closed before Open and after
        /// Close; Close does nothing here.
        /// </summary>
        public override ConnectionState State => ConnectionState.Open;
        public override void ChangeDatabase(string databaseName) { }
        public override void Open() => Data.ReadXml(DataSource);
        public override void Close() { }
        /// <summary>
        /// Transactions are refused with NotSupportedException, unlike SqlConnection, which
        /// supports them.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();
        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };
    }

    public class StandInCommand : DbCommand
    {
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get; } = new SqlCommand().Parameters;
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new SqlParameter();
        /// <summary>
        /// The behavior argument is ignored, so CommandBehavior.CloseConnection has no effect here,
        /// unlike SqlCommand, which closes the connection when the reader closes.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Run().CreateDataReader();
        public override object ExecuteScalar() => Run().Rows.Cast<DataRow>().Select(row => row[0]).FirstOrDefault();
        public override int ExecuteNonQuery() => Run().Rows.Count;

        private string Parameter(string name) => Convert.ToString(Parameters["@" + name].Value);

        private DataTable Run()
        {
            StandInConnection connection = (StandInConnection)Connection;
            DataSet data = connection.Data;
            DataTable result = new DataTable("Table");
            result.Columns.Add();
            if (CommandText == "uspUploadsForUPCMapping")
            {
                foreach (DataRow product in data.Tables["tblProd_Mas"].Rows)
                {
                    result.Rows.Add(string.Join("|", "UPC|ProductCode|NameToDisplay|Pack|CompanyName|PTS|PTR|MRP|GenericName".Split('|').Select(column => product[column])));
                }
            }
            else if (CommandText == "uspIsMasterIDExist" && data.Tables.Contains("tblImportIDs"))
            {
                foreach (DataRow row in data.Tables["tblImportIDs"].Rows)
                {
                    if (row["FKLinkedID"].ToString() == Parameter("FKLinkedID") && row["MasterType"].ToString() == Parameter("MasterType"))
                    {
                        result.Rows.Add(row["PartyMasterAlias"]);
                    }
                }
            }
            else if (CommandText == "uspImportIDsAddUpd")
            {
                DataSet import = new DataSet();
                import.ReadXml(new StringReader(Parameter("XML")));
                if (import.Tables.Contains("Detail"))
                {
                    DataTable rows = import.Tables["Detail"];
                    rows.Columns.Add("IsLink");
                    foreach (DataRow row in rows.Rows)
                    {
                        row["IsLink"] = Parameter("IsLink");
                    }
                    rows.TableName = "tblImportIDs";
                    data.Merge(rows);
                    data.WriteXml(connection.DataSource);
                }
            }
            else if (CommandType == CommandType.Text)
            {
                Match query = Regex.Match(CommandText, @"ISNULL\((\w+),0\).*? From (\w+) where [\w(]*?(\w+)\)+ = [\w(]*'((?:[^']|'')*)'", RegexOptions.IgnoreCase);
                string name = query.Groups[4].Value.Replace("''", "'").Trim();
                DataRow found = data.Tables[query.Groups[2].Value].Rows.Cast<DataRow>().FirstOrDefault(row => string.Equals(row[query.Groups[3].Value].ToString().Trim(), name, StringComparison.OrdinalIgnoreCase));
                result.Rows.Add(found == null ? 0 : found[query.Groups[1].Value]);
            }
            return result;
        }
    }
}
