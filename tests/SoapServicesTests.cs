/*
 * Starts both SOAP services through a shell script and calls them with hand-built SOAP 1.1
 * envelopes over HTTP. SoapHost is an xUnit class fixture, created once for the test class and
 * disposed after it. It copies the built web root to a temporary folder, writes a config aimed at
 * the connector port, launches hosting/soap.sh with its ports in environment variables and waits
 * for a readiness line. The stateful service keeps a session through cookies: Login, then
 * ConnectToDB, then selecting an object, then calls on that object. The stateless service takes
 * credentials in every call. Results are checked by local element names, ignoring namespaces.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Both SOAP services in their host (fastcgi-mono-server4 behind nginx) with the Connector
    /// stand-in, all on free loopback ports, from a copy of the web root with the test's own
    /// wsconfig.xml.
    /// </summary>
    public sealed class SoapHost : IDisposable
    {
        public readonly string Url;
        /// <summary>
        /// ConnectorConnections later matches this port as four hex digits in the kernel's TCP
        /// table.
        /// </summary>
        public readonly int ConnectorPort = StandIns.FreePort(61000, 65000);
        private readonly Process process;

        public SoapHost()
        {
            // Three ports are chosen: HTTP, FastCGI and the connector.
            int port = StandIns.FreePort(), connector = ConnectorPort;
            Url = $"http://127.0.0.1:{port}/";
            // The folder name includes the HTTP port, so hosts on different ports do not share a
            // web root.
            var webroot = Path.Combine(Path.GetTempPath(), "soap-" + port);
            Directory.CreateDirectory(Path.Combine(webroot, "bin"));
            var source = StandIns.PathOf("out", "webroot");
            // Substring keeps the relative part with its leading separator, so appending it to
            // webroot gives the matching target path. Existing files are overwritten.
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, webroot + file.Substring(source.Length), true);
            // user "test", password "test-wachtwoord"
            File.WriteAllText(Path.Combine(webroot, "bin", "wsconfig.xml"), "<Gardavik_Connector_Soap_Client><Host>127.0.0.1</Host>"
                + $"<PortNumber>{connector}</PortNumber><Database>DEFAULT</Database><Users><User><Username>test</Username>"
                + "<Password>6d7807afb4abd50f39777adef2fbeb85</Password></User></Users></Gardavik_Connector_Soap_Client>");
            // The script path is relative, so the working directory must be StandIns.Root. Output
            // is redirected so the constructor can wait on it.
            var start = new ProcessStartInfo("bash", "hosting/soap.sh")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = StandIns.Root
            };
            start.EnvironmentVariables["SOAP_PORT"] = port.ToString();
            start.EnvironmentVariables["FASTCGI_PORT"] = StandIns.FreePort().ToString();
            start.EnvironmentVariables["CONNECTOR_PORT"] = connector.ToString();
            start.EnvironmentVariables["WEBROOT"] = webroot;
            process = Process.Start(start);
            string line;
            // Blocks until the script prints a line starting with the stateless service name. If
            // the script exits first, ReadLine returns null and the loop ends without an error.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("SoapConnectorStateless:"))
            {
            }
            // Keeps draining the rest of the output in the background so the script never blocks
            // on a full pipe. It is not awaited.
            process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        }

        public void Dispose()
        {
            // Sends the default signal to the script through the kill command, then waits up to 20
            // seconds for it to exit.
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            process.WaitForExit(20000);
        }
    }

    public class SoapServicesTests : IClassFixture<SoapHost>
    {
        /// <summary>
        /// These are the SOAP namespaces, and Call also uses them to choose between the two
        /// endpoints.
        /// </summary>
        private const string Stateful = "gardavik.vabiconnector.webservices";
        private const string Stateless = "Gardavik.GardavikConnector.Webservices";
        /// <summary>
        /// The deelvoorraad id used for settings, inserts, moves and new addresses.
        /// </summary>
        private static readonly Guid Rotterdam = new Guid("c0000000-0000-4000-8000-00000000000c");
        private readonly string url;
        private readonly int connectorPort;
        /// <summary>
        /// xUnit creates a new instance per test, so each test starts with an empty cookie jar and
        /// no session. That is why the login test can begin unauthenticated.
        /// </summary>
        private readonly CookieContainer session = new CookieContainer();

        public SoapServicesTests(SoapHost host)
        {
            url = host.Url;
            connectorPort = host.ConnectorPort;
        }

        /// <summary>A SOAP 1.1 call; the method's Result element.</summary>
        private XElement Call(string ns, string method, string parameters = "")
        {
            // The stateful namespace goes to SoapConnector.asmx; anything else goes to the
            // stateless endpoint.
            var request = (HttpWebRequest)WebRequest.Create(url + (ns == Stateful ? "SoapConnector.asmx" : "SoapConnectorStateless.asmx"));
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            // SOAPAction is the quoted namespace joined to the method name with a slash.
            request.Headers["SOAPAction"] = $"\"{ns}/{method}\"";
            request.CookieContainer = session;
            // Parameters are inserted as raw XML inside the method element, so callers must pass
            // ready-formed fragments.
            var bytes = Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + $"<{method} xmlns=\"{ns}\">{parameters}</{method}></soap:Body></soap:Envelope>");
            using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            using (var response = request.GetResponse())
            {
                // Takes the first element named method plus "Result", whatever its namespace.
                // First throws if the response has none.
                return XDocument.Load(response.GetResponseStream()).Descendants().First(e => e.Name.LocalName == method + "Result");
            }
        }

        private XElement Soap(string method, string parameters = "") => Call(Stateful, method, parameters);

        /// <summary>
        /// Username and password go before the other parameters. The password can be overridden to
        /// test refusal.
        /// </summary>
        private XElement Credentials(string method, string parameters = "", string password = "test-wachtwoord") =>
            Call(Stateless, method, $"<username>test</username><password>{password}</password>{parameters}");

        /// <summary>
        /// Returns the text of the first descendant with that local name, or null when there is
        /// none. It defaults to the Value element.
        /// </summary>
        private static string Value(XElement element, string name = "Value") => element.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;

        private static void Ok(XElement result)
        {
            // Succesful is spelled as the service returns it. The whole result is printed when the
            // check fails.
            Assert.True(Value(result, "Succesful") == "true", result.ToString());
            Assert.Equal("0", Value(result, "ErrorCode"));
        }

        private static void Fails(XElement result, int code)
        {
            Assert.Equal("false", Value(result, "Succesful"));
            Assert.Equal(code.ToString(), Value(result, "ErrorCode"));
        }

        private void LoginAndConnect()
        {
            // Login returns its result as the plain text "true", not as a structure with
            // Succesful.
            Assert.Equal("true", Soap("Login", "<username>test</username><password>test-wachtwoord</password>").Value);
            Ok(Soap("ConnectToDB"));
        }

        /// <summary>The established connections to the Connector stand-in, from the kernel's table.</summary>
        private int ConnectorConnections() => File.ReadLines("/proc/net/tcp").Skip(1)
            .Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            .Count(fields => fields[2].EndsWith(":" + connectorPort.ToString("X4")) && fields[3] == "01");

        /// <summary>
        /// Reads the Inhoud elements of file results and falls back to Value when there are none.
        /// Either way the text is base64-decoded and read as UTF-8. The index picks which file.
        /// </summary>
        private static string Bytes(XElement result, int index = 0)
        {
            var inhoud = result.Descendants().Where(e => e.Name.LocalName == "Inhoud").Select(e => e.Value).ToList();
            return Encoding.UTF8.GetString(Convert.FromBase64String(inhoud.Count > 0 ? inhoud[index] : Value(result)));
        }

        [Fact]
        public void Login_RefusesAWrongPasswordAndCallsWithoutLogin()
        {
            // The codes follow the session state: 201 before any successful login, including after
            // a wrong password, and 202 once logged in but not connected.
            Fails(Soap("Get_ID"), 201);
            Assert.Equal("false", Soap("Login", "<username>test</username><password>fout</password>").Value);
            Fails(Soap("ConnectToDB"), 201);
            Assert.Equal("true", Soap("Login", "<username>test</username><password>test-wachtwoord</password>").Value);
            Fails(Soap("Get_ID"), 202);
        }

        [Fact]
        public void ConnectToDB_DisconnectDB_AndConnectAgainInTheSameSession()
        {
            Assert.Equal("true", Soap("Login", "<username>test</username><password>test-wachtwoord</password>").Value);
            var connect = Soap("ConnectToDB");
            Ok(connect);
            // Both connect variants return 80 as their value.
            Assert.Equal("80", Value(connect));
            Assert.Equal("80", Value(Soap("ConnectToDBs")));
            Ok(Soap("DisconnectDB"));
            // After DisconnectDB the session is still logged in, so selection fails with 202.
            // ConnectToDBs alone then reconnects.
            Fails(Soap("Address_SetAddressByVHE", "<VHE>VHE0001</VHE>"), 202);
            Ok(Soap("ConnectToDBs"));
            Ok(Soap("Address_SetAddressByVHE", "<VHE>VHE0001</VHE>"));
            Assert.Equal("VHE0001", Value(Soap("Get_Eenheid")));
        }

        [Fact]
        public void Address_SelectsByVheAddressAndId_AndGetsReadTheObject()
        {
            LoginAndConnect();
            // This method returns "True" with a capital letter, unlike the lowercase booleans
            // elsewhere, and the comparison is exact.
            Assert.Equal("True", Value(Soap("Address_SetAddressByVHE", "<VHE>VHE0002</VHE>")));
            var id = Value(Soap("Get_ID"));
            Assert.Equal("1b2c3d4e-0000-4000-8000-000000000002", id);

            Ok(Soap("Address_SetAddressByAddress", "<postcode>2511 CV</postcode><huisnummer>12</huisnummer><extensie></extensie><volgnummer>0</volgnummer>"));
            Assert.Equal("VHE0103", Value(Soap("Get_Eenheid")));

            // Selects by the id read earlier, so GetAddresSet describes the VHE0002 object rather
            // than the one chosen by address just before.
            Ok(Soap("Address_SetAddressByID", $"<id>{id}</id>"));
            var set = Soap("GetAddresSet");
            Ok(set);
            Assert.Equal("Dorpsstraat 3A", Value(set, "Naam"));
            Assert.Equal("A", Value(set, "Extensie"));
            Assert.Equal("101", Value(set, "Gebruiksoppervlakte"));
            Assert.Equal("D", Value(set, "HuidigeEnergielabel"));
        }

        [Fact]
        public void Settings_ReportABadDateAndSendTheRest()
        {
            LoginAndConnect();
            // A dashed date fails with 299 and a generic message. The S variants accept yyyyMMdd,
            // with or without time, and the D variants take an XML dateTime.
            var fout = Soap("Settings_SetStartDateS", "<yyyyMMddHHmmss>2024-01-01</yyyyMMddHHmmss>");
            Fails(fout, 299);
            Assert.StartsWith("overige foutmelding", Value(fout, "ErrorMessage"));
            Ok(Soap("Settings_SetStartDateS", "<yyyyMMddHHmmss>20240101</yyyyMMddHHmmss>"));
            Ok(Soap("Settings_SetEndDateS", "<yyyyMMddHHmmss>20240331235959</yyyyMMddHHmmss>"));
            Ok(Soap("Settings_SetStartDateD", "<Startdate>1600-01-01T00:00:00</Startdate>"));
            Ok(Soap("Settings_SetEndDateD", "<Enddate>2024-03-31T23:59:59</Enddate>"));
            Ok(Soap("Settings_SetDeelvoorraad", $"<Deelvoorraad>{Rotterdam}</Deelvoorraad>"));
            Ok(Soap("Settings_SetInspecteur", "<inspecteur>INSP01</inspecteur>"));
            Ok(Soap("Settings_SetInspectiestatus", "<inspectiestatus>Afgerond</inspectiestatus>"));
        }

        [Fact]
        public void Files_ComeBackWhenTheObjectHasThem()
        {
            LoginAndConnect();
            // The selection result is not checked; the following reads depend on it.
            Soap("Address_SetAddressByVHE", "<VHE>VHE0001</VHE>");
            Assert.Equal("project van VHE0001", Bytes(Soap("Get_HuidigProjectBestand")));
            Assert.Equal("bijlage 5 van VHE0001", Bytes(Soap("Get_BijlageBestand")));
            var beide = Soap("Get_LabelBestanden");
            Ok(beide);
            // Two label files come back in a fixed order: certificate first, definitive label
            // second.
            Assert.Equal("certificaat van VHE0001", Bytes(beide, 0));
            Assert.Equal("definitief label van VHE0001", Bytes(beide, 1));

            Soap("Address_SetAddressByVHE", "<VHE>VHE0002</VHE>");
            var een = Soap("Get_LabelBestanden");
            Ok(een);
            // Both label types are listed but only one has content. A missing attachment fails
            // with 18.
            Assert.Equal(new[] { "Energielabel", "DefinitiefLabel" }, een.Descendants().Where(e => e.Name.LocalName == "TypeBestand").Select(e => e.Value));
            Assert.Single(een.Descendants().Where(e => e.Name.LocalName == "Inhoud"));
            Fails(Soap("Get_BijlageBestand"), 18);

            // An object without label files also fails with 18.
            Soap("Address_SetAddressByVHE", "<VHE>VHE0103</VHE>");
            Fails(Soap("Get_LabelBestanden"), 18);
        }

        [Fact]
        public void SetAdresSet_WritesTheCurrentObject()
        {
            LoginAndConnect();
            Soap("Address_SetAddressByVHE", "<VHE>VHE0103</VHE>");
            // Only Straat is filled in. Woonplaats is sent as an empty element and reads back
            // unchanged, so empty fields do not clear stored values.
            var set = Soap("Set_AdresSet", "<isNewAddress>false</isNewAddress><adresSet><Straat>Lange Laan</Straat><Woonplaats /></adresSet>");
            Ok(set);
            Assert.Equal("false", Value(set));
            var gelezen = Soap("GetAddresSet");
            Assert.Equal("Lange Laan", Value(gelezen, "Straat"));
            Assert.Equal("Den Haag", Value(gelezen, "Woonplaats"));
        }

        [Fact]
        public void Do_InsertsHidesMovesAndChecksExistence()
        {
            LoginAndConnect();
            // Inserting fails with 19 until a deelvoorraad has been set in the session.
            Fails(Soap("Do_InsertEmpty"), 19);
            Soap("Settings_SetDeelvoorraad", $"<Deelvoorraad>{Rotterdam}</Deelvoorraad>");
            var id = Value(Soap("Do_InsertEmpty"));
            Soap("Address_SetAddressByID", $"<id>{id}</id>");
            Assert.Equal("true", Value(Soap("Do_DoesExist")));
            // Moving returns the same id. After hiding, the object no longer exists, and hiding it
            // again fails with 5.
            Assert.Equal(id, Value(Soap("Do_Move")));
            Assert.Equal("true", Value(Soap("Do_Hide")));
            Assert.Equal("false", Value(Soap("Do_DoesExist")));
            Fails(Soap("Do_Hide"), 5);
        }

        [Fact]
        public void Lists_GiveDeelvoorradenAndAddressRanges()
        {
            LoginAndConnect();
            var deelvoorraden = Soap("List_Deelvoorraden");
            Ok(deelvoorraden);
            // The three deelvoorraden come back in this order.
            Assert.Equal(new[] { "Utrecht centrum", "Den Haag", "Rotterdam" }, deelvoorraden.Descendants().Where(e => e.Name.LocalName == "Naam").Select(e => e.Value));

            // The range list uses the start and end dates stored in the session by the two calls
            // before it.
            Soap("Settings_SetStartDateS", "<yyyyMMddHHmmss>20210101</yyyyMMddHHmmss>");
            Soap("Settings_SetEndDateS", "<yyyyMMddHHmmss>20221231</yyyyMMddHHmmss>");
            var afgemeld = Soap("List_AdressenRange", "<addressType>AfgemeldeAdressenRange</addressType>");
            Ok(afgemeld);
            // Each entry joins postcode, house number, addition and sequence number with single
            // spaces, so an empty addition shows as two spaces.
            Assert.Equal(new[] { "1234AB 1  0", "2511CV 12  0" }, afgemeld.Descendants().Where(e => e.Name.LocalName == "string").Select(e => e.Value));
            Ok(Soap("List_LijstjesProjectbestand"));
        }

        [Fact]
        public void Logout_EndsTheSession()
        {
            // Counts IPv4 connections in the established state (01) whose remote port, in hex, is
            // the connector port. For example, port 61000 appears as EE48. Tests in one class do
            // not run in parallel under xUnit, so the count changes only through this test: one
            // more after connecting, back to the start after logging out.
            var open = ConnectorConnections();
            LoginAndConnect();
            Assert.Equal(open + 1, ConnectorConnections());
            Assert.Equal("true", Soap("Logout").Value);
            Assert.Equal(open, ConnectorConnections());
            Fails(Soap("Get_ID"), 201);
        }

        [Fact]
        public void Stateless_ReadMethodsLogInActAndLogOff()
        {
            // Each stateless call checks its own credentials, so a wrong password fails that call
            // alone with 201.
            Fails(Credentials("Get_AdresSet", "<eenheid>VHE0001</eenheid>", "fout"), 201);
            var set = Credentials("Get_AdresSet", "<eenheid>VHE0001</eenheid>");
            Ok(set);
            Assert.Equal("Dorpsstraat", Value(set, "Straat"));
            // Looks up the unit by postcode, house number, addition and sequence number.
            Assert.Equal("VHE0207", Value(Credentials("Get_EenheidByPHTV", "<postcode>3011HE</postcode><huisnummer>40</huisnummer><toevoeging>2</toevoeging><volgnummer>1</volgnummer>")));
            Assert.Equal("bijlage 5 van VHE0001", Bytes(Credentials("Get_BijlageBestand", "<eenheid>VHE0001</eenheid>")));
            // The method name is spelled as the service exposes it.
            Assert.Equal("project van VHE0207", Bytes(Credentials("Get_HuidigePojectbestand", "<eenheid>VHE0207</eenheid>")));
            Assert.Equal("definitief label van VHE0001", Bytes(Credentials("Get_LabelBestanden", "<eenheid>VHE0001</eenheid>"), 1));
            Assert.Equal("true", Value(Credentials("Do_DoesExist", "<eenheid>VHE0002</eenheid>")));
            // An empty unit fails with 205.
            Fails(Credentials("Do_DoesExist", "<eenheid></eenheid>"), 205);
            Assert.Equal(3, Credentials("List_Deelvoorraden").Descendants().Count(e => e.Name.LocalName == "Deelvoorraad"));
            // This list fails with 15 on the stateless service, although the stateful one returns
            // it.
            Fails(Credentials("List_LijstjesProjectbestand"), 15);
        }

        [Fact]
        public void Stateless_ListsTakeDatesWithOrWithoutTime()
        {
            // The start date has no time part and the end date has one; both forms are accepted.
            var gemuteerd = Credentials("List_GemuteerdeAdressenRange", "<Start_yyyyMMddHHmmss>20240101</Start_yyyyMMddHHmmss><End_yyyyMMddHHmmss>20240331235959</End_yyyyMMddHHmmss>");
            Ok(gemuteerd);
            Assert.Equal(new[] { "1234AB 1  0", "1234AB 3 A 0" }, gemuteerd.Descendants().Where(e => e.Name.LocalName == "string").Select(e => e.Value));
            var afgemeld = Credentials("List_AfgemeldeAdressenRange", "<Start_yyyyMMddHHmmss>20200101</Start_yyyyMMddHHmmss><End_yyyyMMddHHmmss>20201231</End_yyyyMMddHHmmss>");
            Assert.Equal(new[] { "1234AB 3 A 0" }, afgemeld.Descendants().Where(e => e.Name.LocalName == "string").Select(e => e.Value));
            // An unparseable start date fails with 299 and a message naming StartDate.
            var fout = Credentials("List_AfgemeldeAdressenRange", "<Start_yyyyMMddHHmmss>gisteren</Start_yyyyMMddHHmmss><End_yyyyMMddHHmmss>20201231</End_yyyyMMddHHmmss>");
            Fails(fout, 299);
            Assert.StartsWith("StartDate: ", Value(fout, "ErrorMessage"));
        }

        [Fact]
        public void Stateless_NewAddressUpdateMoveAndHide()
        {
            const string velden = "<Naam>Nieuw 5</Naam><Postcode>3011HE</Postcode><Huisnummer>5</Huisnummer><Eenheid>VHE0999</Eenheid>";
            // Without postcode and house number, a new address fails with 260.
            Fails(Credentials("Set_NieuwAdres", $"<deelvoorraadId>{Rotterdam}</deelvoorraadId><adresSet><Naam>Nieuw</Naam><Eenheid>VHE0999</Eenheid></adresSet>"), 260);
            Ok(Credentials("Set_NieuwAdres", $"<deelvoorraadId>{Rotterdam}</deelvoorraadId><adresSet>{velden}</adresSet>"));
            Assert.Equal("3011HE", Value(Credentials("Get_AdresSet", "<eenheid>VHE0999</eenheid>"), "Postcode"));

            // The update changes Straat and keeps the previously stored Naam.
            Ok(Credentials("Set_UpdateAdres", "<eenheid>VHE0999</eenheid><adresSet><Straat>Kade</Straat></adresSet>"));
            var set = Credentials("Get_AdresSet", "<eenheid>VHE0999</eenheid>");
            Assert.Equal("Kade", Value(set, "Straat"));
            Assert.Equal("Nieuw 5", Value(set, "Naam"));

            // Moving returns a non-empty id. After hiding, reading the unit fails with 5.
            var id = Value(Credentials("Do_Move", $"<eenheid>VHE0999</eenheid><DeelvoorraadId>{Rotterdam}</DeelvoorraadId>"));
            Assert.NotEqual(Guid.Empty.ToString(), id);
            Assert.Equal("true", Value(Credentials("Do_Hide", "<eenheid>VHE0999</eenheid>")));
            Fails(Credentials("Get_AdresSet", "<eenheid>VHE0999</eenheid>"), 5);
        }
    }
}
