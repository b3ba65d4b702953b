/*
 * Talks to a Connector server over one TCP socket using a line-based text protocol. A request is
 * sent as lines such as ACTION=GET, TYPE=<name> and sometimes VALUE=<data>, and EXEC closes it.
 * Execute then reads two lines: a status line that is OK or something else, and a second line that
 * holds either the payload or an error code and text. The Get, Set, Do and List methods build on
 * that exchange and parse the payload as a number, Guid, text, byte count or item count, after
 * which some read raw bytes or further lines from the same stream. Connect opens the socket with
 * up to three attempts and checks the server's major version against
 * ConnectorVersion.MAJORVERSION, closing the socket on a mismatch. Every request shares the one
 * TcpClient and its stream, so requests run one at a time and each reader must consume exactly the
 * lines its answer carries, or the next request reads the leftovers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Gardavik.Connector.Client
{
    /// <summary>
    /// Class die gebruikt moet worden als client voor verbinden door GARDAVIK
    /// met programma's die gebruik maken van de Connector server
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GardavikTCPclient
    {
        #region Properties & fields
        /// <summary>
        /// Used as the socket send and receive buffer size in Init and as the chunk size when
        /// GetFileStream reads file bytes.
        /// </summary>
        private const int Buffersize = 4048;
        private const int Offset = 0;
        /// <summary>
        /// Separates the values joined into one VALUE= line by SetAdresset and SetWoninginspectie.
        /// </summary>
        private const string Delimiter = "|";
        /// <summary>
        /// Ends every protocol line in both directions; readers stop at the first byte with this
        /// value and do not keep it.
        /// </summary>
        private const char EndOfLine = '\n';
        /// <summary>
        /// Replaces each CR LF pair inside a line when sending, so a multi-line value still travels
        /// as one line; ReceiveLine turns it back into CR LF, but only in the payload line.
        /// </summary>
        private const string EndOfLineString = "#EOL#";
        private const string EndOfLineCarriageReturn = "\r\n";
        /// <summary>
        /// Code page 28591 is ISO-8859-1, one byte per character for codes 0 to 255; the readers
        /// turn each byte into the char with the same code through Convert.ToChar, which decodes
        /// the same way.
        /// </summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>
        /// The single socket behind every request; Init is the only place that assigns it.
        /// </summary>
        private TcpClient tcpclient;
        private Connector conn;
        /// <summary>
        /// Holds the last stream taken from tcpclient; each send and read method fetches it again
        /// before use.
        /// </summary>
        private Stream strm;
        /// <summary>
        /// Used only when Host is empty.
        /// </summary>
        private IPAddress ipA = IPAddress.Loopback; // = localhost
        /// <summary>
        /// Default server port; changes go through the range check in the Port setter.
        /// </summary>
        private int port = 25000;
        /// <summary>
        /// Raised by the ConnectorName setter, which Connect calls after the socket opens.
        /// </summary>
        internal event ConnectorNameEventHandler ConnectorNameChanged;

        private string connectorname = "GARDAVIK Connector";

        /// <summary>
        /// Het poortnummer van het programma dat als server gebruikt wordt
        /// </summary>
        public int Port
        {
            get { return port; }
            set
            {
                // Any TCP port, 0 to 65535, is accepted; anything outside that range throws.
                if (value < IPEndPoint.MinPort || value > IPEndPoint.MaxPort)
                {
                    throw new ArgumentOutOfRangeException(string.Format("Value must be between {0} and {1}", IPEndPoint.MinPort, IPEndPoint.MaxPort));
                }

                port = value;
            }
        }

        /// <summary>
        /// IP-Adres van het programma dat als server gebruikt wordt
        /// </summary>
        public string IpA
        {
            get { return ipA.ToString(); }
            set
            {
                IPAddress temp;
                // An invalid string throws below and leaves the previous address in place.
                if (IPAddress.TryParse(value, out temp))
                {
                    ipA = temp;
                    return;
                }
                throw new ArgumentException("Not a valid IP address", nameof(IpA));
            }
        }

        /// <summary>
        /// Naam of IP-adres server. (DNS of IP adres of computer in domein)
        /// </summary>
        public string Host { get; set; }
    
        /// <summary>
        /// LogEnabled wordt ingesteld na creatie door Connector. 
        /// </summary>
        public Connector Conn
        {
            get { return conn; }
            set
            {
                conn = value;
                // Copies the Connector's log setting at the moment of assignment.
                Logenabled = conn.LogEnabled;
            }
        }

        /// <summary>
        /// Is server verbonden
        /// </summary>
        public bool Connected { get { return tcpclient.Connected; } }

        /// <summary>
        /// Assigned in Connect after the socket opens; the setter raises ConnectorNameChanged on
        /// every assignment, even when the name does not change.
        /// </summary>
        internal string ConnectorName
        {
            get { return connectorname; }
            private set
            {
                connectorname = value;
                ConnectorNameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        // default = false, te activeren door programma dat de connector gebruikt
        internal bool Logenabled { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Start Class
        /// </summary>
        public GardavikTCPclient()
        {
            // Logging starts switched on, and the client keeps logging until Conn is assigned and
            // brings in the Connector's setting.
            Logenabled = true;
            Host = string.Empty;
            // Creates the TcpClient right away, so Connected and the send and read methods have a
            // client object before Connect is called.
            Init();
        }


        #endregion

        #region Verbinden server
        /// <summary>
        /// Verbinden met Serverprogramma. Opties, ip-adres OF host
        /// </summary>
        /// <param name="connectorName">String die bij Connected Changed meegegeven wordt.
        /// Wordt gebruikt om hot bv. een resultaat te connecten en er  een naam aan toe te voeden.
        /// Bijv Update band document</param>
        /// <param name="message">Success shows port$ipadres.Error Fail</param>
        /// <returns>Succes or not</returns>
        public bool Connect(string connectorName, out string message)
        {
            // Counts socket connect attempts only; the version check afterwards runs once.
            const int Maximalattempts = 3;

            // A null name is stored as empty, so ConnectorName is never set to null from here.
            if (connectorName == null)
            {
                connectorName = string.Empty;
            }

            message = string.Empty;
            if (tcpclient == null)
            {
                // A TcpClient cannot be reused after Close; Disconnect therefore puts a new one in
                // its place, so reconnecting after Disconnect uses a fresh client.
                Init();
            }

            // An open socket returns true at once, with no version check and no change to
            // ConnectorName.
            if (tcpclient != null && tcpclient.Connected)
            {
                message = "already connected";
                if (Logenabled)
                {
                    Connector.Log.Info(message);
                }

                return true;
            }

            var connected = false;
            var numberOfAttempts = 0;

            // Retries right away with no delay; the loop ends after the first success or the third
            // failure.
            while (connected == false && numberOfAttempts < Maximalattempts)
            {
                numberOfAttempts++;
                try
                {
                    // A non-empty Host takes precedence over IpA; Host is resolved as a name,
                    // while IpA is connected to as an address string.
                    if (Host != string.Empty)
                    {
                        if(tcpclient!=null) tcpclient.Connect(Host, Port);
                        connected = true;
                        message = "Successfully connected to " + Host + @":" + Port.ToString();
                    }
                    else
                    {
                        if (tcpclient != null) tcpclient.Connect(IpA, Port);
                        connected = true;
                        message = "Successfully connected to " + IpA + @":" + Port.ToString();
                    }
                    
                    if (Logenabled)
                    {
                        Connector.Log.Info(message);
                    }

                    // Set before the version check, so ConnectorNameChanged also fires for a
                    // connection that the check below closes again.
                    ConnectorName = connectorName;
                }
                catch (Exception ex)
                {
                    connected = false;
                    // Names Host when it is set and the IP address otherwise, followed by the
                    // exception text.
                    message = "Connection failed " + (!string.IsNullOrEmpty(Host) ? Host : IpA) + @":" + Port.ToString()+" "+ex.Message;
                    if (Logenabled)
                    {
                        Connector.Log.Fatal(message);
                    }

                    // Only this exact exception text triggers it; Disconnect closes the socket and
                    // Init puts in a new client, so the next attempt starts fresh.
                    if (ex.Message == "A connect request was made on an already connected socket") //al geconnect?? reparatie disconnect/connect
                    {
                        Disconnect();
                    }
                }
            }

            //versie check client server
            if (connected)
            {
                int responseCode;
                int errorOut;

                //zonder exception omdat deze code uitgevoerd moet worden. Eventueel error returnen.
                connected = GetInt(TYPE.MajorVersion, out responseCode, out errorOut, out message);

                // Example with MAJORVERSION 80: a service answering 79 leads to the text asking to
                // update the Windows service, while one answering 81 asks to update the Connector
                // Client and the program that uses it.
                if (connected && responseCode != ConnectorVersion.MAJORVERSION)
                {
                    var updateText = responseCode < ConnectorVersion.MAJORVERSION
                        ? "Windows service"
                        : "Connector Client en het programma dat het gebruikt";

                    message = $"Major versies komen niet overeen, service = {responseCode} : client = {ConnectorVersion.MAJORVERSION}, update {updateText}";

                    if (Logenabled)
                    {
                        Connector.Log.Fatal(message);
                    }

                    connected = false;

                    // Closes and replaces the socket so a later Connect starts with a new client.
                    Disconnect();

                }
                else if (!connected)
                {
                    // The socket is closed here too, as after a version mismatch.
                    message = message + " The service ondersteunt geen Majorversion. Service is verouderd, update de Windows service.";
                    if (tcpclient.Connected) Disconnect();
                }
                else
                {
                    // GetInt cleared message on success, so the caller gets only "Majorversie :80"
                    // and not the earlier "Successfully connected" text.
                    message = message + "Majorversie :" + responseCode;
                }
            }

            return connected;
        }

        /// <summary>
        /// Verbreek de verbinding met de server.
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            // On a socket that is not connected this throws instead of returning false.
            if (!tcpclient.Connected)
            {
                throw new ArgumentException("Not Connected");
            }

            // Close releases the socket; Init then puts a new TcpClient in place for the next
            // Connect.
            tcpclient.Close();
            Init();

            if (Logenabled)
            {
                Connector.Log.Info("Successfully disconnected");
            }

            // Returns true whenever it returns; failure shows only as the exception above.
            return true;
        }
        #endregion

        #region Verzenden en ontvangen data

        /// <summary>
        /// Verstuur een lijn naar de server. Stuurt altijd de lijn EXEC voor het uitvoeren.
        /// </summary>
        /// <param name="line">Stuur data naar de server.</param>
        /// <returns>oke of niet</returns>
        internal bool SendLine(string line)
        {
            // Replaced before logging and before the empty check, so the log shows the line
            // exactly as it is sent.
            line = line.Replace(EndOfLineCarriageReturn, EndOfLineString);
            if (Logenabled)
            {
                Connector.Log.Info("Sendline " + line);
            }

            bool success;
            // Connected reflects the socket state as of its last operation, so a peer that has
            // gone away may only show up when Write throws.
            if (tcpclient.Connected)
            {
                // Checked only on a connected socket; with no connection, an empty line just
                // returns false.
                if (string.IsNullOrEmpty(line))
                {
                    if (Logenabled)
                    {
                        Connector.Log.Error("Nothing to Send");
                    }

                    throw new ArgumentException("Nothing to send, argument null or empty", "line");
                }

                // Added after the CR LF replacement, so this '\n' is the only line break the
                // server sees in the line.
                line = line + EndOfLine; //mark end of the line to the server
                strm = tcpclient.GetStream();

                // Latin-1, one byte per character, as the lines are read back: accented letters in
                // values reach the server as they are.
                var chars = Latin1.GetBytes(line);
                // Writes the whole line in one call; an exception from Write reaches the caller,
                // because SendLine does not catch it.
                strm.Write(chars, Offset, chars.Length);

                success = true;
            }
            else
            {
                if (Logenabled)
                {
                    Connector.Log.Error("Not Connected");
                }

                success = false;
            }

            return success;
        }

        /// <summary>
        /// Both buffer sizes are set to 4048 bytes before any connection is made.
        /// </summary>
        private void Init()
        {
            tcpclient = new TcpClient
            {
                ReceiveBufferSize = Buffersize,
                SendBufferSize = Buffersize
            };
        }

        private bool Execute(out int iout, out string message)
        {
            // The non-short-circuit & runs ReceiveLine even when sending EXEC failed, so the read
            // always sets iout and message; the result is true only if both succeed.
            var success = SendLine("EXEC") & ReceiveLine(out iout, out message);

            if (Logenabled)
            {
                // Logged after the answer has been read, not before EXEC is sent.
                Connector.Log.Info("Sendline EXEC");
            }

            if (success)
            {
                if (Logenabled)
                {
                    Connector.Log.Info("output: " + iout.ToString() + " Message: " + message);
                    return success;
                }
            }
            else
            {
                if (Logenabled)
                {
                    Connector.Log.Error("output: " + iout.ToString() + " Message: " + message);
                }
            }
            return success;

        }


        /// <summary>
        /// Ontvang een lijn van de Server, het einde wordt aangegeven met '\n'. Een regeleinde binnen de lijn komt binnen als '#EOL#' => EndOfLineString
        /// </summary>
        /// <param name="iout">Outcount, answer is altijd eerst OK of FAIL</param>
        /// <param name="message">Antwoord</param>
        /// <returns>oke of niet</returns>
        public bool ReceiveLine(out int iout, out string message)
        {
            message = string.Empty;
            var success = true;
            var okeOrFail = false;
            string answer;

            // Lines are read one byte at a time, so no byte past the '\n' is taken from the stream
            // and the next line stays there for the next reader.
            var singleByte = new byte[1];

            var received = new StringBuilder();
            iout = 0;
            // eerste lijn moet OK of FAIL zijn
            try
            {
                // Inside the try, so a client that is not connected gets false and a message.
                strm = tcpclient.GetStream();
                // Stops at '\n' or when Read returns 0 at the end of the stream.
                while (strm.Read(singleByte, Offset, 1) > 0)
                {
                    if (Convert.ToChar(singleByte[0]) == EndOfLine)
                    {
                        break;
                    }
                    received.Append(Convert.ToChar(singleByte[0]));
                }
                answer = received.ToString();

                // Compared case-insensitively, so both OK and ok count; any other first line, FAIL
                // included, marks the second line as an error line.
                if (answer.ToLowerInvariant() == "ok")
                {
                    okeOrFail = true;
                    if (Logenabled)
                    {
                        Connector.Log.Info("Answer: " + answer);
                    }
                }
                else if (Logenabled)
                {
                    Connector.Log.Error("Answer: " + answer);
                }
                // The first line counts as read whatever its text; whether it was OK is kept in
                // okeOrFail.
                success = true;

            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out success, out iout, out message, Logenabled);
            }

            // The second line is read only when the first read raised no exception.
            if (success)
            {
                received = new StringBuilder();

                try
                {
                    while (strm.Read(singleByte, Offset, 1) > 0)
                    {
                        if (Convert.ToChar(singleByte[0]) == EndOfLine)
                        {
                            break;
                        }
                        received.Append(Convert.ToChar(singleByte[0]));
                    }
                    // This is the only place where #EOL# is turned back into CR LF; lines read by
                    // ReceiveSingleLine, ReceiveList and ReceiveDeelvoorraad keep it as sent.
                    answer = received.Replace(EndOfLineString, EndOfLineCarriageReturn).ToString();
                    if (okeOrFail)
                    {
                        // iout stays 0 on success.
                        message = answer;
                        if (Logenabled)
                        {
                            Connector.Log.Info("Answer2: " + answer);
                        }
                    }
                    else
                    {
                        success = false;
                        // An error line holds a two-character code, one skipped character, and
                        // then the text.
                        message = answer.Substring(3); //3 ='OUT'
                        // Remove keeps only the first two characters: for "12 Bestand niet
                        // gevonden" the message is "Bestand niet gevonden" and iout is 12. A line
                        // shorter than three characters, or a code that is not a number, throws
                        // and goes to the catch below.
                        iout = int.Parse(answer.Remove(2, message.Length + 1));//2= 'SC'
                        if (Logenabled)
                        {
                            Connector.Log.Error("Answer2: " + answer);
                            Connector.Log.Error("Message: " + message + " ErrorCode:" + iout);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any read or parse failure is passed to Error.SetExceptionError, which
                    // assigns success, iout and message.
                    Error.SetExceptionError(ex, out success, out iout, out message, Logenabled);
                }
            }
            return success;
        }

        #endregion

        #region Receive Routine

        /// <summary>
        /// Sends ACTION=GET, TYPE=&lt;type name&gt; and EXEC; because each &amp;= still evaluates
        /// its right side, every step runs even after an earlier one failed.
        /// </summary>
        internal bool GetInt(TYPE type, out int iout, out int errorOut, out string message)
        {
            iout = 0;

            var success = SendLine("ACTION=GET");
            success &= SendLine("TYPE=" + type);
            success &= Execute(out errorOut, out message);

            if (success)
            {
                // Keeps the part before the first '.', so "80" and "80.3" both give 80.
                var splitstring = message.Split('.');
                iout = Convert.ToInt32(splitstring[0]);
                // On success message is cleared, so callers find text there only on failure.
                message = string.Empty;
            }
            return success;
        }

        internal bool GetFloat(TYPE type, out float floatOut, out int errorOut, out string message)
        {
            floatOut = 0;
            message = string.Empty;
            string answer;

            // & instead of && makes sure every line is sent and the answer read even after an
            // earlier failure.
            var success = SendLine("ACTION=GET") & SendLine("TYPE=" + type) & Execute(out errorOut, out answer);

            if (success)
            {
                // Parsed with the invariant culture, so "12.5" means twelve and a half; text that
                // does not parse leaves 0 and the method still returns true.
                float.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out floatOut);
                return success;
            }
            // On failure answer holds the error text from the server, which becomes the message.
            message = answer;
            return success;
        }

        internal bool GetString(TYPE type, out string strOut, out int errorOut, out string message)
        {
            strOut = string.Empty;

            var success = SendLine("ACTION=GET") & SendLine("TYPE=" + type) & Execute(out errorOut, out message);

            if (success)
            {
                // The whole payload line is the value, with any #EOL# already turned back into CR
                // LF.
                strOut = message;
                message = string.Empty;
            }
            return success;
        }

        /// <summary>
        /// Get:Combo / String In.
        /// Smallint (2 Chars) + | + String b.v. "§ " Toelichting
        /// </summary>
        /// <param name="type"></param>
        /// <param name="iout"></param>
        /// <param name="strOut"></param>
        /// <param name="errorOut"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        internal bool GetCombo(TYPE type, out int iout, out string strOut, out int errorOut, out string message)
        {
            iout = 0;
            strOut = string.Empty;
            message = string.Empty;
            string answer;

            var success = SendLine("ACTION=GET") & SendLine("TYPE=" + type) & Execute(out errorOut, out answer);
            
            if (success)
            {
                // For "12 Toelichting", strOut is "Toelichting" and iout is 12; the third
                // character is skipped.
                strOut = answer.Substring(3); //eerste 3 bytes is 0 -> gemaakt voor realtime scriptsturing
                // Remove(2) keeps the first two characters, and a non-number leaves iout at 0; an
                // answer shorter than three characters makes Substring above throw, and that
                // exception reaches the caller.
                int.TryParse(answer.Remove(2), out iout);
                return success;
            }
            message = answer;
            return success;

        }

        /// <summary>
        /// Lees de c down vanafhandle stream uit
        /// </summary>
        /// <param name="type"></param>
        /// <param name="byteStream"></param>
        /// <param name="errorOut"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        internal bool GetFileStream(TYPE type, out byte[] byteStream, out int errorOut, out string message)
        {
            var memstr = new MemoryStream();
            message = string.Empty;
            string answer;

            var success = SendLine("ACTION=GET");
            success &= SendLine("TYPE=" + type);
            success &= Execute(out errorOut, out answer);

            if (success)
            {
                // The payload line is the file size in bytes, and the file bytes follow directly
                // on the same stream with no line framing; a size of 0 or one that does not parse
                // gives an empty array.
                int.TryParse(answer, out var aantalBytes);
                strm = tcpclient.GetStream();

                // Chunk buffer; each Read may fill only part of it.
                var bytes = new byte[Buffersize];
                while (aantalBytes > 0)
                {
                    // Logged for every chunk, whether or not Logenabled is set.
                    Connector.Log.Info(string.Format("Aantalbytes:{0} ",aantalBytes));
                    // A read can return fewer bytes than asked for, so the loop counts down by the
                    // number actually read. A read that returns 0 means the peer closed early.
                    var bytesRead = strm.Read(bytes, Offset, Buffersize);
                    if (bytesRead == 0)
                    {
                        throw new IOException("Verbinding gesloten, " + aantalBytes + " bytes van het bestand ontbreken");
                    }
                    for (var i = 0; i < bytesRead; i++)
                    {
                        memstr.WriteByte(bytes[i]);
                    }
                    // Example: a 10000-byte file read in full chunks counts down 10000, 5952,
                    // 1904, 0.
                    aantalBytes -= bytesRead;
                }

                strm.Flush();
                memstr.Flush();
                // ToArray still works on a closed MemoryStream, so the bytes are taken after
                // Close.
                memstr.Close();
                byteStream = memstr.ToArray();
                if (Logenabled)
                {
                    Connector.Log.Info("Bestand weggeschreven naar Bytestream");
                }
            }
            else
            {
                message = answer;
                // byteStream is null only on failure; on success it is at least an empty array.
                byteStream = null;
            }
            return success;
        }

        /// <summary>
        /// Haal alle adresvelden op in een nieuw gevuld adresobject.
        /// </summary>
        /// <param name="adresset">Het adresobject met AdresObject</param>
        /// <returns>oke of niet</returns>
        internal bool TryReceiveAdresset(out AddressSetGet adresset, out int errorOut, out string message)
        {
            // Created before the request so the out value is never null, even when the method
            // returns false.
            adresset = new AddressSetGet();
            // The send results are not checked here; Execute's result decides.
            SendLine("ACTION=GET");
            SendLine("TYPE=" + TYPE.Adresset);

            // The payload line of this answer is not used; the fields follow as separate lines.
            if (!Execute(out errorOut, out message)) return false;

            message = string.Empty;
            try
            {

                // One line per field, in the order the server writes them: 38 lines from Naam to
                // Co2Uitstoot. A change in that order or count on either side shifts every later
                // field.
                adresset.Naam = ReceiveSingleLine();
                adresset.Postcode = ReceiveSingleLine();
                adresset.Huisnummer = ReceiveSingleLine();
                adresset.Extensie = ReceiveSingleLine();
                adresset.Volgnummer = ReceiveSingleLine();
                adresset.Straat = ReceiveSingleLine();
                adresset.CorporatieBuurt = ReceiveSingleLine();
                adresset.CorporatieWijk = ReceiveSingleLine();
                adresset.Vestiging = ReceiveSingleLine();
                adresset.Woonplaats = ReceiveSingleLine();
                adresset.Gemeente = ReceiveSingleLine();
                adresset.Eenheid = ReceiveSingleLine();
                adresset.Complex = ReceiveSingleLine();
                adresset.TechnischComplex = ReceiveSingleLine();
                adresset.FinancieelComplex = ReceiveSingleLine();
                adresset.BagObjectId = ReceiveSingleLine();
                adresset.BagPandId = ReceiveSingleLine();
                adresset.BouwjaarEPA = ReceiveSingleLine();
                adresset.RenovatiejaarEPA = ReceiveSingleLine();
                adresset.TypeWoning = ReceiveSingleLine();
                adresset.Objecttype = ReceiveSingleLine();
                adresset.Gebruiksfunctie = ReceiveSingleLine();

                // Numbers use the invariant culture; an empty line or one that does not parse
                // leaves 0 in that field.
                float.TryParse(ReceiveSingleLine(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var gebruiksoppervlakte);
                adresset.Gebruiksoppervlakte = gebruiksoppervlakte;
                adresset.ReferentieAfgemeld = ReceiveSingleLine();
                adresset.Afmeldnummer = ReceiveSingleLine();
                float.TryParse(ReceiveSingleLine(), NumberStyles.Float, CultureInfo.InvariantCulture, out var afgemeldeEnergieIndex);
                adresset.AfgemeldeEnergieIndex = afgemeldeEnergieIndex;

                adresset.AfgemeldEnergielabel = ReceiveSingleLine();
                float.TryParse(ReceiveSingleLine(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var afgemeldeEP2);
                adresset.AfgemeldeEP2 = afgemeldeEP2;
                adresset.AfgemeldeOpnamedatum = ReceiveSingleLine();
                adresset.Afmelddatum = ReceiveSingleLine();
                adresset.AfgemeldGeldigTot = ReceiveSingleLine();
                adresset.HuidigeEnergielabel = ReceiveSingleLine();
                float.TryParse(ReceiveSingleLine(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var huidigeEP2);
                adresset.HuidigeEP2 = huidigeEP2;
                float.TryParse(ReceiveSingleLine(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var primairEnergieverbruik);
                adresset.PrimairEnergieverbruik = primairEnergieverbruik;
                float.TryParse(ReceiveSingleLine(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var elektraverbruik);
                adresset.Elektraverbruik = elektraverbruik;
                float.TryParse(ReceiveSingleLine(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var gasverbruik);
                adresset.Gasverbruik = gasverbruik;
                float.TryParse(ReceiveSingleLine(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var warmteverbruik);
                adresset.Warmteverbruik = warmteverbruik;
                float.TryParse(ReceiveSingleLine(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var co2Uitstoot);
                adresset.Co2Uitstoot = co2Uitstoot;


            }
            catch (Exception ex)
            {
                // A read error partway through leaves the fields read so far filled in, and false
                // is returned.
                Error.SetExceptionError(ex, out _, out errorOut, out message, Logenabled);
                return false;
            }

            return true;
        }

        private string ReceiveSingleLine()
        {
            // Called before the try, so the exception GetStream throws on a client that is not
            // connected reaches the caller without being logged here.
            strm = tcpclient.GetStream();
            string answer;

            var received = new StringBuilder();
            // singleByte starts as 0, so a stream that ends before any byte arrives also fails the
            // end-of-line check below; a bare '\n' gives an empty string.
            var singleByte = new byte[1];

            try
            {
                while (strm.Read(singleByte, Offset, 1) > 0)
                {
                    if (Convert.ToChar(singleByte[0]) == EndOfLine)
                    {
                        break;
                    }
                    received.Append(Convert.ToChar(singleByte[0]));
                }
                // Without the end of the line the stream was closed in the middle of the answer.
                if (singleByte[0] != EndOfLine)
                {
                    throw new IOException("Verbinding gesloten voor het einde van de regel");
                }
                answer = received.ToString();
                if (Logenabled)
                {
                    Connector.Log.Info("Answer: " + answer);
                }
            }
            catch (Exception ex)
            {
                // A read error goes to the caller, which reports the call as failed.
                if (Logenabled)
                {
                    Connector.Log.Error("Answer: " + ex.Message);
                }
                throw;
            }
            return answer;
        }

        #endregion

        #region Set Routine

        /// <summary>
        /// Schrijf het adresobject
        /// </summary>
        /// <param name="isNewAddress"></param>
        /// <param name="adresset">Het adresobject AdresObject</param>
        /// <param name="errorOut"></param>
        /// <param name="message"></param>
        /// <returns>oke of niet</returns>
        internal bool SetAdresset(bool isNewAddress, AddressSetSet adresset, out int errorOut, out string message)
        {
            try
            {
                // Values are sent in AddressField order: Enum.GetValues sorts by numeric value,
                // and the members take 0 to 16 in declaration order, which gives 17 values.
                var values = new List<string>();
                foreach (AddressField field in Enum.GetValues(typeof(AddressField)))
                {
                    // IsNieuwAdres and LegeVeldenOverschrijven are sent as "1" or "0", and the
                    // other fields as the property text.
                    values.Add(adresset.GetFieldValue(isNewAddress, field));
                }
                SendLine("ACTION=SET");
                SendLine("TYPE=" + TYPE.Adresset);
                // Example: "1|0|<Naam>|<Postcode>|...|<FinancieelComplex>"; a null property
                // becomes an empty field, because string.Join writes null as empty.
                SendLine("VALUE=" + string.Join(Delimiter, values));

                // Only Execute's result counts; the results of the three sends are not checked.
                var success = Execute(out errorOut, out message);
                return success;
            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out _, out errorOut, out message, Logenabled);
            }

            return false;
        }

        internal bool SetInt(TYPE type, int iIn, out bool needCalculation, out int errorOut, out string message)
        {
            // Sends the number as decimal text through SetString, so it follows the same rules for
            // needCalculation and errors.
            return SetString(type,iIn.ToString(),out needCalculation,out errorOut,out message);
        }
        

        internal bool SetString(TYPE type, string strIn, out bool needCalculation, out int errorOut, out string message)
        {
            // Null and empty both send the line "VALUE=".
            if(strIn==null) strIn = string.Empty;
            needCalculation = false;
            bool success;

            try
            {
                SendLine("ACTION=SET");
                SendLine("TYPE=" + type);
                SendLine("VALUE=" + strIn);

                success = Execute(out errorOut, out message);
                if (success)
                {
                    // A payload of exactly "1" sets needCalculation; any other payload, "0" and
                    // empty included, leaves it false.
                    needCalculation = message == "1"; //new 7.0
                    message = string.Empty;
                }
                
            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out success, out errorOut, out message, Logenabled);
            }

            return success;
        }

        internal bool SetWoninginspectie(TYPE type, string mutatieProjectBestand, string opmerking, out bool needCalculation, out int errorOut, out string message)
        {
            needCalculation = false;
            bool success;
            // Sent as one value, "<mutatieProjectBestand>|<opmerking>".
            var waarde = new List<string>
            {
                mutatieProjectBestand,opmerking
            };
            try
            {
                // Each assignment overwrites the last, so only Execute's result decides success.
                success = SendLine("ACTION=SET");
                success = SendLine("TYPE=" + type);
                
                success = SendLine("VALUE=" + string.Join(Delimiter, waarde));
                
                string answer;
                success = Execute(out errorOut, out answer);

                if (success)
                {
                    message = string.Empty;
                    // Same rule as SetString: only a payload of exactly "1" sets needCalculation.
                    needCalculation = answer == "1"; //new 7.0
                }
                else
                {
                    message = answer;
                }
            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out success, out errorOut, out message, Logenabled);
            }
            return success;
        }

        #endregion

        #region Do en List methoden

        /// <summary>
        /// Voert een command uit op de server (verplaatsen, verbergen, nieuw voorraadproject, ENB bestaat al/ lock files aanwezig ?)
        /// </summary>
        /// <param name="iout"></param>
        /// <param name="message"></param>
        /// <returns>oke of niet</returns>
        internal bool Do(DO doType, out int iout, out int errorOut, out string message)
        {
            iout = 0;
            bool success;
            try
            {
                success = SendLine("ACTION=DO");
                // Sends the enum member's name, for example TYPE=Move.
                success = SendLine("TYPE=" + doType.ToString());

                success = Execute(out errorOut, out message);
                if (success)
                {
                    // A payload that is not an integer leaves iout at 0, while success stays true.
                    int.TryParse(message, out iout);
                    message = string.Empty;
                }
            }

            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out success, out errorOut, out message, Logenabled);
            }

            return success;
        }

        /// <summary>
        /// Voert een command uit op de server Guid terug  (verplaatsen, verbergen, nieuw voorraadproject, ENB bestaat al/ lock files aanwezig ?)
        /// </summary>
        /// <param name="valueOut"></param>
        /// <param name="message"></param>
        /// <returns>oke of niet</returns>
        internal bool Do(DO doType, out Guid valueOut, out int errorOut, out string message)
        {
            valueOut = Guid.Empty;
            bool success;
            try
            {
                success = SendLine("ACTION=DO");
                success = SendLine("TYPE=" + doType.ToString());

                success = Execute(out errorOut, out message);
                if (success)
                {
                    // A payload that is not a Guid leaves Guid.Empty, while success stays true.
                    Guid.TryParse(message, out valueOut);
                    message = string.Empty;
                }

            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out success, out errorOut, out message, Logenabled);
            }

            return success;
        }

        internal bool ListList(TYPE type, out List<string> lout, out int errorOut, out string message)
        {
            lout = new List<string>();
            bool success;
            try
            {
                SendLine("ACTION=LIST");
                SendLine("TYPE=" + type);

                success = Execute(out errorOut, out message);
                if (success)
                {
                    // The payload is the item count N, and ReceiveList then reads N lines; a count
                    // that does not parse gives 0 and an empty list.
                    int.TryParse(message, out var aantal);
                    success = ReceiveList(aantal, out lout, out errorOut, out message);
                }
            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out success, out errorOut, out message, Logenabled);
            }
            return success;
        }

        /// <summary>
        /// Krijg paar waarden terug. Guid+ Name. Gebruikt voor hetophalen range adressen
        /// </summary>
        /// <param name="lout"></param>
        /// <param name="errorOut"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        internal bool ListDeelvoorraadList(out List<Deelvoorraad> lout, out int errorOut, out string message)
        {
            lout = new List<Deelvoorraad>();
            bool success;
            try
            {
                SendLine("ACTION=LIST");
                SendLine("TYPE=" + TYPE.Deelvoorraden);

                success = Execute(out errorOut, out message);
                if (success)
                {
                    // Count of pairs; each Deelvoorraad takes two lines, the Guid first and then
                    // the name.
                    int.TryParse(message, out var aantal);
                    success = ReceiveDeelvoorraad(aantal, out lout, out errorOut, out message);
                }
            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out success, out errorOut, out message, Logenabled);
            }
            return success;
        }

        /// <summary>
        /// Get List met eerste 3 cjars weggefilterd in message  eerste 3 bytes is 0 -> gemaakt voor realtime scriptsturing
        /// </summary>
        /// <param name="type"></param>
        /// <param name="lout"></param>
        /// <param name="errorOut"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        internal bool ListComboList(TYPE type, out List<string> lout, out int errorOut, out string message)
        {
            lout = new List<string>();
            var comboItems = new List<string>();
            bool success;
            try
            {
                success = SendLine("ACTION=LIST");
                success = SendLine("TYPE=" + type);

                success = Execute(out errorOut, out message);
                if (success)
                {
                    int.TryParse(message, out var aantal);
                    success = ReceiveList(aantal, out comboItems, out errorOut, out message);
                }

                // Runs even when ReceiveList failed, over whatever lines it read before the error.
                foreach (var item in comboItems)
                {
                    // Drops the first three characters, so "01 Naam" becomes "Naam"; a shorter
                    // item throws and ends in the catch.
                    lout.Add(item.Substring(3));
                }

            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out success, out errorOut, out message, Logenabled);
            }
            return success;
        }

        /// <summary>
        /// Reads aantal lines into localout; count stays 0 unless the catch sets it.
        /// </summary>
        private bool ReceiveList(int aantal, out List<string> localout, out int count, out string message)
        {
            localout = new List<string>();
            strm = tcpclient.GetStream();
            bool success;
            string answer;
            var singleByte = new byte[1];

            var received = new StringBuilder();
            count = 0; //totaal aantal bytes.Binnengekome script programma mogelijkheid afhandelen.
            try
            {
                // A count of 0 or less reads nothing and returns an empty list with success.
                while (aantal > 0)
                {
                    // When Read returns 0 the current line ends there, with no exception for a
                    // closed stream, unlike ReceiveSingleLine.
                    while (strm.Read(singleByte, Offset, 1) > 0)
                    {
                        if (Convert.ToChar(singleByte[0]) == EndOfLine)
                        {
                            break;
                        }

                        received.Append(Convert.ToChar(singleByte[0]));
                    }
                   
                    answer = received.ToString();
                    received = new StringBuilder();

                    if (Logenabled)
                    {
                        Connector.Log.Info("Answer " + aantal.ToString(CultureInfo.InvariantCulture) + " :" + answer);
                    }

                    // Lines keep any #EOL# exactly as received.
                    localout.Add(answer);
                    aantal--;
                    
                }

                message = string.Empty;
                success = true;

            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out success, out count, out message, Logenabled);
            }

            return success;
        }

        private bool ReceiveDeelvoorraad(int aantal, out List<Deelvoorraad> localout, out int iout, out string message)
        {
            localout = new List<Deelvoorraad>();
            message = string.Empty;

            iout = 0; //totaal aantal bytes.Binnengekome script programma mogelijkheid afhandelen.
            bool success;
            try
            {
                while (aantal > 0)
                {
                    var voorraad = new Deelvoorraad
                    {
                        ID = Guid.Parse(ReceiveSingleLine()),
                        Naam = ReceiveSingleLine()
                    };
                    localout.Add(voorraad);
                    aantal--;
                }
                success = true;
            }
            catch (Exception ex)
            {

                Error.SetExceptionError(ex, out success, out iout, out message, Logenabled);
            }
            return success;
        }
        #endregion
    }
}
