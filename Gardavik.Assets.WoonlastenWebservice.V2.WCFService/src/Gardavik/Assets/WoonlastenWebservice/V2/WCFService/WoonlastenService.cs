/*
 * Implements the WCF contract by passing each call to the data supplier or to shared profile,
 * education, classification and utility-product services, then mapping their results onto response
 * contracts. The cost operations first validate the address and profile. They then run the energy
 * calculation and the rent allowance calculation in turn and combine both into one profile result
 * with a total and an affordability score. Every failure leaves as a FaultException<Foutbericht>.
 * Error lists from the supplier become exceptions, and the GetFaultException overloads build the
 * fault, log it and collect the messages of inner exceptions into its details. Apart from the
 * static logger, nothing is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using NLog;
using Gardavik.Assets.WoonlastenWebservice.V2.Services;
using Gardavik.Assets.WoonlastenWebservice.Shared.Configuration;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.FaultContracts;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.ServiceContracts;
using AssetsDataSupplier;
using AssetsDataSupplier.Model;
using BetaalbaarheidsClassificatie;
using Adres = Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts.Adres;
using Woninggegevens = Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts.Woninggegevens;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService
{
    [ServiceBehavior(Namespace = "http://gardavik.assets.woonlastenwebservice/")]
    public class WoonlastenService : IWoonlastenService
    {
        /// <summary>
        /// Fault reason for validation faults. GetVersion also uses it for any failure, so its
        /// faults carry this fixed text as their reason instead of the exception message.
        /// </summary>
        private const string ValidatieError = "Validation Error";
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <inheritdoc/>
        public WoonlastenResponse GetWoonlasten(Adres adres, double huur, double servicekosten,
            bool isZelfstandigeWoning)
        {
            Log.Info("GetWoonlasten is aangeroepen");
            // The null checks keep the trace line from dereferencing a missing address.
            Log.Trace(
                $"GetWoonlasten is aangeroepen met parameters: Adres={(adres == null ? "null" : adres.ToString(";"))} Huur={huur} Servicekosten={servicekosten} isZelfstandigeWoning={isZelfstandigeWoning}");

            try
            {
                var woonlastenResponse = new WoonlastenResponse();

                // Base profiles are read again on every call. Each one is calculated separately
                // against the same address and amounts, so a single failing profile aborts the
                // whole response.
                var alleBasisprofielen = ProfielenService.Instance.ReadBasisprofielen<BasisprofielenAlgemeen>(Configuration.GetBaseProfilesPath());

                woonlastenResponse.Adres = adres;
                woonlastenResponse.WoonlastenProfielen = new List<WoonlastenProfiel>();

                foreach (Profiel profiel in alleBasisprofielen.Basisprofielen)
                {
                    woonlastenResponse.WoonlastenProfielen.Add(GetWoonlastenProfiel(adres, profiel, huur, servicekosten, isZelfstandigeWoning));
                }

                return woonlastenResponse;
            }
            catch (FaultException<Foutbericht>)
            {
                // A validation fault already lists every message and goes to the client as it is.
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure is wrapped here in a new fault. Its reason becomes the message
                // of the caught exception.
                throw GetFaultException(exception);
            }
        }

        /// <inheritdoc/>
        public WoonlastenResponse GetWoonlastenMetProfiel(Adres adres, Profiel profiel, double huur, double servicekosten,
            bool isZelfstandigeWoning)
        {
            Log.Info("GetWoonlastenMetProfiel is aangeroepen");
            Log.Trace(
                $"GetWoonlastenMetProfiel is aangeroepen met parameters: Adres={(adres == null ? "null" : adres.ToString(";"))} Profiel={(profiel == null ? "null" : profiel.ToString(";", ","))} Huur={huur} Servicekosten={servicekosten} isZelfstandigeWoning={isZelfstandigeWoning}");

            try
            {
                // No base profiles are read here. The caller's profile is validated and calculated
                // once inside GetWoonlastenProfiel.
                var woonlastenProfiel = GetWoonlastenProfiel(adres, profiel, huur, servicekosten, isZelfstandigeWoning);

                return new WoonlastenResponse
                {
                    Adres = adres,
                    WoonlastenProfielen = new List<WoonlastenProfiel>
                    {
                        woonlastenProfiel
                    }
                };

            }
            catch (FaultException<Foutbericht>)
            {
                // This catch must stay before the general one, or validation faults would be
                // wrapped again and lose their reason and details.
                throw;
            }
            catch (Exception exception)
            {
                throw GetFaultException(exception);
            }
        }

        /// <inheritdoc/>
        public WoninggegevensResponse GetWoninggegevens(Adres adres)
        {
            Log.Info("GetWoninggegevens is aangeroepen");
            Log.Trace("GetWoninggegevens is aangeroepen met parameter: Adres=" + (adres == null ? "null" : adres.ToString(";")));

            // A missing address or a supplier error comes back as a Foutbericht fault, as in the
            // other operations.
            try
            {
                // The contract address is copied field by field into the supplier's own Adres
                // model. GetWoonlastenProfiel repeats the same mapping.
                AssetsDataSupplier.Model.WoninggegevensResult result = AssetsDataSupplier.AssetsDataSupplier.getWoninggegevens(new AssetsDataSupplier.Model.Adres()
                {
                    postCode = adres.Postcode,
                    huisNummer = adres.Huisnummer,
                    huisNummerToevoeging = adres.Huisnummertoevoeging,
                    volgNummer = adres.Volgnummer
                }, Configuration.ConnectionString);

                // The supplier reports problems as a notification list instead of throwing. Any
                // error becomes an exception that lists each error on its own line: errors A and B
                // give "...following errors: \nA\nB\n".
                if(result.notifications.errors.Count > 0)
                {
                    string errorString = result.notifications.errors.Aggregate("", (current, error) => current + error + "\n");
                    throw new Exception("Calculation not successful contained the following errors: \n" + errorString);
                }

                return new WoninggegevensResponse
                {
                    Adres = adres,
                    Woninggegevens = new Woninggegevens
                    {
                        VHE = result.woninggegevens.vhe,
                        Bouwjaar = result.woninggegevens.bouwjaar,
                        Woningtype = new Woningtype(0, result.woninggegevens.woningType),
                        Woningsubtype = new Woningsubtype(0, result.woninggegevens.woningsubType),
                        Gebruiksoppervlak = result.woninggegevens.gebruiksoppervlakte,
                        EnergieIndex = result.woninggegevens.energieindex,
                        Energielabel = result.woninggegevens.energielabel,
                        Opnamedatum = result.woninggegevens.opnamedatum
                    }
                };
            }
            catch (Exception exception)
            {
                throw GetFaultException(exception);
            }
        }

        /// <inheritdoc/>
        public VersionResponse GetVersion()
        {
            Log.Info("GetVersion is aangeroepen");

            var result = new VersionResponse();

            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();

                result.ProductVersion = assembly.GetName().Version.ToString();
                result.FileVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            }
            catch (Exception exception)
            {
                // Because ValidatieError is passed, the fault reason is that fixed text, while the
                // exception message still goes into Omschrijving.
                throw GetFaultException(exception, ValidatieError);
            }

            return result;
        }

        /// <inheritdoc/>
        public BasisprofielenResponse GetBasisprofielen()
        {
            Log.Info("GetBasisprofielen is aangeroepen");

            try
            {
                // The same definition that GetWoonlasten iterates, read fresh from the configured
                // path.
                return new BasisprofielenResponse
                {
                    BasisprofielenDefinitie =
                        ProfielenService.Instance.ReadBasisprofielen<BasisprofielenAlgemeen>(Configuration.GetBaseProfilesPath())
                };
            }
            catch (Exception exception)
            {
                throw GetFaultException(exception);
            }
        }

        /// <inheritdoc/>
        public OpleidingenResponse GetOpleidingen()
        {
            Log.Info("GetOpleidingen is aangeroepen");

            try
            {
                // The list comes straight from the shared service instance. Any failure while
                // reading it becomes a fault.
                return new OpleidingenResponse()
                {
                    Opleidingen = OpleidingService.Instance.Opleidingen
                };
            }
            catch (Exception exception)
            {
                throw GetFaultException(exception);
            }
        }

        /// <inheritdoc/>
        public LastenClassificatiesResponse GetLastenClassificaties()
        {
            Log.Info("GetLastenClassificaties is aangeroepen");

            try
            {
                return new LastenClassificatiesResponse()
                {
                    LastenClassificaties = LastenClassificatieService.Instance.LastenClassificaties
                };
            }
            catch (Exception exception)
            {
                throw GetFaultException(exception);
            }
        }

        /// <inheritdoc/>
        public StandaardNutsproductenResponse GetStandaardNutsproducten()
        {
            Log.Info("GetStandaardNutsproducten is aangeroepen");

            try
            {
                // Reads the same configured file that GetWoonlastenProfiel passes to the energy
                // calculation, so clients see the same product defaults the calculation uses.
                var nutsproductenBase = NutsproductenService.Instance.ReadFinancieel<Financieel>(Configuration.GetBaseNutsproductenPath());

                return new StandaardNutsproductenResponse()
                {
                    Nutsproducten = nutsproductenBase.Nutsproducten
                };
            }
            catch (Exception exception)
            {
                throw GetFaultException(exception);
            }
        }

        /// <summary>
        /// Haal het profiel met de lasten op.
        /// </summary>
        /// <param name="adres">adres object met de gegevens van het adres</param>
        /// <param name="profiel">profiel van het huishouden.</param>
        /// <param name="huur">de hoogte van de huurendstelling.</param>
        /// <param name="servicekosten">de hoogte van de servicekosten.</param>
        /// <param name="isZelfstandigeWoning">een indicatie of het gaat om een zelfstandige woning.</param>
        /// <returns>het profiel inclusief de woonlasten</returns>
        private WoonlastenProfiel GetWoonlastenProfiel(Adres adres, Profiel profiel, double huur, double servicekosten,
            bool isZelfstandigeWoning)
        {
            // Validation collects every problem in this list instead of stopping at the first one,
            // so a single fault can report address and profile errors together.
            List<Exception> exceptions = new List<Exception>();

            // This read comes before validation, so a failure to read the utility products file
            // surfaces as a general fault even when the input is invalid.
            var nutsproductenBase = NutsproductenService.Instance.ReadFinancieel<Financieel>(Configuration.GetBaseNutsproductenPath());

            ValidatieService.ValidateAdres(adres, exceptions);
            ValidatieService.ValidateProfiel(profiel, exceptions);

            if (exceptions.Count > 0)
            {
                // Logs the rejected input before the fault is thrown. The profile itself is not
                // part of this entry.
                Log.Error($"Aanroep:{Environment.NewLine}Adres: {adres}{Environment.NewLine}Huur: {huur}{Environment.NewLine}Servicekosten: {servicekosten}{Environment.NewLine}Zelfstandig: {isZelfstandigeWoning}");
                // The result is a FaultException<Foutbericht>, so the first catch in the public
                // operations passes it to the client unchanged.
                throw GetFaultException(exceptions, ValidatieError);
            }
                       
            string errorString;

            var newAdres = new AssetsDataSupplier.Model.Adres()
            {
                postCode = adres.Postcode,
                huisNummer = adres.Huisnummer,
                huisNummerToevoeging = adres.Huisnummertoevoeging,
                volgNummer = adres.Volgnummer
            };

            var newProfiel = ProfielenService.convertProfielToWoonlastenInvoer(profiel);

            // One call returns both energy use and energy costs. It receives the converted
            // profile, the utility products and the configured PrintRekenkernInputOutput,
            // PrintRekenkernDir and connection settings.
            CalculationResult resultEnergie = AssetsDataSupplier.AssetsDataSupplier.calculateMaatwerkEnergieVerbruik(newAdres, newProfiel, nutsproductenBase, Configuration.PrintRekenkernInputOutput, Configuration.PrintRekenkernDir, Configuration.ConnectionString);

            if (resultEnergie.notifications.errors.Count > 0)
            {
                errorString = resultEnergie.notifications.errors.Aggregate("", (current, error) => current + error + "\n");
                throw new Exception("Calculation not successful contained the following errors: \n" + errorString);
            }

            // The rent input starts from the profile. Rent, service costs and the dwelling flag
            // are then set from the caller's arguments, so the caller's values replace anything
            // the conversion put there.
            var newInvoerHuur = ProfielenService.convertProfielToInvoerhuur(profiel);
            newInvoerHuur.kalehuur = huur;
            newInvoerHuur.servicekosten = servicekosten;
            newInvoerHuur.isZelfstandigeWoning = isZelfstandigeWoning;

            var resultHuurtoeslag = AssetsDataSupplier.AssetsDataSupplier.calculateHuurtoeslag(newInvoerHuur);

            if (resultHuurtoeslag.notifications.errors.Count > 0)
            {
                errorString = resultHuurtoeslag.notifications.errors.Aggregate("", (current, error) => current + error + "\n");
                throw new Exception("Calculation not successful contained the following errors: \n" + errorString);
            }

            var energieVerbruik = new EnergieVerbruikResponse
            {
                Gasverbruik = resultEnergie.energieResult.gasverbruik,
                Elektriciteitsverbruik = resultEnergie.energieResult.elektriciteitsverbruik,
                GeproduceerdeElektriciteit = resultEnergie.energieResult.geproduceerdeElektriciteit,
                Warmteverbruik = resultEnergie.energieResult.warmteverbruik,
                CO2Uitstoot = resultEnergie.energieResult.co2Uitstoot
            };

            // TotaleWoonlasten adds twelve months of rent plus service costs minus the allowance
            // to the energy costs. With energy 1800, rent 700, service 50 and allowance 200 this
            // is 1800 + 12 × 550 = 8400.
            var woonlastenProfiel = new WoonlastenProfiel
            {
                Huur = huur,
                Servicekosten = servicekosten,
                EnergieVerbruik = energieVerbruik,
                TotaleEnergielasten = resultEnergie.woonlasten.totaalEnergieLasten,
                AantalVertrekken = resultEnergie.woonlasten.aantalVertrekken,
                Nutsproducten = nutsproductenBase.Nutsproducten,
                Profiel = profiel,                
                Huursubsidie = resultHuurtoeslag.totaleHuurToeslag,
                TotaleWoonlasten = resultEnergie.woonlasten.totaalEnergieLasten + (12 * (servicekosten + huur - resultHuurtoeslag.totaleHuurToeslag))
            };

            // The score needs the total computed in the initializer, so it is set afterwards.
            woonlastenProfiel.Betaalbaarheidscore = CalculationService.GetBetaalbaarheidScore(profiel, woonlastenProfiel.TotaleWoonlasten);

            return woonlastenProfiel;
        }

        /// <summary>
        /// Builds a fault from a ready message and details. The reason falls back to the message
        /// when none is given. The fault is logged before it is returned, so callers only have to
        /// throw it.
        /// </summary>
        private FaultException<Foutbericht> GetFaultException(string message, string details, string reason = null)
        {
            string errorReason = reason ?? message;
            var exception = new FaultException<Foutbericht>(new Foutbericht
            {
                Omschrijving = message,
                Details = details
            }, new FaultReason(errorReason));

            // The new fault has no inner exception, so GetBaseException logs the fault itself.
            Log.Error(exception.GetBaseException(), "EXCEPTION:");
            Log.Error(exception.Detail.Details);

            return exception;
        }

        private FaultException<Foutbericht> GetFaultException(IList<Exception> exceptions, string reason = null)
        {
            // With zero or one collected exception the singular wording stays; with two or more it
            // switches to the plural.
            var message = "De volgende validatie fout is opgetreden.";
            if (exceptions.Count > 1)
            {
                message = "De volgende validatie fouten zijn opgetreden";
            }

            // Details hold the combined text that ValidatieService.GetAllExceptions builds from
            // all collected exceptions.
            return GetFaultException(message, ValidatieService.GetAllExceptions(exceptions), reason);
        }
      
        /// <summary>
        /// Wraps a single exception. Its message becomes Omschrijving and, unless a reason is
        /// given, also the fault reason. Details hold only the messages of the inner exceptions,
        /// not the top one.
        /// </summary>
        private FaultException<Foutbericht> GetFaultException(Exception ex, string reason = null)
        {
            string errorReason = reason ?? ex.Message;
            var exception = new FaultException<Foutbericht>(new Foutbericht
            {
                Omschrijving = ex.Message,
                Details = GetInnerExceptionMessages(string.Empty, ex.InnerException)
            }, new FaultReason(errorReason));

            Log.Error(exception.GetBaseException(), "EXCEPTION:");
            Log.Error(exception.Detail.Details);

            return exception;
        }

        /// <summary>
        /// Walks the chain of inner exceptions recursively, appending each non-empty message
        /// followed by a newline and logging each inner exception. For A wrapping B wrapping C, the
        /// call with A.InnerException gives "B\nC\n". A null start returns the text collected so
        /// far, which is empty on the first call.
        /// </summary>
        private string GetInnerExceptionMessages(string exceptionMessage, Exception ex)
        {
            if (ex != null)
            {
                exceptionMessage += !string.IsNullOrEmpty(ex.Message) ? $"{ex.Message}\n" : string.Empty;

                Log.Error(ex, "INNER-EXCEPTION:");

                return GetInnerExceptionMessages(exceptionMessage, ex.InnerException);
            }

            return exceptionMessage;
        }
    }
}
