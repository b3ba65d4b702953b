/*
 * Tests the validation, conversion and lookup rules of the web service layer by calling them
 * directly, without a host. The validation methods collect exceptions in a caller's list and
 * return a bool. Meldingen runs one such method, checks the bool and hands back the messages in
 * order. Other tests cover Persoon accepting either an age or a birth date, education mapping,
 * cost-classification lookups, the affordability score and reading profiles from an XML file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BetaalbaarheidsClassificatie;
using Gardavik.Assets.WoonlastenWebservice.Shared.Model;
using Gardavik.Assets.WoonlastenWebservice.V2.Services;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts;
using Xunit;

namespace BackEnd.Tests
{
    public class ServiceRulesTests
    {
        /// <summary>
        /// One person per birth date string, each with a gross income of 20000. Opleiding is set by
        /// id only.
        /// </summary>
        private static Profiel Profiel(bool partner, int opleiding, params string[] geboortedata) => new Profiel
        {
            Opleiding = new Opleiding { Id = opleiding },
            IsPartnerAanwezig = partner,
            Personen = geboortedata.Select(d => new Persoon { Geboortedatum = d, BrutoInkomen = 20000 }).ToList()
        };

        /// <summary>
        /// The expected bool is asserted first; the returned message list keeps the order in which
        /// the validator added errors.
        /// </summary>
        private static List<string> Meldingen(Func<List<Exception>, bool> validatie, bool verwacht)
        {
            var fouten = new List<Exception>();
            Assert.Equal(verwacht, validatie(fouten));
            return fouten.Select(f => f.Message).ToList();
        }

        [Fact]
        public void ValidateAdres_AcceptsBothPostcodeFormsAndRejectsBadPostcodeAndHuisnummer()
        {
            // Surrounding spaces, lowercase letters and a space inside the postcode are all
            // accepted.
            Assert.Empty(Meldingen(f => ValidatieService.ValidateAdres(new Adres { Postcode = " 1234ab ", Huisnummer = 1 }, f), true));
            Assert.Empty(Meldingen(f => ValidatieService.ValidateAdres(new Adres { Postcode = "1234 AB", Huisnummer = 1 }, f), true));

            // A postcode starting with 0 fails the format check and house number 0 counts as not
            // filled in. Both errors are reported, postcode first, so validation does not stop at
            // the first failure.
            var fouten = Meldingen(f => ValidatieService.ValidateAdres(new Adres { Postcode = "0123AB", Huisnummer = 0 }, f), false);
            Assert.Equal(2, fouten.Count);
            Assert.StartsWith("Postcode voldoet niet aan het formaat", fouten[0]);
            Assert.StartsWith("Huisnummer is niet ingevuld", fouten[1]);

            // A missing postcode or a null address each give exactly one message.
            Assert.StartsWith("Postcode is null", Meldingen(f => ValidatieService.ValidateAdres(new Adres { Huisnummer = 3 }, f), false).Single());
            Assert.StartsWith("Adres is null", Meldingen(f => ValidatieService.ValidateAdres(null, f), false).Single());
        }

        [Fact]
        public void ValidateProfiel_ChecksOpleidingPartnerAndAdult()
        {
            Assert.Empty(Meldingen(f => ValidatieService.ValidateProfiel(Profiel(true, 3, "19800101", "19820101"), f), true));

            // Id 4 is outside the known ids, which run 0 to 3 according to the conversion test
            // below.
            Assert.StartsWith("Opleiding is onbekend", Meldingen(f => ValidatieService.ValidateProfiel(Profiel(false, 4, "19800101"), f), false).Single());
            // A partner flag with only one person fails the minimum number of persons.
            Assert.StartsWith("Het aantal personen is niet conform het minimum", Meldingen(f => ValidatieService.ValidateProfiel(Profiel(true, 1, "19800101"), f), false).Single());
            // A profile with no persons set gives one message about the person collection.
            Assert.StartsWith("De verzameling personen", Meldingen(f => ValidatieService.ValidateProfiel(new Profiel { Opleiding = new Opleiding() }, f), false).Single());

            // Ages are computed from today, so the boundary stays exact: turning 18 today passes,
            // while 17 fails.
            var kind = DateTime.Today.AddYears(-17).ToString("yyyyMMdd");
            Assert.StartsWith("Er is geen persoon ouder of gelijk aan 18", Meldingen(f => ValidatieService.ValidateProfiel(Profiel(false, 1, kind), f), false).Single());
            var net18 = DateTime.Today.AddYears(-18).ToString("yyyyMMdd");
            Assert.Empty(Meldingen(f => ValidatieService.ValidateProfiel(Profiel(false, 1, net18), f), true));
        }

        [Fact]
        public void ValidateProfiel_ReportsBadlyFormedDateAndStillChecksTheOthers()
        {
            // Month 13 is reported, yet the result is true and this is the only message, because
            // the other person is an adult and the partner rule is met.
            Assert.StartsWith("Datum 19801332 is niet volgens een isostring formaat", Meldingen(f => ValidatieService.ValidateProfiel(Profiel(true, 1, "19801332", "19700101"), f), true).Single());

            // A dashed date is not in yyyyMMdd form, so that person cannot count as an adult. This
            // gives a second message and false.
            var fouten = Meldingen(f => ValidatieService.ValidateProfiel(Profiel(false, 1, "1980-01-01"), f), false);
            Assert.Equal(2, fouten.Count);
            Assert.StartsWith("Er is geen persoon", fouten[1]);
            // GetAllExceptions puts a newline after every message, including the last.
            Assert.Equal(string.Join(Environment.NewLine, fouten) + Environment.NewLine, ValidatieService.GetAllExceptions(fouten.Select(m => new Exception(m)).ToList()));
        }

        [Fact]
        public void Persoon_SmallNumberIsAnAgeAndLargeNumberABirthDate()
        {
            // A short number is read as an age, so "40" becomes today minus 40 years in yyyyMMdd
            // and the choice switches to Leeftijd.
            var persoon = new Persoon { Geboortedatum = "40" };
            Assert.Equal(DateTime.Now.AddYears(-40).ToString("yyyyMMdd"), persoon.Geboortedatum);
            Assert.Equal(LeeftijdKeuzeEnum.Leeftijd, persoon.LeeftijdKeuze);

            // An eight-digit value is kept as a birth date; setting Leeftijd to 0 afterwards
            // leaves it and switches the choice to Geboortedatum.
            persoon.Geboortedatum = "19840315";
            persoon.Leeftijd = 0;
            Assert.Equal("19840315", persoon.Geboortedatum);
            Assert.Equal(LeeftijdKeuzeEnum.Geboortedatum, persoon.LeeftijdKeuze);
        }

        [Fact]
        public void Opleiding_ConvertsToThreeEngineLevels()
        {
            // Ids 0 to 3 map to Midden, Laag, Midden and Hoog. Id 4 throws exactly
            // System.Exception, since Assert.Throws does not accept derived types.
            var levels = Enumerable.Range(0, 4).Select(id => OpleidingService.convertOpleidingToDataSupplierOpleiding(new Opleiding { Id = id })).ToArray();
            Assert.Equal(new[] { AssetsDataSupplier.Model.Opleiding.Midden, AssetsDataSupplier.Model.Opleiding.Laag, AssetsDataSupplier.Model.Opleiding.Midden, AssetsDataSupplier.Model.Opleiding.Hoog }, levels);
            Assert.Throws<Exception>(() => OpleidingService.convertOpleidingToDataSupplierOpleiding(new Opleiding { Id = 4 }));
        }

        [Fact]
        public void LastenClassificaties_LookupsByIdTextAndEnum()
        {
            // Ids 0 to 4 exist and an unknown id gives null. Text lookup matches an uppercase
            // input and maps unknown text to 0 instead of failing.
            var service = LastenClassificatieService.Instance;
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, service.LastenClassificaties.Select(l => l.Id));
            Assert.Equal("Voldoet niet aan vereiste van Stomaweb", service.GetOmschrijvingById(4));
            Assert.Null(service.GetOmschrijvingById(5));
            Assert.Equal(2, service.GetIdByOmschrijving("SERVICEKOSTEN"));
            Assert.Equal(0, service.GetIdByOmschrijving("iets anders"));
            Assert.Equal(3, service.GetLastenClassificatieByEnum(LastenClassificatieEnum.Woonlasten).Id);
        }

        [Fact]
        public void BetaalbaarheidScore_IsShareOfYearlyIncomeRounded()
        {
            var profiel = Profiel(true, 1, "19800101", "19800101");
            // Two incomes of 20000 make 40000. 10000 / 40000 gives 25, and 5180 / 40000 = 12.95
            // rounds to 13.
            Assert.Equal(25, CalculationService.GetBetaalbaarheidScore(profiel, 10000));
            Assert.Equal(13, CalculationService.GetBetaalbaarheidScore(profiel, 5180));
            profiel.Personen.ForEach(p => p.BrutoInkomen = 0);
            // With zero income the score for 5 is 500 rather than an error.
            Assert.Equal(500, CalculationService.GetBetaalbaarheidScore(profiel, 5));
        }

        [Fact]
        public void ReadBasisprofielen_ReadsTheFileAndChecksTheName()
        {
            var bestand = Path.GetTempFileName();
            // The root element matches the type argument, and the generic parameter chooses the
            // type the file is read into.
            File.WriteAllText(bestand, "<BasisprofielenAlgemeen><Basisprofielen><Profiel><Id>7</Id><Omschrijving>Stel</Omschrijving>"
                + "<Opleiding><Id>2</Id></Opleiding><Personen><Persoon><Geboortedatum>19700101</Geboortedatum><BrutoInkomen>30000</BrutoInkomen></Persoon></Personen>"
                + "<IsPartnerAanwezig>true</IsPartnerAanwezig></Profiel></Basisprofielen></BasisprofielenAlgemeen>");

            var profiel = ProfielenService.Instance.ReadBasisprofielen<BasisprofielenAlgemeen>(bestand).Basisprofielen.Single();
            Assert.Equal(7, profiel.Id);
            Assert.True(profiel.IsPartnerAanwezig);
            Assert.Equal("19700101", profiel.Personen.Single().Geboortedatum);
            Assert.Equal(30000, profiel.Personen.Single().BrutoInkomen);

            // An empty path raises ArgumentException and an absent file raises
            // FileNotFoundException.
            Assert.Throws<ArgumentException>(() => ProfielenService.Instance.ReadBasisprofielen<BasisprofielenAlgemeen>(""));
            Assert.Throws<FileNotFoundException>(() => ProfielenService.Instance.ReadBasisprofielen<BasisprofielenAlgemeen>(bestand + ".weg"));
            File.Delete(bestand);
        }
    }
}
