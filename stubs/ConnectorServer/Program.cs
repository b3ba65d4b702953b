// Stand-in for the Connector service: a TCP server on 127.0.0.1 that speaks the line protocol of
// the Connector client (GardavikTCPclient) and keeps a housing stock in memory, loaded
// from an XML data file. Every answer is computed from that stock and from what earlier commands
// changed in it. Usage: mono ConnectorServer.exe [data file] [port]
// (defaults: voorraad.xml beside the exe, 25000; port 0 picks a free one).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ConnectorServer
{
    internal class StockObject
    {
        public Guid Id;
        public Guid Deelvoorraad;
        public bool Hidden;
        public DateTime Mutatiedatum;
        public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        public string this[string field] => Fields.TryGetValue(field, out var value) ? value ?? "" : "";
    }

    internal class Stock
    {
        /// <summary>The Adresset fields in the order the client reads them.</summary>
        public static readonly string[] GetFields =
        {
            "Naam", "Postcode", "Huisnummer", "Extensie", "Volgnummer", "Straat", "CorporatieBuurt", "CorporatieWijk",
            "Vestiging", "Woonplaats", "Gemeente", "Eenheid", "Complex", "TechnischComplex", "FinancieelComplex",
            "BagObjectId", "BagPandId", "BouwjaarEPA", "RenovatiejaarEPA", "TypeWoning", "Objecttype", "Gebruiksfunctie",
            "Gebruiksoppervlakte", "ReferentieAfgemeld", "Afmeldnummer", "AfgemeldeEnergieIndex", "AfgemeldEnergielabel",
            "AfgemeldeEP2", "AfgemeldeOpnamedatum", "Afmelddatum", "AfgemeldGeldigTot", "HuidigeEnergielabel", "HuidigeEP2",
            "PrimairEnergieverbruik", "Elektraverbruik", "Gasverbruik", "Warmteverbruik", "Co2Uitstoot"
        };

        /// <summary>The SET Adresset values in the client's AddressField order.</summary>
        public static readonly string[] SetFields =
        {
            "IsNieuwAdres", "LegeVeldenOverschrijven", "Naam", "Postcode", "Huisnummer", "Extensie", "Volgnummer", "Straat",
            "CorporatieBuurt", "CorporatieWijk", "Vestiging", "Woonplaats", "Gemeente", "Eenheid", "Complex",
            "TechnischComplex", "FinancieelComplex"
        };

        public readonly List<(string Naam, int Versie)> Databases = new List<(string, int)>();
        public readonly List<(Guid Id, string Naam)> Deelvoorraden = new List<(Guid, string)>();
        public readonly List<StockObject> Objects = new List<StockObject>();

        public static Stock Load(string path)
        {
            var stock = new Stock();
            var root = XDocument.Load(path).Root;
            foreach (var db in root.Elements("Database"))
                stock.Databases.Add(((string)db.Attribute("naam"), (int)db.Attribute("versie")));
            foreach (var dv in root.Elements("Deelvoorraad"))
            {
                var dvId = Guid.Parse((string)dv.Attribute("id"));
                stock.Deelvoorraden.Add((dvId, (string)dv.Attribute("naam")));
                foreach (var o in dv.Elements("Object"))
                {
                    var obj = new StockObject
                    {
                        Id = Guid.Parse((string)o.Attribute("id")),
                        Deelvoorraad = dvId,
                        Mutatiedatum = ParseDate((string)o.Attribute("mutatiedatum")) ?? DateTime.MinValue
                    };
                    foreach (var field in o.Elements().Where(e => e.Name != "Bestand"))
                        obj.Fields[field.Name.LocalName] = field.Value;
                    foreach (var file in o.Elements("Bestand"))
                        obj.Files[(string)file.Attribute("type")] = Encoding.UTF8.GetBytes(file.Value);
                    stock.Objects.Add(obj);
                }
            }
            return stock;
        }

        /// <summary>yyyyMMddHHmmss or yyyyMMdd</summary>
        public static DateTime? ParseDate(string text)
        {
            return DateTime.TryParseExact(text ?? "", new[] { "yyyyMMddHHmmss", "yyyyMMdd" }, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out var date) ? date : (DateTime?)null;
        }
    }

    internal class ProtocolException : Exception
    {
        public readonly int Code;

        public ProtocolException(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    internal class Session
    {
        private const int UnknownBy = 2, UnknownAction = 3, UnknownType = 4, UnknownAddress = 5, TypeWithAction = 6,
            NoDatabase = 7, FileNotExist = 18, InsertObject = 19, InvalidValue = 25;
        private const int MajorVersion = 80;

        private readonly Stock stock;
        private readonly Stream stream;
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private string database;

        public Session(Stock stock, Stream stream)
        {
            this.stock = stock;
            this.stream = stream;
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private string Setting(string key) => settings.TryGetValue(key, out var value) ? value : "";

        public void Run()
        {
            var line = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b != '\n')
                {
                    line.Add((byte)b);
                    continue;
                }
                var text = Latin1.GetString(line.ToArray()).TrimEnd('\r').Replace("#EOL#", "\r\n");
                line.Clear();
                lock (stock)
                {
                    Handle(text);
                }
            }
        }

        private void Handle(string line)
        {
            var split = line.IndexOf('=');
            var key = split < 0 ? line.Trim() : line.Substring(0, split).Trim();
            var value = split < 0 ? "" : line.Substring(split + 1);
            try
            {
                if (key.Equals("DATABASE", StringComparison.OrdinalIgnoreCase))
                {
                    var db = value.Equals("DEFAULT", StringComparison.OrdinalIgnoreCase)
                        ? stock.Databases.FirstOrDefault()
                        : stock.Databases.FirstOrDefault(d => d.Naam.Equals(value, StringComparison.OrdinalIgnoreCase));
                    if (db.Naam == null)
                        throw new ProtocolException(NoDatabase, "Database " + value + " bestaat niet");
                    database = db.Naam;
                    Answer("OK", db.Versie + ";" + db.Naam);
                }
                else if (key.Equals("EXEC", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        Execute(Setting("ACTION").ToUpperInvariant(), Setting("TYPE"), Setting("VALUE"));
                    }
                    finally
                    {
                        settings.Remove("ACTION");
                        settings.Remove("TYPE");
                        settings.Remove("VALUE");
                    }
                }
                else
                {
                    settings[key] = value;
                }
            }
            catch (ProtocolException ex)
            {
                Answer("FAIL", ex.Code.ToString("00") + "|" + ex.Message);
            }
        }

        private void Answer(params string[] lines)
        {
            var bytes = Latin1.GetBytes(string.Concat(lines.Select(l => (l ?? "").Replace("\r\n", "#EOL#").Replace("\n", "#EOL#") + "\n")));
            stream.Write(bytes, 0, bytes.Length);
        }

        private void Execute(string action, string type, string value)
        {
            if (action == "GET" && type == "MajorVersion")
            {
                Answer("OK", MajorVersion.ToString());
                return;
            }
            if (database == null)
                throw new ProtocolException(NoDatabase, "Geen database gekozen");
            switch (action)
            {
                case "GET":
                    Get(type);
                    break;
                case "SET":
                    if (type != "Adresset")
                        throw Unknown(type, "SET");
                    SetAdresset(Current(), value);
                    Answer("OK", "0");
                    break;
                case "DO":
                    Do(type);
                    break;
                case "LIST":
                    List(type);
                    break;
                default:
                    throw new ProtocolException(UnknownAction, "Onbekende actie " + action);
            }
        }

        private static readonly string[] Types =
        {
            "MajorVersion", "Adresset", "ID", "Eenheid", "HuidigeProjectZip", "BijlageBestand", "CertificaatBestand",
            "DefLabelBestand", "AfgemeldeAdressenRange", "GemuteerdeAdressenRange", "Deelvoorraden", "Move", "Hide",
            "InsertEmpty", "DoesExist"
        };

        private static ProtocolException Unknown(string type, string action) =>
            Types.Contains(type)
                ? new ProtocolException(TypeWithAction, type + " kan niet met " + action)
                : new ProtocolException(UnknownType, "Onbekend type " + type);

        /// <summary>The object the BY settings select, or null when none (visible) matches.</summary>
        private StockObject Find()
        {
            var visible = stock.Objects.Where(o => !o.Hidden);
            switch (Setting("BY").ToUpperInvariant())
            {
                case "VHE":
                    return visible.FirstOrDefault(o => o["Eenheid"] == Setting("VHE") && Setting("VHE") != "");
                case "ADDRESS":
                    string Pc(string pc) => pc.Replace(" ", "").ToUpperInvariant();
                    int.TryParse(Setting("NR"), out var nr);
                    return visible.FirstOrDefault(o => Pc(o["Postcode"]) == Pc(Setting("PC"))
                        && int.TryParse(o["Huisnummer"], out var n) && n == nr
                        && o["Extensie"].Equals(Setting("EXT"), StringComparison.OrdinalIgnoreCase)
                        && (Setting("VOLGNR") == "" || o["Volgnummer"] == Setting("VOLGNR")));
                case "ID":
                    return Guid.TryParse(Setting("ID"), out var id) ? visible.FirstOrDefault(o => o.Id == id) : null;
                default:
                    throw new ProtocolException(UnknownBy, "Onbekende selectie BY=" + Setting("BY"));
            }
        }

        private StockObject Current() => Find() ?? throw new ProtocolException(UnknownAddress, "Adres niet gevonden");

        private Guid CurrentDeelvoorraad()
        {
            Guid.TryParse(Setting("VOORRAADID"), out var id);
            return stock.Deelvoorraden.Any(d => d.Id == id) ? id : Guid.Empty;
        }

        private void Get(string type)
        {
            switch (type)
            {
                case "ID":
                    Answer("OK", Current().Id.ToString());
                    break;
                case "Eenheid":
                    Answer("OK", Current()["Eenheid"]);
                    break;
                case "Adresset":
                    var obj = Current();
                    Answer(new[] { "OK", Stock.GetFields.Length.ToString() }.Concat(Stock.GetFields.Select(f => obj[f])).ToArray());
                    break;
                case "HuidigeProjectZip":
                case "BijlageBestand":
                case "CertificaatBestand":
                case "DefLabelBestand":
                    if (!Current().Files.TryGetValue(type, out var bytes))
                        throw new ProtocolException(FileNotExist, "Bestand " + type + " bestaat niet");
                    Answer("OK", bytes.Length.ToString());
                    stream.Write(bytes, 0, bytes.Length);
                    break;
                default:
                    throw Unknown(type, "GET");
            }
        }

        private void SetAdresset(StockObject obj, string value)
        {
            var values = value.Split('|');
            if (values.Length != Stock.SetFields.Length)
                throw new ProtocolException(InvalidValue, "Adresset verwacht " + Stock.SetFields.Length + " velden, kreeg " + values.Length);
            var overschrijven = values[1] == "1";
            for (var i = 2; i < values.Length; i++)
            {
                if (values[i] != "" || overschrijven)
                    obj.Fields[Stock.SetFields[i]] = values[i];
            }
            obj.Mutatiedatum = DateTime.Now;
        }

        private void Do(string type)
        {
            switch (type)
            {
                case "InsertEmpty":
                    var deelvoorraad = CurrentDeelvoorraad();
                    if (deelvoorraad == Guid.Empty)
                        throw new ProtocolException(InsertObject, "Geen deelvoorraad gekozen");
                    var nieuw = new StockObject { Id = Guid.NewGuid(), Deelvoorraad = deelvoorraad, Mutatiedatum = DateTime.Now };
                    stock.Objects.Add(nieuw);
                    Answer("OK", nieuw.Id.ToString());
                    break;
                case "Move":
                    var obj = Current();
                    var doel = CurrentDeelvoorraad();
                    if (doel == Guid.Empty)
                        throw new ProtocolException(InvalidValue, "Geen deelvoorraad gekozen");
                    obj.Deelvoorraad = doel;
                    obj.Mutatiedatum = DateTime.Now;
                    Answer("OK", obj.Id.ToString());
                    break;
                case "Hide":
                    var verborgen = Current();
                    verborgen.Hidden = true;
                    verborgen.Mutatiedatum = DateTime.Now;
                    Answer("OK", "1");
                    break;
                case "DoesExist":
                    Answer("OK", (Find()?.Id ?? Guid.Empty).ToString());
                    break;
                default:
                    throw Unknown(type, "DO");
            }
        }

        private void List(string type)
        {
            switch (type)
            {
                case "Deelvoorraden":
                    Answer(new[] { "OK", stock.Deelvoorraden.Count.ToString() }
                        .Concat(stock.Deelvoorraden.SelectMany(d => new[] { d.Id.ToString(), d.Naam })).ToArray());
                    break;
                case "AfgemeldeAdressenRange":
                case "GemuteerdeAdressenRange":
                    var start = Stock.ParseDate(Setting("STARTDATE")) ?? DateTime.MinValue;
                    var end = Stock.ParseDate(Setting("ENDDATE")) ?? DateTime.MaxValue;
                    var found = stock.Objects.Where(o => !o.Hidden).Where(o =>
                    {
                        var date = type == "GemuteerdeAdressenRange" ? o.Mutatiedatum : Stock.ParseDate(o["Afmelddatum"]);
                        return date >= start && date <= end;
                    }).Select(o => string.Join(" ", o["Postcode"], o["Huisnummer"], o["Extensie"], o["Volgnummer"])).ToList();
                    Answer(new[] { "OK", found.Count.ToString() }.Concat(found).ToArray());
                    break;
                default:
                    throw Unknown(type, "LIST");
            }
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            var data = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "voorraad.xml");
            var port = args.Length > 1 ? int.Parse(args[1]) : 25000;
            var stock = Stock.Load(data);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Connector stand-in listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + " with " + data);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() =>
                {
                    using (client)
                    {
                        try
                        {
                            new Session(stock, client.GetStream()).Run();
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
