/*
 * Static checks on address and profile input that record each problem as an Exception in a
 * caller-supplied list and return whether every check passed. GetAllExceptions then joins the
 * collected messages into one text. The public validators run all their sub-checks without
 * short-circuiting, so one call reports every error, except that the age check runs only after the
 * person-count check succeeds. Education ids are checked against the OpleidingService singleton
 * list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts;

namespace Gardavik.Assets.WoonlastenWebservice.V2.Services
{
    public static class ValidatieService
    {
        /// <summary>
        /// Four digits with a non-zero first digit, an optional single space, then two letters.
        /// With IgnoreCase, "1012ab" and "1012 AB" both match, while "0123 AB" does not.
        /// </summary>
        private const string PostcodePattern = "^[1-9]{1}[0-9]{3} ?[A-Z]{2}$";
        private const int MinimumInkomen = -1;
        private const int MinimaleLeeftijd = 18;

        public static bool ValidateAdres(Adres adres, IList<Exception> foutmeldingen)
        {
            // When no list is passed, errors go into a local list the caller never sees, and only
            // the bool result remains.
            if (foutmeldingen == null)
                foutmeldingen = new List<Exception>();

            if (adres == null)
            {
                foutmeldingen.Add(new ArgumentNullException("adres", "Adres is null"));
                return false;
            }

            // Both checks run before the results are combined, so a bad postcode and a bad house
            // number each add their own error.
            var postcodeCorrect = ValidatePostcode(adres.Postcode, foutmeldingen);

            var huisnummerCorrect = ValidateHuisnummer(adres.Huisnummer, foutmeldingen);

            return postcodeCorrect && huisnummerCorrect;
        }

        public static bool ValidateProfiel(Profiel profiel, List<Exception> foutmeldingen)
        {
            // As in ValidateAdres, a null list keeps the messages from reaching the caller.
            if (foutmeldingen == null)
                foutmeldingen = new List<Exception>();

            if (profiel == null)
            {
                foutmeldingen.Add(new ArgumentNullException("profiel", "profiel is null"));
                return false;
            }

            // A null Opleiding throws here instead of being recorded as an error.
            var opleidingCorrect = ValidateOpleiding(profiel.Opleiding.Id, foutmeldingen);

            // Sums the gross incomes of all persons and raises the result to at least 1. For
            // example, incomes 0 and -5 sum to -5 and become 1, and a null list gives 1. An int
            // sum past int.MaxValue throws an OverflowException.
            var minimaalVereistInkomen = profiel.Personen == null ? 1 : Math.Max(1, profiel.Personen.Sum(x => x.BrutoInkomen));

            var inkomenCorrect = ValidateInkomen(minimaalVereistInkomen, foutmeldingen);

            var aantalPersonenCorrect = ValidateAantalPersonen(profiel.Personen, foutmeldingen, profiel.IsPartnerAanwezig);

            var leeftijdCorrect = false;
            // Skipping the age check after a failed count avoids a second error for a null or
            // too-short list, and leeftijdCorrect stays false.
            if (aantalPersonenCorrect)
            {
                leeftijdCorrect = ValidateMinimaleLeeftijd(profiel.Personen, foutmeldingen);
            }

            return opleidingCorrect && inkomenCorrect && aantalPersonenCorrect && leeftijdCorrect;
        }

        /// <summary>
        /// Appends each message followed by a newline. An empty list gives an empty string, and a
        /// null list throws.
        /// </summary>
        public static string GetAllExceptions(IList<Exception> foutmeldingen)
        {
            var foutMeldingsBuilder = new StringBuilder();
            if (foutmeldingen == null)
                throw new ArgumentNullException("foutmeldingen", "Foutmeldingen is null");

            foreach (var e in foutmeldingen)
            {
                foutMeldingsBuilder.Append(e.Message + Environment.NewLine);
            }
            return foutMeldingsBuilder.ToString();
        }

        private static bool ValidatePostcode(string postcode, IList<Exception> foutmeldingen)
        {
            if (String.IsNullOrEmpty(postcode))
            {
                foutmeldingen.Add(new ArgumentNullException("postcode", "Postcode is null of een lege string, hiermee kan geen woning gezocht worden"));
                return false;
            }

            var rePostcode = new Regex(PostcodePattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);

            // The postcode is trimmed first, so leading or trailing whitespace does not cause a
            // rejection.
            if (!rePostcode.IsMatch(postcode.Trim()))
            {
                foutmeldingen.Add(new ArgumentException("Postcode voldoet niet aan het formaat", "postcode"));
                return false;
            }
            return true;
        }

        private static bool ValidateHuisnummer(int huisnummer, IList<Exception> foutmeldingen)
        {
            // Zero and negative numbers are rejected, and any positive number passes.
            if (0 >= huisnummer)
            {
                foutmeldingen.Add(new ArgumentException("Huisnummer is niet ingevuld of ongeldig huisnummer.", "huisnummer"));
                return false;
            }
            return true;
        }

        private static bool ValidateOpleiding(int opleiding, IList<Exception> foutmeldingen)
        {
            // Valid ids are exactly those listed by OpleidingService, which are 0 to 3.
            if (OpleidingService.Instance.GetOmschrijvingById(opleiding) == null)
            {
                foutmeldingen.Add(new ArgumentException("Opleiding is onbekend.", "opleiding"));
                return false;
            }
            return true;
        }

        private static bool ValidateInkomen(int inkomen, IList<Exception> foutmeldingen)
        {
            // Rejects -1 and lower, so an income of 0 passes.
            if (MinimumInkomen >= inkomen)
            {
                foutmeldingen.Add(new ArgumentException("Inkomen is lager dan minimum vereist inkomen.", "inkomen"));
                return false;
            }
            return true;
        }

        private static bool ValidateAantalPersonen(IList<Persoon> personen, IList<Exception> foutmeldingen, bool isPartnerAanwezig = false)
        {
            const int minAantal = 1;
            if (personen == null)
            {
                foutmeldingen.Add(new ArgumentNullException("personen", "De verzameling personen is een niet bestaande verzameling"));
                return false;
            }
            // At least one person is needed, or two when a partner is present. For example, a
            // partner flag with one person adds an error.
            var minAantalConform = minAantal;
            if (isPartnerAanwezig)
            {
                minAantalConform = minAantal + 1;
            }
            if (minAantalConform > personen.Count)
            {
                foutmeldingen.Add(new ArgumentException("Het aantal personen is niet conform het minimum", "personen"));
                return false;
            }
            return true;
        }

        private static bool ValidateMinimaleLeeftijd(IEnumerable<Persoon> personen, IList<Exception> foutmeldingen)
        {
            var aanwezig = false;
            if (personen == null)
            {
                foutmeldingen.Add(new ArgumentNullException("personen", "De verzameling personen is een niet bestaande verzameling"));
                return false;
            }
            // Today and each birth date become yyyyMMdd integers. Because month and day fill the
            // last four digits, dropping those digits from the difference gives whole years: a
            // difference of 179999 (one day short) yields 17, and 180000 yields 18.
            var now = int.Parse(DateTime.Today.ToString("yyyyMMdd"));

            foreach (var persoon in personen)
            {
                try
                {
                    // ParseExact requires exactly eight digits in yyyyMMdd form. A bad value lands
                    // in the FormatException branch, while a null value throws
                    // ArgumentNullException, which the general catch records as it is.
                    var geboortedatum = DateTime.ParseExact(persoon.Geboortedatum, "yyyyMMdd", CultureInfo.InvariantCulture);
                    var geboorte = int.Parse(geboortedatum.ToString("yyyyMMdd"));
                    var leeftijdString = (now - geboorte).ToString(CultureInfo.InvariantCulture);
                    var leeftijd = 0;
                    // A difference of four or fewer characters means under a year or a future
                    // birth and leaves the age at 0. A longer negative difference such as "-10000"
                    // becomes -1, so neither case ever counts as an adult.
                    if (leeftijdString.Length > 4)
                    {
                        leeftijd = int.Parse(leeftijdString.Substring(0, leeftijdString.Length - 4));
                    }
                    if (MinimaleLeeftijd <= leeftijd)
                    {
                        aanwezig = true;
                    }
                }
                catch (FormatException)
                {
                    foutmeldingen.Add(new ArgumentException("Datum " + persoon.Geboortedatum + " is niet volgens een isostring formaat, bijvoorbeeld (19801023) voor 23-10-1980", "personen"));
                }
                catch (Exception ex)
                {
                    foutmeldingen.Add(ex);
                }
            }

            // This is also reached when every date failed to parse, so bad dates add their format
            // errors plus this one. An empty list adds only this error.
            if (!aanwezig)
            {
                foutmeldingen.Add(new ArgumentException("Er is geen persoon ouder of gelijk aan " + MinimaleLeeftijd.ToString(CultureInfo.InvariantCulture) + " aanwezig", "personen"));
                return false;
            }
            return true;
        }
    }
}
