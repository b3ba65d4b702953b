/*
 * Selects the server-side database by sending a connection string over the shared TCP client, then
 * reads the database version from the server's reply.
 */
namespace Gardavik.Connector.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Database
    {

        internal GardavikTCPclient TCPClient { private get; set; }

        /// <summary>
        /// Set default connectionstring
        /// </summary>
        /// <param name="versionDb">Versie Database</param>
        public bool SetDefaultDatabase(out int versionDb, out int errorCode, out string message)
        {
            return SetDatabase("DEFAULT", out versionDb, out errorCode, out message);
        }

        /// <summary>
        /// Get Version
        /// </summary>
        /// <param name="versionDb">Versie Database</param>
        public bool SetDatabase(string connectionString, out int versionDb, out int errorCode, out string message)
        {
            versionDb = 0;
            // The send and receive results are combined with &=, so ReceiveLine still runs when
            // SendLine failed, and success is true only when both succeed.
            bool success = TCPClient.SendLine("DATABASE=" + connectionString);
            success &= TCPClient.ReceiveLine(out errorCode, out message);
            if (success)
            {
                // Only the first ';'-separated field is read as the version: a reply "12;abc"
                // gives versionDb 12, and a field that does not parse as an int leaves it 0.
                string[] velden = message.Split(';');
                try
                {
                    versionDb = int.Parse(velden[0]);
                }
                catch
                {
                    versionDb = 0;
                }
                // On success the reply text is cleared so callers get an empty message; on failure
                // message keeps whatever ReceiveLine returned.
                message = string.Empty;
            }
            return success;
        }
    }
}
