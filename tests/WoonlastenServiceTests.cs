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
    /// The self-host of WoonlastenService, copied to a folder of its own with the test's own
    /// settings, base profiles, utility products and dwellings, on a free port.
    /// </summary>
    public sealed class WoonlastenHost : IDisposable
    {
        public readonly string Url;
        private readonly Process process;

        public WoonlastenHost()
        {
            var port = StandIns.FreePort();
            Url = $"http://127.0.0.1:{port}/WoonlastenService";
            // The folder name carries the port, so hosts on different ports never share files.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "woonlasten-" + port)).FullName;
            var bin = StandIns.PathOf("WoonlastenServiceHost", "bin", "Debug");
            // Files are overwritten because a folder left by an earlier run on the same port may
            // still exist.
            foreach (var file in Directory.GetFiles(bin)) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);

            // Each Replace must match the shipped config text exactly. If it does not, nothing
            // changes and the host silently keeps the default port, password or dwellings file.
            var config = File.ReadAllText(Path.Combine(bin, "WoonlastenServiceHost.exe.config"))
                .Replace("http://127.0.0.1:8090/", $"http://127.0.0.1:{port}/")
                .Replace("\"woonlasten-wachtwoord\"", "\"test-wachtwoord\"")
                .Replace("Data Source=woningen.txt", "Data Source=test-woningen.txt");
            File.WriteAllText(Path.Combine(dir, "WoonlastenServiceHost.exe.config"), config);
            // This is the only dwelling: postcode 5611 AA, number 10, with 5 as the last field.
            // Tests rely on VHE-T10, 1965, label E and 5 rooms. Number 11 and any postcode
            // starting with 0 are therefore unknown.
            File.WriteAllText(Path.Combine(dir, "test-woningen.txt"), "5611 AA;10;;VHE-T10;1965;Eengezinswoning;Tussenwoning;100;2;E;20190101;5\n");
            // The incomes of "Stel" add up to 30000 + 10000 = 40000, the divisor in the score
            // check. The two profiles hold 3 persons in all.
            File.WriteAllText(Path.Combine(dir, "Basisprofielen.xml"), "<BasisprofielenAlgemeen><Basisprofielen>"
                + Profiel(1, "Alleen", false, ("19700101", 20000)) + Profiel(2, "Stel", true, ("19700101", 30000), ("19750101", 10000))
                + "</Basisprofielen></BasisprofielenAlgemeen>");
            // These prices are the ones the energy check recomputes: gas 1.5 per unit plus 200
            // fixed, electricity 0.25 per unit plus 300 fixed.
            File.WriteAllText(Path.Combine(dir, "Nutsproducten.xml"), "<Financieel>"
                + "<Elektriciteit><Type>0</Type><Eenheid>1</Eenheid><PrijsPerEenheid>0.25</PrijsPerEenheid><Vastrecht>300</Vastrecht></Elektriciteit>"
                + "<Gas><Type>2</Type><Eenheid>0</Eenheid><PrijsPerEenheid>1.5</PrijsPerEenheid><Vastrecht>200</Vastrecht></Gas>"
                + "<InclBtw>true</InclBtw><Levensduur>10</Levensduur></Financieel>");
            process = StandIns.Start("mono", "WoonlastenServiceHost.exe", "listening", dir);
        }

        public static string Profiel(int id, string omschrijving, bool partner, params (string datum, int inkomen)[] personen) =>
            $"<Profiel><Id>{id}</Id><Omschrijving>{omschrijving}</Omschrijving><Opleiding><Id>2</Id></Opleiding><Personen>"
            + string.Concat(personen.Select(p => $"<Persoon><Geboortedatum>{p.datum}</Geboortedatum><BrutoInkomen>{p.inkomen}</BrutoInkomen></Persoon>"))
            + $"</Personen><IsKokenElektrisch>false</IsKokenElektrisch><IsPartnerAanwezig>{(partner ? "true" : "false")}</IsPartnerAanwezig></Profiel>";

        public void Dispose() => StandIns.Stop(process);
    }

    public class WoonlastenServiceTests : IClassFixture<WoonlastenHost>
    {
        private const string Ns = "http://gardavik.assets.woonlastenwebservice/";
        private const string Dc = "http://schemas.datacontract.org/2004/07/Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts";
        private readonly string url;

        public WoonlastenServiceTests(WoonlastenHost host)
        {
            url = host.Url;
        }

        /// <summary>A SOAP 1.1 call with Basic credentials; the HTTP status and the answer's body.</summary>
        private (int status, XElement body) Call(string operation, string parameters = "", string password = "test-wachtwoord")
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            // The service dispatches on this quoted action, built from the namespace, the contract
            // name and the operation.
            request.Headers["SOAPAction"] = $"\"{Ns}WoonlastenService/{operation}\"";
            // The user name is fixed. The default password is the one written into the copied
            // config.
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("woonlasten:" + password));
            // Operation parameters such as adres and huur sit in the service namespace. Data
            // contract members take the "a:" prefix. DataContractSerializer expects those members
            // in alphabetical order by default, so keep Huisnummer before Postcode and
            // BrutoInkomen before Geboortedatum.
            var envelope = $"<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><{operation} xmlns=\"{Ns}\" xmlns:a=\"{Dc}\">{parameters}</{operation}></s:Body></s:Envelope>";
            using (var stream = request.GetRequestStream())
            {
                var bytes = Encoding.UTF8.GetBytes(envelope);
                stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                var text = reader.ReadToEnd();
                // The 401 for a wrong password has no XML body, so body is null unless the text
                // starts with "<". Callers that check only the status never touch it.
                var body = text.StartsWith("<") ? XDocument.Parse(text).Descendants().First(e => e.Name.LocalName == "Body") : null;
                return ((int)response.StatusCode, body);
            }
        }

        private static string Adres(string postcode, int huisnummer) => $"<adres><a:Huisnummer>{huisnummer}</a:Huisnummer><a:Postcode>{postcode}</a:Postcode></adres>";

        private static string Value(XElement element, string name) => element.Descendants().First(e => e.Name.LocalName == name).Value;

        /// <summary>
        /// Invariant culture makes "1.5" parse the same on every machine culture.
        /// </summary>
        private static double Number(XElement element, string name) => double.Parse(Value(element, name), System.Globalization.CultureInfo.InvariantCulture);

        private static XElement[] All(XElement element, string name) => element.Descendants().Where(e => e.Name.LocalName == name).ToArray();

        [Fact]
        public void Authentication_RefusesAWrongPassword()
        {
            // Repeating the call with the right password shows that the 401 came from the password
            // alone.
            Assert.Equal(401, Call("GetOpleidingen", password: "fout").status);
            Assert.Equal(200, Call("GetOpleidingen").status);
        }

        [Fact]
        public void GetVersion_ReportsProductAndFileVersion()
        {
            var (status, body) = Call("GetVersion");
            Assert.Equal(200, status);
            Assert.Equal("11.2.2.2", Value(body, "ProductVersion"));
            Assert.Equal("11.2.26009.2", Value(body, "FileVersion"));
        }

        [Fact]
        public void GetWoonlasten_GivesOneResultPerBaseProfileWithTotalsAndScore()
        {
            var (status, body) = Call("GetWoonlasten", Adres("5611AA", 10) + "<huur>600</huur><servicekosten>30</servicekosten><isZelfstandigeWoning>true</isZelfstandigeWoning>");
            Assert.Equal(200, status);
            var profielen = All(body, "WoonlastenProfiel");
            Assert.Equal(2, profielen.Length);
            Assert.Equal(new[] { "Alleen", "Stel" }, profielen.Select(p => Value(p, "Omschrijving")));
            foreach (var profiel in profielen)
            {
                var energie = Number(profiel, "TotaleEnergielasten");
                var toeslag = Number(profiel, "Huursubsidie");
                // Energy per year: gas × 1.5 + 200 + electricity × 0.25 + 300, compared to one
                // decimal.
                Assert.Equal(Number(profiel, "Gasverbruik") * 1.5 + 200 + Number(profiel, "Elektriciteitsverbruik") * 0.25 + 300, energie, 1);
                // Monthly rent plus service costs minus subsidy, times 12. For example, 12 × (600
                // + 30 − 100) = 6360, plus energy.
                Assert.Equal(energie + 12 * (600 + 30 - toeslag), Number(profiel, "TotaleWoonlasten"), 6);
                Assert.Equal("5", Value(profiel, "AantalVertrekken"));
                // Only the electricity and gas entries have child elements. The other Nutsproduct
                // elements are empty.
                Assert.Equal(2, All(profiel, "Nutsproduct").Count(n => n.HasElements));
            }
            Assert.True(Number(profielen[0], "Huursubsidie") > 0);
            // Score is 100 × total ÷ 40000, rounded. A total of 8000 gives 20.
            Assert.Equal(Math.Round(100 * Number(profielen[1], "TotaleWoonlasten") / 40000), Number(profielen[1], "Betaalbaarheidscore"));
        }

        [Fact]
        public void GetWoonlastenMetProfiel_CalculatesTheGivenProfile()
        {
            var profiel = "<profiel><a:Id>9</a:Id><a:IsKokenElektrisch>true</a:IsKokenElektrisch><a:IsPartnerAanwezig>false</a:IsPartnerAanwezig><a:Omschrijving>Eigen</a:Omschrijving>"
                + "<a:Opleiding><a:Id>3</a:Id></a:Opleiding><a:Personen><a:Persoon><a:BrutoInkomen>25000</a:BrutoInkomen><a:Geboortedatum>19900101</a:Geboortedatum></a:Persoon></a:Personen></profiel>";
            // The lower-case, spaced postcode still finds the dwelling stored as "5611 AA".
            var (status, body) = Call("GetWoonlastenMetProfiel", Adres("5611 aa", 10) + profiel + "<huur>500</huur><servicekosten>0</servicekosten><isZelfstandigeWoning>false</isZelfstandigeWoning>");
            Assert.Equal(200, status);
            var resultaat = All(body, "WoonlastenProfiel").Single();
            Assert.Equal("Eigen", Value(resultaat, "Omschrijving"));
            Assert.Equal(0, Number(resultaat, "Huursubsidie"));
            // With no service costs and no subsidy, the total is energy + 12 × 500 = energy +
            // 6000.
            Assert.Equal(Number(resultaat, "TotaleEnergielasten") + 12 * 500, Number(resultaat, "TotaleWoonlasten"), 6);
        }

        [Fact]
        public void GetWoonlastenMetProfiel_ListsEveryValidationMessageInTheFault()
        {
            // This profile breaks several rules at once: partner flag with one person, born in
            // 2020, zero income, and a postcode starting with 0. All messages must end up in one
            // fault.
            var profiel = "<profiel><a:IsPartnerAanwezig>true</a:IsPartnerAanwezig><a:Opleiding><a:Id>1</a:Id></a:Opleiding>"
                + "<a:Personen><a:Persoon><a:BrutoInkomen>0</a:BrutoInkomen><a:Geboortedatum>20200101</a:Geboortedatum></a:Persoon></a:Personen></profiel>";
            var (status, body) = Call("GetWoonlastenMetProfiel", Adres("0611AA", 10) + profiel + "<huur>500</huur><servicekosten>0</servicekosten><isZelfstandigeWoning>true</isZelfstandigeWoning>");
            Assert.Equal(500, status);
            Assert.Equal("Validation Error", Value(body, "faultstring"));
            Assert.Equal("De volgende validatie fouten zijn opgetreden", Value(body, "Omschrijving"));
            var details = Value(body, "Details");
            Assert.Contains("Postcode voldoet niet aan het formaat", details);
            Assert.Contains("Het aantal personen is niet conform het minimum", details);

            // With the partner flag off, the person count is valid, so the age rule becomes the
            // first message.
            profiel = profiel.Replace("<a:IsPartnerAanwezig>true", "<a:IsPartnerAanwezig>false");
            details = Value(Call("GetWoonlastenMetProfiel", Adres("5611AA", 10) + profiel + "<huur>500</huur><servicekosten>0</servicekosten><isZelfstandigeWoning>true</isZelfstandigeWoning>").body, "Details");
            Assert.StartsWith("Er is geen persoon ouder of gelijk aan 18", details);
        }

        [Fact]
        public void GetWoonlasten_UnknownOrInvalidAddressIsAFault()
        {
            var (status, body) = Call("GetWoonlasten", Adres("5611AA", 11) + "<huur>600</huur><servicekosten>0</servicekosten><isZelfstandigeWoning>true</isZelfstandigeWoning>");
            Assert.Equal(500, status);
            Assert.Contains("Adres niet gevonden", Value(body, "Omschrijving"));

            body = Call("GetWoonlasten", Adres("0611AA", 10) + "<huur>600</huur><servicekosten>0</servicekosten><isZelfstandigeWoning>true</isZelfstandigeWoning>").body;
            Assert.Equal("Validation Error", Value(body, "faultstring"));
            Assert.Contains("Postcode voldoet niet aan het formaat", Value(body, "Details"));
        }

        [Fact]
        public void GetWoninggegevens_GivesTheDwelling()
        {
            var (status, body) = Call("GetWoninggegevens", Adres("5611AA", 10));
            Assert.Equal(200, status);
            Assert.Equal("VHE-T10", Value(body, "VHE"));
            Assert.Equal("1965", Value(body, "Bouwjaar"));
            Assert.Equal("E", Value(body, "Energielabel"));
            Assert.Equal("Eengezinswoning", Value(All(body, "Woningtype").Single(), "Omschrijving"));
        }

        [Fact]
        public void GetBasisprofielen_ReturnsTheProfilesFile()
        {
            var (status, body) = Call("GetBasisprofielen");
            Assert.Equal(200, status);
            Assert.Equal(new[] { "1", "2" }, All(body, "Profiel").Select(p => Value(p, "Id")));
            Assert.Equal(3, All(body, "Persoon").Length);
        }

        [Fact]
        public void GetOpleidingenAndLastenClassificaties_ListTheFixedChoices()
        {
            Assert.Equal(new[] { "0", "1", "2", "3" }, All(Call("GetOpleidingen").body, "Opleiding").Select(o => Value(o, "Id")));
            Assert.Equal("Voldoet niet aan vereiste van Stomaweb", All(Call("GetLastenClassificaties").body, "LastenClassificatie").Select(o => Value(o, "Omschrijving")).Last());
        }

        [Fact]
        public void GetStandaardNutsproducten_ReturnsTheProductsFile()
        {
            var producten = All(Call("GetStandaardNutsproducten").body, "Nutsproduct");
            Assert.Equal(9, producten.Length);
            Assert.Equal(new[] { "Elektra", "Gas" }, producten.Where(p => p.HasElements).Select(p => Value(p, "Type")));
            // 1.5 is the gas price written into Nutsproducten.xml.
            Assert.Equal("1.5", Value(producten[2], "PrijsPerEenheid"));
        }
    }
}
