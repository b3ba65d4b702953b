// Stand-in for Microsoft.SqlServer.Management.Smo.Server (SQL Server Management Objects):
// only the members the database upgrade tool calls.
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection;
        }

        public ServerConnection ConnectionContext { get; }
    }
}
