// Stand-in for Enterprise Library's Data Access block (not served here): only the calls the page makes,
// run as CALL name(@p0, @p1, ...) on MariaDB through MySqlConnector.
using System.Data;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection con = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = con.CreateCommand())
            {
                string[] names = new string[parameterValues.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = "@p" + i;
                    cmd.Parameters.AddWithValue(names[i], parameterValues[i]);
                }
                // Values bind by position with no count check, whereas Enterprise Library
                // discovers the procedure's parameters and throws when the counts differ.
                cmd.CommandText = "CALL " + storedProcedureName + "(" + string.Join(", ", names) + ")";
                DataSet ds = new DataSet();
                new MySqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }
    }

    public class DatabaseFactory
    {
        public static Database CreateDatabase(string connectionString, bool isConnectionString)
        {
            return new Database(connectionString);
        }
    }
}
