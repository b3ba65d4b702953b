/*
 * Runs the calculation facade end to end for energy use and housing costs, dwelling lookup and
 * rent allowance. The constructor writes a temporary semicolon-separated data file with one
 * dwelling record and builds a connection string pointing at it. Every address-based call receives
 * that string, so lookups can find only that one record. Most assertions check relations between
 * results (greater, smaller, a priced sum) rather than exact engine output; exact values are
 * checked only where they come straight from the data line.
 */
using System;
using System.IO;
using System.Linq;
using AssetsDataSupplier.Model;
using Xunit;
using Facade = AssetsDataSupplier.AssetsDataSupplier;

namespace BackEnd.Tests
{
    public class RekenkernFacadeTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own freshly
        /// written data file.
        /// </summary>
        private readonly string connectionString;

        public RekenkernFacadeTests()
        {
            // The first line starts with '#' and the second is the only record. The Woninggegevens
            // test reads it back as postcode, house number, addition, vhe, bouwjaar,
            // woningsubType, gebruiksoppervlakte, energieindex and energielabel, and the energy
            // test reads the last field as aantalVertrekken.
            var data = Path.GetTempFileName();
            File.WriteAllText(data, "# test\n9999 ZZ;7;b;VHE-T7;1988;Eengezinswoning;Hoekwoning;80;1.5;B;20240101;4\n");
            connectionString = "Data Source=" + data + ";";
        }

        /// <summary>
        /// Tests pass the postcode with and without a space and in either case, and the addition as
        /// "B" or "b". All of these match the record, so the lookup ignores those differences.
        /// </summary>
        private static Adres Adres(string postcode, int nummer, string toevoeging) => new Adres { postCode = postcode, huisNummer = nummer, huisNummerToevoeging = toevoeging };

        private static Nutsproduct Product(NutsType type, double prijs, double vastrecht) => new Nutsproduct { Type = type, PrijsPerEenheid = prijs, Vastrecht = vastrecht };

        /// <summary>
        /// Two adults with a partner flag and incomes of 30000 and 10000. Only the cooking flag
        /// varies, so comparing two calls isolates the effect of electric cooking.
        /// </summary>
        private static WoonlastenInvoer Huishouden(bool elektrischKoken) => new WoonlastenInvoer
        {
            isPartnerAanwezig = true,
            isElektrischKoken = elektrischKoken,
            personen = { new Persoon { geboortedatum = "19800101", brutoInkomen = 30000 }, new Persoon { geboortedatum = "19820101", brutoInkomen = 10000 } }
        };

        [Fact]
        public void MaatwerkEnergieVerbruik_KnownAddressGivesUseAndCostsPricedWithTheProducts()
        {
            // Water has a unit price of 0, so it adds only its fixed charge of 60 to the total
            // checked below.
            var financieel = new Financieel { Gas = Product(NutsType.Gas, 1.2, 300), Elektriciteit = Product(NutsType.Elektra, 0.3, 250), Water = Product(NutsType.Water, 0, 60) };
            // A fresh empty directory, so the file count below counts only files written by this
            // call.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

            // This call passes true as the fourth argument together with the directory, and
            // afterwards the directory holds two files.
            var result = Facade.calculateMaatwerkEnergieVerbruik(Adres("9999zz", 7, "B"), Huishouden(false), financieel, true, dir, connectionString);

            Assert.Empty(result.notifications.errors);
            Assert.True(result.energieResult.goedDoorgerekend);
            // Gas use must exceed area times energy index, here 80 × 1.5 = 120.
            Assert.True(result.energieResult.gasverbruik > 80 * 1.5);
            Assert.True(result.energieResult.elektriciteitsverbruik > 0);
            Assert.Equal(0, result.energieResult.geproduceerdeElektriciteit);
            Assert.True(result.energieResult.co2Uitstoot > 0);
            Assert.Equal(4, result.woonlasten.aantalVertrekken);
            // Each use is priced with its product and the fixed charges are added, compared to one
            // decimal place. For example, gas 1000 and electricity 2000 give 1200 + 300 + 600 +
            // 250 + 60 = 2410.
            Assert.Equal(result.energieResult.gasverbruik * 1.2 + 300 + result.energieResult.elektriciteitsverbruik * 0.3 + 250 + 60, result.woonlasten.totaalEnergieLasten, 1);
            Assert.Equal(2, Directory.GetFiles(dir).Length);

            // Same dwelling written differently, now with electric cooking, so gas must drop and
            // electricity must rise.
            var elektrisch = Facade.calculateMaatwerkEnergieVerbruik(Adres("9999 ZZ", 7, "b"), Huishouden(true), financieel, false, dir, connectionString);
            Assert.True(elektrisch.energieResult.gasverbruik < result.energieResult.gasverbruik);
            Assert.True(elektrisch.energieResult.elektriciteitsverbruik > result.energieResult.elektriciteitsverbruik);

            // The serializers are made once, not in a new generated assembly for every call.
            var gemaakt = AppDomain.CurrentDomain.GetAssemblies().Count(a => a.IsDynamic);
            // Ten further calls; fewer than ten new dynamic assemblies means one per call would
            // fail the check.
            for (var i = 0; i < 10; i++) Facade.calculateMaatwerkEnergieVerbruik(Adres("9999ZZ", 7, "B"), Huishouden(true), financieel, false, dir, connectionString);
            Assert.True(AppDomain.CurrentDomain.GetAssemblies().Count(a => a.IsDynamic) - gemaakt < 10);
        }

        [Fact]
        public void MaatwerkEnergieVerbruik_UnknownAddressComesBackAsOneError()
        {
            // No addition does not match the record's "b", so the lookup fails. The result carries
            // exactly one error instead of throwing, and the calculation is marked as not done.
            var result = Facade.calculateMaatwerkEnergieVerbruik(Adres("9999ZZ", 7, null), Huishouden(false), new Financieel(), false, "", connectionString);

            Assert.Single(result.notifications.errors);
            Assert.False(result.energieResult.goedDoorgerekend);
        }

        [Fact]
        public void Woninggegevens_KnownAddressGivesTheDwellingAndUnknownAnError()
        {
            var result = Facade.getWoninggegevens(Adres("9999 zz", 7, "B"), connectionString);
            Assert.Empty(result.notifications.errors);
            Assert.Equal("VHE-T7", result.woninggegevens.vhe);
            Assert.Equal(1988, result.woninggegevens.bouwjaar);
            Assert.Equal("Hoekwoning", result.woninggegevens.woningsubType);
            Assert.Equal(80, result.woninggegevens.gebruiksoppervlakte);
            Assert.Equal(1.5, result.woninggegevens.energieindex);
            Assert.Equal("B", result.woninggegevens.energielabel);

            // Number 8 is not in the data. The result still has a woninggegevens object, with its
            // fields left empty.
            var onbekend = Facade.getWoninggegevens(Adres("9999ZZ", 8, "B"), connectionString);
            Assert.Contains("niet gevonden", onbekend.notifications.errors.Single());
            Assert.Null(onbekend.woninggegevens.vhe);
        }

        /// <summary>
        /// One person with the given income and zero service costs. Every call also asserts that
        /// there are no errors, so the cases below must all be valid input.
        /// </summary>
        private static double Huurtoeslag(double huur, double inkomen, bool partner = false, bool zelfstandig = true, bool boveHuurgrens = false)
        {
            var invoer = new InvoerHuur { kalehuur = huur, servicekosten = 0, partnerAanwezig = partner, isZelfstandigeWoning = zelfstandig, rechtOpHuurgrensoverschrijding = boveHuurgrens };
            invoer.personen.Add(new Persoon { geboortedatum = "19800101", brutoInkomen = inkomen });
            var result = Facade.calculateHuurtoeslag(invoer);
            Assert.Empty(result.notifications.errors);
            return result.totaleHuurToeslag;
        }

        [Fact]
        public void Huurtoeslag_RisesWithRentFallsWithIncomeAndStopsAtTheLimits()
        {
            // 600 rent on 20000 income is the baseline. Higher rent raises the allowance and
            // higher income lowers it.
            var basis = Huurtoeslag(600, 20000);
            Assert.True(basis > 0);
            Assert.True(Huurtoeslag(650, 20000) > basis);
            Assert.True(Huurtoeslag(600, 25000) < basis);

            // A non-self-contained dwelling gives 0, and so does rent 900 unless the right to
            // exceed the rent limit is set. Income 40000 alone gives 0, but with a partner at rent
            // 800 it is positive.
            Assert.Equal(0, Huurtoeslag(600, 20000, zelfstandig: false));
            Assert.Equal(0, Huurtoeslag(900, 20000));
            Assert.True(Huurtoeslag(900, 20000, boveHuurgrens: true) > 0);
            Assert.Equal(0, Huurtoeslag(600, 40000));
            Assert.True(Huurtoeslag(800, 40000, partner: true) > 0);

            // Called directly because the helper asserts no errors. An input without persons
            // yields exactly one error.
            var zonderPersonen = Facade.calculateHuurtoeslag(new InvoerHuur { kalehuur = 600, isZelfstandigeWoning = true });
            Assert.Single(zonderPersonen.notifications.errors);
        }
    }
}
