// Stand-in for Microsoft.SqlServer.Management.Common.ServerConnection (SQL Server Management
// Objects): runs a script on an open SqlConnection, one batch per part between GO lines.
using System.Data.SqlClient;
using System.Text;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private readonly SqlConnection sqlConnection;

        public ServerConnection(SqlConnection sqlConnection)
        {
            this.sqlConnection = sqlConnection;
        }

        /// <summary>
        /// Splits the script at lines that hold only GO (any case, blanks around it allowed) and
        /// runs each non-empty batch; a SqlException goes to the caller.
        /// </summary>
        public int ExecuteNonQuery(string sqlCommand)
        {
            var total = 0;
            var batch = new StringBuilder();
            foreach (var line in (sqlCommand + "\nGO").Replace("\r\n", "\n").Split('\n'))
            {
                if (!line.Trim().Equals("GO", System.StringComparison.OrdinalIgnoreCase))
                {
                    batch.AppendLine(line);
                    continue;
                }
                if (batch.ToString().Trim().Length > 0)
                {
                    using (var command = new SqlCommand(batch.ToString(), sqlConnection))
                    {
                        total += command.ExecuteNonQuery();
                    }
                }
                batch.Clear();
            }
            return total;
        }
    }
}
