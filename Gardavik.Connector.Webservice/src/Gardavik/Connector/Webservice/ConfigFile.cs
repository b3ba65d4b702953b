/*
 * Loads connector settings from an XML file and checks logins against the password hashes it
 * lists. The constructor sets defaults for host, port and database, and one entry for the empty
 * user name. Initialize must run after FileName is set. It overwrites a setting only when that
 * setting's XML node holds usable text, and otherwise keeps the earlier value. IsValidUser hashes
 * the given password with GetMd5Hash and compares the result with the entry that Initialize stored
 * for the user.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using log4net;
using System.IO;

namespace Gardavik.Connector.Webservice
{
    public class ConfigFile
    {
        /// <summary>
        /// Stored for the empty user name by the constructor, and by Initialize whenever no user
        /// entries are read.
        /// </summary>
        private const string EmptyPasswordHash = "d47674ac2c7e54972b55dccb0338e717"; // leeg

        private const string HOST = "127.0.0.1";

        private const int Port = 25000;

        private const string DefaultDB = "DEFAULT";

        private const string XMLLoggingPath = "/Gardavik_Connector_Soap_Client/Gardavik_ClientConnector/Logging";

        private const string XMLDatabasePath = "/Gardavik_Connector_Soap_Client/Database";

        private const string XMLHost = "/Gardavik_Connector_Soap_Client/Host";

        private const string XMLPort = "/Gardavik_Connector_Soap_Client/PortNumber";

        private const string XMLUsers = "/Gardavik_Connector_Soap_Client/Users";

        private static readonly ILog Log = LogManager.GetLogger(typeof(SoapConnector));

        /// <summary>
        /// Maps each user name to its stored hex hash. Keys use the default ordinal comparer, so
        /// 'Admin' and 'admin' are different users.
        /// </summary>
        private readonly Dictionary<string, string> userPasswordHashes = new Dictionary<string, string>();

        /// <summary>
        /// These defaults stay in force if Initialize is never called, finds no file, or finds
        /// empty nodes.
        /// </summary>
        public ConfigFile()
        {
            Host = HOST;
            PortNumber = Port;
            DatabaseName = DefaultDB;
            userPasswordHashes.Add(String.Empty, EmptyPasswordHash);
        }

        public string DatabaseName { get; private set; }

        public string Host { get; private set; }

        public int PortNumber { get; private set; }

        /// <summary>
        /// Only Initialize reads this, so it must be set before Initialize is called.
        /// </summary>
        public string FileName { private get; set; }

        public bool ClientConnectorLog { get; private set; }

        public void Initialize()
        {
            // An unset name or a missing file keeps every constructor default. The error is logged
            // and nothing is thrown.
            if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName))
            {
                Log.Error("Configuratiebestand niet gevonden: " + FileName);
                return;
            }
            XmlDocument doc = new XmlDocument();
            // Load sits outside the try blocks, so a file that is not well-formed XML throws out
            // of Initialize before any setting changes.
            doc.Load(FileName);

            try
            {
                XmlNode loggingNode = doc.SelectSingleNode(XMLLoggingPath);
                if (!String.IsNullOrEmpty(loggingNode?.InnerText))
                {
                    // Convert.ToBoolean accepts 'true' or 'false' in any case. Other text such as
                    // 'yes' or '1' throws, and the catch sets false.
                    ClientConnectorLog = Convert.ToBoolean(loggingNode.InnerText);
                }
            }
            catch (Exception)
            {
                ClientConnectorLog = false;
            }

            try
            {
                XmlNode databaseNode = doc.SelectSingleNode(XMLDatabasePath);
                if (!String.IsNullOrEmpty(databaseNode?.InnerText))
                {
                    DatabaseName = databaseNode.InnerText;
                    // Any casing of the default name is normalised, so 'default' becomes
                    // 'DEFAULT'. Other names keep the casing they were written with.
                    if (DatabaseName.ToLowerInvariant() == DefaultDB.ToLowerInvariant())
                    {
                        DatabaseName = DatabaseName?.ToUpper();
                    }
                }
            }
            catch (Exception)
            {
                DatabaseName = DefaultDB;
            }

            try
            {
                XmlNode hostNode = doc.SelectSingleNode(XMLHost);
                if (!String.IsNullOrEmpty(hostNode?.InnerText))
                {
                    Host = hostNode.InnerText;
                }
            }
            catch (Exception)
            {
                Host = HOST;
            }

            try
            {
                XmlNode portNode = doc.SelectSingleNode(XMLPort);
                if (!String.IsNullOrEmpty(portNode?.InnerText))
                {
                    int port;
                    // Text that is not an integer, such as '25k', is ignored, and the previous
                    // port stays in use (25000 by default).
                    if (int.TryParse(portNode.InnerText, out port))
                    {
                        PortNumber = port;
                    }
                }
            }
            catch (Exception)
            {
                PortNumber = Port;
            }

            try
            {
                XmlNode usersNode = doc.SelectSingleNode(XMLUsers);
                if (usersNode != null)
                {
                    // This loops over all <User> child items
                    XmlNodeList childNodes = usersNode.ChildNodes;
                    // Clearing drops the constructor's empty-user entry, so once real users load,
                    // only they can log in. Any child node, even a lone XML comment, triggers the
                    // clear; if no entries are then added, the empty user is restored after the
                    // loop.
                    if (childNodes.Count > 0)
                    {
                        userPasswordHashes.Clear();
                    }
                    foreach (XmlNode node in childNodes)
                    {
                        if (node.NodeType != XmlNodeType.Element)
                        {
                            // Skip all nodeTypes except <User>
                            continue;
                        }

                        // A User element without a Username or Password child is skipped silently.
                        // InnerText is used as it is, so surrounding whitespace becomes part of
                        // the name or hash.
                        XmlNode userNameNode = node.SelectSingleNode("Username");
                        if (userNameNode != null)
                        {
                            XmlNode passwordNode = node.SelectSingleNode("Password");
                            // A user listed twice keeps its first password, and the users after it still load.
                            if (passwordNode != null && !userPasswordHashes.ContainsKey(userNameNode.InnerText))
                            {
                                userPasswordHashes.Add(userNameNode.InnerText, passwordNode.InnerText);
                            }
                        }
                    }
                }

                // Without this step, a Users node whose children yield no entries would leave the
                // dictionary empty.
                if (userPasswordHashes.Count == 0)
                {
                    userPasswordHashes.Add(string.Empty, EmptyPasswordHash);
                }
            }
            catch (Exception)
            {
                // An exception part way through the loop keeps the users added so far. The empty
                // user is added only if none were added.
                if (userPasswordHashes.Count == 0)
                {
                    userPasswordHashes.Add(string.Empty, EmptyPasswordHash);
                }
            }
        }

        public bool IsValidUser(string user, string password)
        {
            // A null user is looked up under the empty user name.
            if (user == null)
            {
                user = string.Empty;
            }
            if (string.IsNullOrEmpty(password))
            {
                // No login without a password, so the empty user that stands in for a missing
                // user list grants nothing.
                return false;
            }

            try
            {
                string hash;
                // An unknown user leaves hash null, which never equals a computed hash, so the
                // result is false.
                userPasswordHashes.TryGetValue(user, out hash);
                string passwordHash = GetMd5Hash(password);
                // The stored hash may be all lowercase or all uppercase hex. A hash written in
                // mixed case matches neither form and is rejected.
                return hash == passwordHash || hash == passwordHash.ToUpperInvariant();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 32 hex characters from the 16-byte MD5 digest. The input bytes come from
        /// Encoding.Default, so a non-ASCII password matches only a hash that was made with the
        /// same encoding.
        /// </summary>
        private static string GetMd5Hash(string input)
        {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = MD5.Create().ComputeHash(Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" writes each byte as two lowercase digits with a leading zero, so 10 becomes
                // "0a". This keeps the length fixed and fits the lowercase comparison in
                // IsValidUser.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
    }
}
