// Stand-in for Microsoft SQL Server: a TCP server on 127.0.0.1 that speaks just enough TDS 7.4
// for the SqlClient of the database upgrade tool. PRELOGIN (encryption not supported), LOGIN7
// with SQL logins, and SQL batches. Its state comes from a small data file: logins with their
// password and rights (sysadmin, 'Create function'), and databases with their versiondb. It
// answers the tool's queries from that state for the logged-in login and database, keeps the
// versiondb that a batch sets with UPDATE ... SET versiondb = <n>, answers a batch holding
// RAISERROR( with an error, and appends every batch it runs to a log file.
// Usage: mono SqlServer.exe <data file> <port> [log file]   (port 0 picks a free one)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer
{
    internal class Login
    {
        public string Password;
        public bool SysAdmin;
        public bool CreateFunction;
    }

    internal class State
    {
        public readonly Dictionary<string, Login> Logins = new Dictionary<string, Login>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, int> Databases = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public string LogFile;

        public static State Load(string path)
        {
            var state = new State();
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var kind = line.Substring(0, line.IndexOf(' '));
                var fields = line.Substring(kind.Length + 1).Split(';');
                if (kind == "login")
                    state.Logins[fields[0]] = new Login { Password = fields[1], SysAdmin = fields[2] == "1", CreateFunction = fields[3] == "1" };
                else if (kind == "database")
                    state.Databases[fields[0]] = int.Parse(fields[1]);
            }
            return state;
        }
    }

    /// <summary>One client connection: TDS packets in, TDS token streams out.</summary>
    internal class Connection
    {
        private const byte SqlBatch = 0x01, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12, TabularResult = 0x04;
        private const ushort DoneCount = 0x0010, DoneError = 0x0002, DoneAttention = 0x0020;

        private readonly State state;
        private readonly Stream stream;
        private string user;
        private string database;

        public Connection(State state, Stream stream)
        {
            this.state = state;
            this.stream = stream;
        }

        public void Run()
        {
            while (ReadMessage(out var type, out var payload))
            {
                // Every connection takes the same lock for each whole message, so clients are
                // served one request at a time, whereas SQL Server runs sessions side by side.
                lock (state)
                {
                    switch (type)
                    {
                        case PreLogin:
                            Send(PreLoginResponse());
                            break;
                        case Login7:
                            Send(LoginResponse(payload));
                            break;
                        case SqlBatch:
                            Send(BatchResponse(payload));
                            break;
                        case Attention:
                            Send(Done(DoneAttention, 0));
                            break;
                        default:
                            // Any other packet type, such as an RPC request that SQL Server would
                            // run, is refused here with error 4000 plus the type number.
                            Send(Error(4000 + type, 16, "Not supported by the stand-in: packet type " + type), Done(DoneError, 0));
                            break;
                    }
                }
            }
        }

        /// <summary>A whole message: the payloads of its packets up to the end-of-message one.</summary>
        private bool ReadMessage(out byte type, out byte[] payload)
        {
            var data = new MemoryStream();
            type = 0;
            payload = null;
            while (true)
            {
                var header = ReadExactly(8);
                if (header == null) return false;
                type = header[0];
                var length = (header[2] << 8) | header[3];
                var body = ReadExactly(length - 8);
                if (body == null) return false;
                data.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            payload = data.ToArray();
            return true;
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n <= 0) return null;
                read += n;
            }
            return buffer;
        }

        private void Send(params byte[][] parts)
        {
            var data = parts.SelectMany(p => p).ToArray();
            const int packetData = 4096 - 8;
            byte id = 1;
            for (var offset = 0; offset == 0 || offset < data.Length; offset += packetData)
            {
                var size = Math.Min(packetData, data.Length - offset);
                var last = offset + size >= data.Length;
                var packet = new byte[size + 8];
                packet[0] = TabularResult;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[6] = id++;
                Array.Copy(data, offset, packet, 8, size);
                stream.Write(packet, 0, packet.Length);
            }
        }

        private static byte[] PreLoginResponse()
        {
            // options VERSION, ENCRYPTION (2: not supported), INSTOPT, MARS; then their data
            var options = new (byte token, byte[] data)[]
            {
                (0x00, new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }),
                (0x01, new byte[] { 0x02 }),
                (0x02, new byte[] { 0x00 }),
                (0x04, new byte[] { 0x00 })
            };
            var result = new List<byte>();
            var offset = options.Length * 5 + 1;
            foreach (var (token, data) in options)
            {
                result.AddRange(new[] { token, (byte)(offset >> 8), (byte)offset, (byte)(data.Length >> 8), (byte)data.Length });
                offset += data.Length;
            }
            result.Add(0xFF);
            foreach (var option in options) result.AddRange(option.data);
            return result.ToArray();
        }

        private static string LoginString(byte[] payload, int at)
        {
            var offset = BitConverter.ToUInt16(payload, at);
            var length = BitConverter.ToUInt16(payload, at + 2);
            return Encoding.Unicode.GetString(payload, offset, length * 2);
        }

        private byte[] LoginResponse(byte[] payload)
        {
            var name = LoginString(payload, 40);
            var offset = BitConverter.ToUInt16(payload, 44);
            var password = new byte[BitConverter.ToUInt16(payload, 46) * 2];
            for (var i = 0; i < password.Length; i++)
            {
                var b = payload[offset + i] ^ 0xA5;
                password[i] = (byte)(((b << 4) & 0xF0) | (b >> 4));
            }
            var db = LoginString(payload, 68);
            if (db == "") db = "master";

            if (!state.Logins.TryGetValue(name, out var login) || login.Password != Encoding.Unicode.GetString(password))
                return Join(Error(18456, 14, $"Login failed for user '{name}'."), Done(DoneError, 0));
            if (db != "master" && !state.Databases.ContainsKey(db))
                return Join(Error(4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed."),
                    Error(18456, 14, $"Login failed for user '{name}'."), Done(DoneError, 0));

            user = name;
            database = db;
            var ack = new List<byte> { 0x01, 0x74, 0x00, 0x00, 0x04 };
            ack.AddRange(BVarChar("Microsoft SQL Server"));
            ack.AddRange(new byte[] { 16, 0, 0x07, 0xD0 });
            // The packet size is reported as 4096 whatever LOGIN7 asked for, and Send always
            // splits replies at that size; SQL Server takes up the size the client requests.
            return Join(EnvChange(1, BVarChar(db), BVarChar("master")),
                EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 }),
                EnvChange(4, BVarChar("4096"), BVarChar("4096")),
                Token(0xAD, ack.ToArray()), Done(0, 0));
        }

        private byte[] BatchResponse(byte[] payload)
        {
            var headers = BitConverter.ToInt32(payload, 0);
            var sql = Encoding.Unicode.GetString(payload, headers, payload.Length - headers);
            if (state.LogFile != null)
                File.AppendAllText(state.LogFile, $"-- {database} {user}{Environment.NewLine}{sql.TrimEnd()}{Environment.NewLine}GO{Environment.NewLine}");

            var login = state.Logins[user];
            // Any batch that merely contains RAISERROR( fails with error 50000 and the first
            // quoted message, even where an IF would skip it; SQL Server raises only when that
            // statement runs.
            if (sql.Contains("RAISERROR("))
            {
                var message = Regex.Match(sql, @"RAISERROR\(\s*N?'([^']*)'");
                return Join(Error(50000, 16, message.Success ? message.Groups[1].Value : "RAISERROR"), Done(DoneError, 0));
            }
            // These two checks answer the whole batch with a single unnamed int taken from the
            // login's flags in the data file, whatever else the query asks. fn_my_permissions
            // gives the 'Create function' flag for any permission or object named.
            if (sql.Contains("IS_SRVROLEMEMBER('sysadmin')"))
                return SelectInt(login.SysAdmin ? 1 : 0);
            if (sql.Contains("fn_my_permissions"))
                return SelectInt(login.CreateFunction ? 1 : 0);
            if (Regex.IsMatch(sql, @"SELECT\s+versiondb\s+FROM", RegexOptions.IgnoreCase))
            {
                return state.Databases.TryGetValue(database, out var version)
                    ? SelectInt(version)
                    : Join(Error(208, 16, "Invalid object name 'overig'."), Done(DoneError, 0));
            }
            // Only the number is used: the table name and any WHERE clause are ignored, and one
            // row is reported as changed.
            var update = Regex.Match(sql, @"UPDATE\s+\S+\s+SET\s+versiondb\s*=\s*(\d+)", RegexOptions.IgnoreCase);
            if (update.Success && state.Databases.ContainsKey(database))
            {
                state.Databases[database] = int.Parse(update.Groups[1].Value);
                return Done(DoneCount, 1);
            }
            // Every other batch is acknowledged as done with no rows, and nothing in it is run.
            return Done(DoneCount, 0);
        }

        private static byte[] SelectInt(int value)
        {
            // one nullable int column (INTN, 4 bytes), without a name, and one row
            var metadata = new byte[] { 0x81, 0x01, 0x00, 0, 0, 0, 0, 0x01, 0x00, 0x26, 0x04, 0x00 };
            var row = new byte[] { 0xD1, 0x04 }.Concat(BitConverter.GetBytes(value)).ToArray();
            return Join(metadata, row, Done(DoneCount, 1));
        }

        private static byte[] Join(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        private static byte[] BVarChar(string text) => new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();

        private static byte[] Token(byte token, byte[] data) =>
            new[] { token }.Concat(BitConverter.GetBytes((ushort)data.Length)).Concat(data).ToArray();

        private static byte[] EnvChange(byte type, byte[] newValue, byte[] oldValue) =>
            Token(0xE3, new[] { type }.Concat(newValue).Concat(oldValue).ToArray());

        private static byte[] Done(ushort status, long count) =>
            new byte[] { 0xFD }.Concat(BitConverter.GetBytes(status)).Concat(new byte[] { 0, 0 }).Concat(BitConverter.GetBytes(count)).ToArray();

        private static byte[] Error(int number, byte severity, string message)
        {
            var data = BitConverter.GetBytes(number).Concat(new byte[] { 1, severity })
                .Concat(BitConverter.GetBytes((ushort)message.Length)).Concat(Encoding.Unicode.GetBytes(message))
                .Concat(BVarChar("stand-in")).Concat(new byte[] { 0 }).Concat(BitConverter.GetBytes(1)).ToArray();
            return Token(0xAA, data);
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            var state = State.Load(args[0]);
            state.LogFile = args.Length > 2 ? args[2] : null;
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() =>
                {
                    using (client)
                    {
                        try
                        {
                            new Connection(state, client.GetStream()).Run();
                        }
                        catch (IOException)
                        {
                        }
                    }
                }) { IsBackground = true }.Start();
            }
        }
    }
}
