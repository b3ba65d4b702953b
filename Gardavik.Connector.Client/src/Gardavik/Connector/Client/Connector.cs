using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;

namespace Gardavik.Connector.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Connector
    {
        public const int MajorVersion = ConnectorVersion.MAJORVERSION;
        internal const int TIMEOUT = 5000;
        internal const int RETRIES = 3;
        /// <summary>
        /// One logger is shared by the whole assembly, and Error writes through it.
        /// </summary>
        internal static readonly ILog Log = LogManager.GetLogger(typeof(Connector));

        public Connector()
        {
            LogEnabled = true;
            // The path is relative to the process working directory, not to the assembly.
            XmlConfigurator.Configure(new FileInfo(@".\log.xml"));
            GardavikTCPClient = new GardavikTCPclient();
            Database = new Database();
            Address = new Address();
            Settings = new Settings();
            Get = new Get();
            Set = new Set();
            Do = new Do();
            List = new List();

            // Init must run after every component above is created, because it wires them all to
            // the one shared TCP client.
            Init();

            Log.Info("ClientConnector Versie nr: " + Assembly.GetExecutingAssembly().GetName().Version);
        }

        /// <summary>
        /// Turn logging on or off
        /// </summary>
        public bool LogEnabled { get; set; }

        public GardavikTCPclient GardavikTCPClient { get; set; }

        /// <summary>
        /// Database settings
        /// </summary>
        public Database Database { get; set; }

        /// <summary>
        /// Address settings 
        /// Has to be called first!
        /// </summary>
        public Address Address { get; set; }

        /// <summary>
        /// Settings
        /// Has to be called second!
        /// </summary>
        public Settings Settings { get; set; }

        /// <summary>
        /// Getters
        /// Has to be called last!
        /// </summary>
        public Get Get { get; set; }

        /// <summary>
        /// Setters
        /// Has to be called last!
        /// </summary>
        public Set Set { get; set; }

        /// <summary>
        /// Do
        /// Has to be called last!
        /// </summary>
        public Do Do { get; set; }

        /// <summary>
        /// List
        /// Has to be called last!
        /// </summary>
        public List List { get; set; }


        /// <summary>
        /// Initialize
        /// </summary>
        private void Init()
        {
            // Every component shares this single client, so they all send over the same connection
            // and their call order matters.
            GardavikTCPClient.Conn = this;
            Database.TCPClient = GardavikTCPClient;
            Address.TCPClient = GardavikTCPClient;
            Settings.TCPClient = GardavikTCPClient;
            Settings.Conn = this;
            Get.TCPClient = GardavikTCPClient;
            Set.TCPClient = GardavikTCPClient;
            Do.TcpClient = GardavikTCPClient;
            List.TCPClient = GardavikTCPClient;

            // Address gets the same Do instance that callers reach through Connector.Do.
            Address.Do = Do;

            // When the client reports a new connector name, it is forwarded to the server through
            // Settings.
            GardavikTCPClient.ConnectorNameChanged += SetConnector;
        }

        private void SetConnector(object sender, System.EventArgs e)
        {
            Settings.SetConnectorName(GardavikTCPClient.ConnectorName);
        }
    }
}
