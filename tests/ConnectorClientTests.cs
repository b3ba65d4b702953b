using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Gardavik.Connector.Client;
using Xunit;

namespace BackEnd.Tests
{
    public class ConnectorClientTests : IClassFixture<ConnectorStandIn>
    {
        private static readonly Guid Utrecht = new Guid("a0000000-0000-4000-8000-00000000000a");
        private static readonly Guid Rotterdam = new Guid("c0000000-0000-4000-8000-00000000000c");
        private static readonly Guid Vhe0001 = new Guid("1b2c3d4e-0000-4000-8000-000000000001");
        private readonly int port;

        public ConnectorClientTests(ConnectorStandIn standIn)
        {
            port = standIn.Port;
        }

        private Connector Connect(bool database = true, int? servicePort = null)
        {
            var connector = new Connector();
            connector.GardavikTCPClient.Port = servicePort ?? port;
            Assert.True(connector.GardavikTCPClient.Connect("Test", out var message), message);
            Assert.EndsWith("Majorversie :80", message);
            if (database) Assert.True(connector.Database.SetDefaultDatabase(out _, out _, out _));
            return connector;
        }

        [Fact]
        public void Connect_ChecksTheVersionAndChoosesDatabases()
        {
            var connector = Connect(false);
            Assert.True(connector.Database.SetDefaultDatabase(out var versie, out _, out var message));
            Assert.Equal(80, versie);
            Assert.Equal("", message);
            Assert.True(connector.Database.SetDatabase("Archief", out versie, out _, out _));
            Assert.Equal(79, versie);
            Assert.False(connector.Database.SetDatabase("Onbekend", out _, out var code, out message));
            Assert.Equal(7, code);
            Assert.Contains("Onbekend", message);
        }

        [Fact]
        public void Address_SelectsByVheAddressAndId()
        {
            var connector = Connect();
            Assert.True(connector.Address.SetAddressByVHE("VHE0002"));
            Assert.True(connector.Get.ID(out var id, out _, out _));
            Assert.Equal(new Guid("1b2c3d4e-0000-4000-8000-000000000002"), id);

            Assert.True(connector.Address.SetAddressByAddress("1234 ab", 1, "", null));
            Assert.True(connector.Get.Eenheid(out var eenheid, out _, out _));
            Assert.Equal("VHE0001", eenheid);

            Assert.True(connector.Address.SetAddressById(new Guid("1b2c3d4e-0000-4000-8000-000000000004")));
            Assert.True(connector.Get.Eenheid(out eenheid, out _, out _));
            Assert.Equal("VHE0207", eenheid);
        }

        [Fact]
        public void Settings_AcceptClampOrRefuseDatesAndSendTheOthers()
        {
            var connector = Connect();
            Assert.True(connector.Settings.SetStartDate("20240101000000"));
            Assert.True(connector.Settings.SetStartDate("16000101000000"));
            Assert.True(connector.Settings.SetStartDate(new DateTime(1500, 1, 1)));
            Assert.False(connector.Settings.SetStartDate("2024-01-01"));
            Assert.False(connector.Settings.SetEndDate("20240101"));
            Assert.False(connector.Settings.SetEndDate("20241301000000"));
            Assert.True(connector.Settings.SetEndDate(DateTime.Now));
            Assert.True(connector.Settings.SetDeelvoorraad(Utrecht));
            Assert.True(connector.Settings.SetInspecteur("INSP01"));
            Assert.True(connector.Settings.SetInspectiestatus(WebInspectieStatus.Geannuleerd));
        }

        [Fact]
        public void Get_ReturnsIdEenheidAdressetFilesAndClientVersion()
        {
            var connector = Connect();
            connector.Address.SetAddressByVHE("VHE0001");
            Assert.True(connector.Get.ID(out var id, out _, out _));
            Assert.Equal(Vhe0001, id);

            Assert.True(connector.Get.AdresSet(out var set, out _, out _));
            Assert.Equal(new[] { "Dorpsstraat 1", "1234AB", "1", "", "0", "Dorpsstraat", "Centrum", "Oost", "Hoofdkantoor", "Utrecht", "Utrecht", "VHE0001", "000101", "000201", "000301" },
                new[] { set.Naam, set.Postcode, set.Huisnummer, set.Extensie, set.Volgnummer, set.Straat, set.CorporatieBuurt, set.CorporatieWijk, set.Vestiging, set.Woonplaats, set.Gemeente, set.Eenheid, set.Complex, set.TechnischComplex, set.FinancieelComplex });
            Assert.Equal(new[] { "0344010000012345", "0344100000054321", "1975", "2005", "Tussenwoning", "Woning", "Woonfunctie", "REF-1", "AM-1001", "C", "20210312", "20210320", "20310320", "B" },
                new[] { set.BagObjectId, set.BagPandId, set.BouwjaarEPA, set.RenovatiejaarEPA, set.TypeWoning, set.Objecttype, set.Gebruiksfunctie, set.ReferentieAfgemeld, set.Afmeldnummer, set.AfgemeldEnergielabel, set.AfgemeldeOpnamedatum, set.Afmelddatum, set.AfgemeldGeldigTot, set.HuidigeEnergielabel });
            Assert.Equal(new[] { 92.5f, 1.6f, 210.4f, 180.2f, 210.4f, 2650f, 1240f, 0f, 2.9f },
                new[] { set.Gebruiksoppervlakte, set.AfgemeldeEnergieIndex, set.AfgemeldeEP2, set.HuidigeEP2, set.PrimairEnergieverbruik, set.Elektraverbruik, set.Gasverbruik, set.Warmteverbruik, set.Co2Uitstoot });

            Assert.True(connector.Get.CertificaatBestand(out var bytes, out _, out _));
            Assert.Equal("certificaat van VHE0001", Encoding.UTF8.GetString(bytes));
            Assert.True(connector.Get.HuidigeProjectBestandZipped(out bytes, out _, out _));
            Assert.Equal("project van VHE0001", Encoding.UTF8.GetString(bytes));

            connector.Address.SetAddressByVHE("VHE0002");
            Assert.False(connector.Get.DefinitiefLabelBestand(out bytes, out var code, out _));
            Assert.Equal(18, code);
            Assert.Null(bytes);

            Assert.True(connector.Get.ConnClientVersion(out var versie, out _, out _));
            Assert.Equal("11.2.2.2", versie);
        }

        [Fact]
        public void SetAdresset_KeepsOrClearsEmptyFields()
        {
            var connector = Connect();
            connector.Address.SetAddressByVHE("VHE0103");
            var set = new AddressSetSet { Straat = "Coöperatielaan", Woonplaats = "" };
            Assert.True(connector.Set.Adresset(false, set, out _, out _));
            Assert.True(connector.Get.AdresSet(out var gelezen, out _, out _));
            Assert.Equal("Coöperatielaan", gelezen.Straat);
            Assert.Equal("Den Haag", gelezen.Woonplaats);
            Assert.Equal("2511CV", gelezen.Postcode);

            set = new AddressSetSet { LegeVeldenOverschrijven = true, Postcode = "2511CV", Huisnummer = "12", Volgnummer = "0", Eenheid = "VHE0103", Straat = "Laan" };
            Assert.True(connector.Set.Adresset(false, set, out _, out _));
            Assert.True(connector.Get.AdresSet(out gelezen, out _, out _));
            Assert.Equal("Laan", gelezen.Straat);
            Assert.Equal("", gelezen.Woonplaats);
            Assert.Equal("VHE0103", gelezen.Eenheid);
        }

        [Fact]
        public void Do_InsertsMovesHidesAndTellsWhetherAnObjectExists()
        {
            var connector = Connect();
            Assert.False(connector.Do.InsertEmpty(out _, out var code, out _));
            Assert.Equal(19, code);

            connector.Settings.SetDeelvoorraad(Utrecht);
            Assert.True(connector.Do.InsertEmpty(out var nieuw, out _, out _));
            Assert.NotEqual(Guid.Empty, nieuw);
            connector.Address.SetAddressById(nieuw);
            Assert.True(connector.Do.DoesExist(out var bestaat, out _, out _));
            Assert.Equal(nieuw, bestaat);

            connector.Settings.SetDeelvoorraad(Rotterdam);
            Assert.True(connector.Do.Move(out var verplaatst, out _, out _));
            Assert.Equal(nieuw, verplaatst);

            Assert.True(connector.Do.Hide(out var aantal, out _, out _));
            Assert.Equal(1, aantal);
            Assert.True(connector.Do.DoesExist(out bestaat, out _, out _));
            Assert.Equal(Guid.Empty, bestaat);
            Assert.False(connector.Get.ID(out _, out code, out _));
            Assert.Equal(5, code);
        }

        [Fact]
        public void List_GivesDeelvoorradenAndTheObjectsInADateRange()
        {
            var connector = Connect();
            Assert.True(connector.List.Deelvoorraden(out var deelvoorraden, out _, out _));
            Assert.Equal(new[] { "Utrecht centrum", "Den Haag", "Rotterdam" }, deelvoorraden.Select(d => d.Naam));
            Assert.Equal(Utrecht, deelvoorraden[0].ID);

            connector.Settings.SetStartDate("20240101000000");
            connector.Settings.SetEndDate("20240331235959");
            Assert.True(connector.List.AdressenRange(TYPE.GemuteerdeAdressenRange, out var gemuteerd, out _, out _));
            Assert.Equal(new[] { "1234AB 1  0", "1234AB 3 A 0" }, gemuteerd);

            connector.Settings.SetStartDate("20210101000000");
            connector.Settings.SetEndDate("20221231235959");
            Assert.True(connector.List.AdressenRange(TYPE.AfgemeldeAdressenRange, out var afgemeld, out _, out _));
            Assert.Equal(new[] { "1234AB 1  0", "2511CV 12  0" }, afgemeld);
        }

        [Fact]
        public void Fail_CarriesCodeAndMessage()
        {
            var connector = Connect(false);
            connector.Address.SetAddressByVHE("VHE0001");
            Assert.False(connector.Get.ID(out _, out var code, out var message));
            Assert.Equal(7, code);
            Assert.Equal("Geen database gekozen", message);

            connector.Database.SetDefaultDatabase(out _, out _, out _);
            connector.Address.SetAddressByVHE("BESTAAT-NIET");
            Assert.False(connector.Get.Eenheid(out _, out code, out message));
            Assert.Equal(5, code);
            Assert.Equal("Adres niet gevonden", message);
        }

        /// <summary>A service on a free port that answers each EXEC with the next answer, then closes.</summary>
        private static int Service(params string[] answers)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    foreach (var answer in answers)
                    {
                        while (reader.ReadLine() != "EXEC")
                        {
                        }
                        var bytes = Encoding.ASCII.GetBytes(answer);
                        client.GetStream().Write(bytes, 0, bytes.Length);
                    }
                }
                listener.Stop();
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void Get_FailsWhenTheServiceClosesInTheMiddleOfAnAnswer()
        {
            var connector = Connect(false, Service("OK\n80\n", "OK\n100\nabc"));
            var file = Task.Run(() => connector.Get.CertificaatBestand(out _, out _, out _));
            Assert.IsType<IOException>(Assert.Throws<AggregateException>(() => file.Wait(10000)).InnerException);

            connector = Connect(false, Service("OK\n80\n", "OK\n\nDorpsstraat 1\n1234AB\n"));
            Assert.False(connector.Get.AdresSet(out _, out var code, out _));
            Assert.Equal(199, code);
        }

        [Fact]
        public void Disconnect_ClosesTheConnectionAndConnectOpensANewOne()
        {
            var connector = Connect();
            Assert.True(connector.GardavikTCPClient.Disconnect());
            Assert.False(connector.GardavikTCPClient.Connected);
            Assert.Throws<ArgumentException>(() => connector.GardavikTCPClient.Disconnect());
            Assert.True(connector.GardavikTCPClient.Connect("Test", out var message), message);
            Assert.True(connector.Database.SetDefaultDatabase(out _, out _, out _));
        }
    }
}
