/*
 * Exposes the client connector's operations as SOAP web methods and wraps each result in a
 * ReturnValue object. Login creates a Client.Connector and stores it in the ASP.NET session.
 * ConnectToDB opens its TCP link and chooses a database. The Settings_ and Address_ methods then
 * select the subset, dates or current object that the Do_, Get_ and List_ methods act on. Most
 * methods reload the session connector, check login and connection, and call one connector
 * sub-object. They copy its success flag, code, message and out value into the wrapper, and
 * Errors.SetExceptionError turns exceptions into a failed result. The connector, errorCode and
 * errorMessage fields carry state between the helpers and each call, and the constructor reads the
 * configuration that Login and ConnectToDB rely on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Gardavik.Connector.Client;
using System.Web.Services;
using log4net;
using System.IO;

namespace Gardavik.Connector.Webservice
{
    /// <summary>
    /// Every web method here is marked EnableSession because later calls read back, from the
    /// session, the connector that Login stored there.
    /// </summary>
    [WebService(Namespace = "gardavik.vabiconnector.webservices",
    Description = "This is a webservice to the Vabiconnector service.")]
    public class SoapConnector : WebService
    {
        // SOAPService version
        public const int MajorVersion = ConnectorVersion.MAJORVERSION;
      
        /// <summary>
        /// Scratch message shared by the check helpers and by client calls through out parameters.
        /// Callers copy it into their result right after the step that set it.
        /// </summary>
        private string errorMessage = string.Empty;
        /// <summary>
        /// Lower bound of SQL Server's datetime type. CorrigeerDateTime replaces earlier-year dates
        /// with this value before they reach the connector.
        /// </summary>
        private readonly DateTime MSSQLMinDate = new DateTime(1753, 1, 1, 0, 0, 0);
    
        // Config Session variables used by this Server
        private const string SessieNaam = "conn";  // Name used for identifying a Session uniquely
      
        /// <summary>
        /// The constructor joins the application base directory, this folder and ConfigFile, giving
        /// &lt;base&gt;\bin\wsconfig.xml.
        /// </summary>
        private const string ConfigBase = "bin";        // Used for building the configfilename
        private const string ConfigFile = "wsconfig.xml";

        // Date formats to parse strings, used by some web methods; a date alone is allowed too
        private static readonly string[] DateParse = { "yyyyMMddHHmmss", "yyyyMMdd" };


        #region private delegates

        /// <summary>
        /// No web method uses this delegate.
        /// </summary>
        private delegate bool LijstOphalen(out List<string> response, out int errorCode, out string message);

        #endregion private delegates

        #region private variabelen

        /// <summary>
        /// Loaded once in the constructor. Login uses it for the user check and the client log
        /// flag, and ConnectToDB uses it for host, port and database name.
        /// </summary>
        private readonly ConfigFile conf;
        private readonly string strconfigFile;

        /// <summary>
        /// De field connnector wordt in de webmethodes inlog in de webmethode gezet, hiervoor wordt eerst de methode 
        /// Checklogin aangeroepen, hierin wordt gekeken of er eerder is ingelogd..
        /// </summary>        
        private Client.Connector connector;
        /// <summary>
        /// Scratch error code paired with errorMessage. The check helpers reset it to 0 and the
        /// connector's out parameters overwrite it.
        /// </summary>
        private int errorCode;
        #endregion private variabelen

        #region private logger

        /// <summary>
        /// Single log4net logger for the class, shared by all instances.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(SoapConnector));

        #endregion

        #region deelvoorraden

        /// <summary>
        /// Verplaats een geselecteerde woning naar de geselecteerde deelvoorraad. 
        /// Voor het verplaatsen moet eerst de deelvoorraad worden gezet.
        /// </summary>
        /// <returns>Guid voor de deelvoorraad</returns>
        [WebMethod(Description = "Verplaats een woning naar de geselecteerde deelvoorraad.",
            EnableSession = true)]
        public ReturnValueGuid Do_Move()
        {
            connector = GetSession();
            var rv = new ReturnValueGuid();
            if (!CheckLoginAndConnected(rv)) return rv;
            
            try
            {
                Guid newDV;
                // The out Guid is copied into Value whatever the outcome, so a caller must check
                // Succesful before trusting it.
                rv.Succesful = connector.Do.Move(out newDV, out errorCode, out errorMessage);

                rv.ErrorCode = errorCode;
                rv.Value = newDV;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        /// <summary>
        /// Creëeren van een nieuw lege woning in de database, hiervoor moet als eerste de deelvoorraad zijn gezet.
        /// </summary>
        /// <returns>Guid</returns>
        [WebMethod(Description = "Invoegen van een nieuw object in de database.", EnableSession = true)]
        public ReturnValueGuid Do_InsertEmpty()
        {
            connector = GetSession();
            var rv = new ReturnValueGuid();
            if (!CheckLoginAndConnected(rv)) return rv;
            try
            {
                Guid id;
                // The new object's id comes back through the out parameter. As with the other Do_
                // methods, the connector's own code and message are passed through unchanged.
                rv.Succesful = connector.Do.InsertEmpty(out id, out errorCode, out errorMessage);
                rv.ErrorCode = errorCode;
                rv.Value = id;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        /// <summary>
        /// Markeert de "huidige object" in de database als niet meer in gebruik (maar niet verwijderd uit de database).
        /// </summary>
        /// <returns>Retourneert of er records zijn verborgen</returns>
        [WebMethod(Description = "Verberg een object in de database", EnableSession = true)]
        public ReturnValueBool Do_Hide()
        {
            connector = GetSession();
            var rv = new ReturnValueBool();
            if (!CheckLoginAndConnected(rv)) return rv;
            
            try
            {
                int countVerborgen;
                // Hides the current object, which an Address_SetAddress... call selects on the
                // connector.
                rv.Succesful = connector.Do.Hide(out countVerborgen, out errorCode, out errorMessage);
                rv.ErrorCode = errorCode;
                // The hidden count becomes a flag: a count of 3 gives true, and 0 gives false.
                rv.Value = countVerborgen!=0;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }
        /// <summary>
        /// Try to find a record in the Database
        /// </summary>
        /// <returns>bool</returns>
        [WebMethod(Description = "Controleer of het object bestaat in de database", EnableSession = true)]
        public ReturnValueBool Do_DoesExist()
        {
            connector = GetSession();
            var rv = new ReturnValueBool();
            if (!CheckLoginAndConnected(rv)) return rv;
            try
            {
                Guid id;
                rv.Succesful = connector.Do.DoesExist(out id, out errorCode, out errorMessage);
                rv.ErrorCode = errorCode;
                // Existence is read from the returned id. An empty Guid means no match, so Value
                // is false; any other id gives true.
                rv.Value = id!=Guid.Empty;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }
        #endregion deelvoorraden

        #region Get methods

        /// <summary>
        /// Voor huidige object het BRL bijlage 5 bestand opvragen. Dit bestand wordt gebruikt om oudere energiecertificaten te printen. 
        /// </summary>
        /// <returns>Returns Bytes fileContent</returns>
        [WebMethod(Description = "Opvragen van het BRL bijlage 5 bestand behorende bij een energiecertificaat van vóór 2015.",
            EnableSession = true)]
        public ReturnValueBytes Get_BijlageBestand()
        {
            connector = GetSession();
            var rv = new ReturnValueBytes();
            if (!CheckLoginAndConnected(rv)) return rv;
            try
            {
                Byte[] bytecontent;
                // The byte array from the connector is returned as is, without the zipping used
                // for the project file.
                rv.Succesful = connector.Get.BijlageBestand(out bytecontent, out errorCode, out errorMessage);
                rv.ErrorCode = errorCode;
                rv.Value = bytecontent;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        /// <summary>
        /// The version comes from the assembly attribute, which is built from
        /// AssetsEnergieVersion.ProductVersion as 11.2.2.2. No session or login is needed, and
        /// Login calls it to log the version.
        /// </summary>
        [WebMethod(Description = "Opvragen van de versie van de SoapConnector.", EnableSession = true)]
        public static ReturnValueString Get_SOAPConnectorVersion()
        {
            return new ReturnValueString
            {
                Succesful = true,
                ErrorCode = 0,
                ErrorMessage = string.Empty,
                Value = Assembly.GetExecutingAssembly().GetName().Version.ToString()
            };
        }
        /// <summary>
        /// Huidige Project bestand, (epa project)    
        /// </summary>
        /// <returns>Returns Bytes</returns>
        [WebMethod(Description = "Opvragen van huidige Project bestand (epa project).", EnableSession = true)]
        public ReturnValueBytes Get_HuidigProjectBestand()
        {
            connector = GetSession();
            var rv = new ReturnValueBytes();
            if (!CheckLoginAndConnected(rv)) return rv;
           
            try
            {
                Byte[] bytecontent;
                // The connector delivers the project file zipped. The bytes are passed on without
                // being unpacked.
                rv.Succesful = connector.Get.HuidigeProjectBestandZipped(out bytecontent, out errorCode,
                    out errorMessage);
                rv.ErrorCode = errorCode;
                rv.Value = bytecontent;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }


        [WebMethod(Description = "Opvragen van energiecertificaat en definitief label (PDF-documenten).", EnableSession = true)]
        public ReturnValueArrayBestand Get_LabelBestanden()
        {
            connector = GetSession();
            var rv = new ReturnValueArrayBestand();
            if (!CheckLoginAndConnected(rv)) return rv;
            try
            {
            
                // The list gets two entries whatever the outcome, certificate first and final
                // label second. A failed fetch leaves its entry with no Inhoud.
                List<Gardavik.Connector.Client.Bestand> bestanden = new List<Gardavik.Connector.Client.Bestand>();

                // Starts at 0 so that, when both fetches succeed, the result reports no error.
                rv.ErrorCode = 0;
                byte[] bytecontent;
                // errorCode and errorMessage are overwritten by each fetch. Each else branch
                // copies them into rv before the next fetch replaces them.
                var succesful = connector.Get.CertificaatBestand(out bytecontent, out errorCode, out errorMessage);
                if (succesful)
                {
                    bestanden.Add(new Client.Bestand
                    {
                        TypeBestand = Bestandstype.Energielabel,
                        Inhoud = bytecontent
                    });
                }
                else
                {
                    // The entry keeps its type, so callers still see which file is missing.
                    bestanden.Add(new Client.Bestand { TypeBestand = Bestandstype.Energielabel});

                    rv.ErrorCode = errorCode;
                    rv.ErrorMessage = errorMessage;
                }
              
                
                byte[] bytecontent2;
                // If this fetch fails too, its code and message overwrite those stored for the
                // certificate, so only the last failure is reported.
                var succesful2 = connector.Get.DefinitiefLabelBestand(out bytecontent2, out errorCode, out errorMessage);
                if (succesful2)
                {
                    bestanden.Add(new Client.Bestand
                    {
                        TypeBestand = Bestandstype.DefinitiefLabel,
                        Inhoud = bytecontent2
                    });
                }
                else
                {
                    bestanden.Add(new Client.Bestand { TypeBestand = Bestandstype.DefinitiefLabel});

                    rv.ErrorCode = errorCode;
                    rv.ErrorMessage = errorMessage;
                }
                
                // The call counts as successful when at least one file came back.
                rv.Succesful = succesful | succesful2;
                // A missing file is not reported as an error when the other file was delivered.
                // For example, with the certificate failing with code 18 and the final label
                // found, ErrorCode goes from 18 to 0. A failure with code 13 would stay in place
                // next to Succesful true.
                if( rv.Succesful && rv.ErrorCode == (int)ErrorType.FileNotExist) {
                    rv.ErrorCode = 0;
                    rv.ErrorMessage = "";
                }

                // The order matches the order of the Add calls: Energielabel, then
                // DefinitiefLabel.
                rv.Value = bestanden.ToArray();
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        /// <summary>
        /// Opvragen van het database ID van de woning
        /// </summary>
        /// <returns>Guid</returns>
        [WebMethod(Description = "Opvragen van het database ID van het object.", EnableSession = true)]
        public ReturnValueGuid Get_ID()
        {
            connector = GetSession();
            var rv = new ReturnValueGuid();
            if (!CheckLoginAndConnected(rv)) return rv;
         
            try
            {
                Guid id;
                // Returns the database id of the current object through the out parameter.
                rv.Succesful = connector.Get.ID(out id, out errorCode, out errorMessage);
                rv.ErrorCode = errorCode;
                rv.Value = id;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        [WebMethod(
            Description = "Opvragen van de eenheid van het object.",
            EnableSession = true)]
        public ReturnValueString Get_Eenheid()
        {
            connector = GetSession();
            var rv = new ReturnValueString();
            if (!CheckLoginAndConnected(rv)) return rv;

            try
            {
                string unit;
                // The unit string is passed through without conversion.
                rv.Succesful = connector.Get.Eenheid(out unit, out errorCode, out errorMessage);
                rv.ErrorCode = errorCode;
                rv.Value = unit;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        /// <summary>
        /// Opvragen van de set met adresgevens van het type SetAddress. Dit wordt gebruikt om adressen voor nieuwe objecten toe te voegen.
        /// </summary>
        /// <returns>ReturnValueAddress</returns>
        [WebMethod(Description = "Opvragen van de set met adresgevens van het type SetAddress.",
            EnableSession = true)]
        public ReturnValueAddress GetAddresSet()
        {
            connector = GetSession();
            var rv = new ReturnValueAddress();
            if (!CheckLoginAndConnected(rv)) return rv;
            
            try
            {
                AddressSetGet addressSet;
                // The AddressSetGet from the connector is returned as Value even when succesful is
                // false.
                var succesful = connector.Get.AdresSet(out addressSet, out errorCode, out errorMessage);
                rv.Succesful = succesful;
                rv.Value = addressSet;
                rv.ErrorCode = errorCode;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        #endregion

        #region List methods

        /// <summary>
        /// Opvragen van een lijstje met deelvoorraden
        /// </summary>
        /// <returns>ReturnValueDeelvoorraad</returns>
        [WebMethod(Description = "Opvragen lijst met deelvoorraden. het antwoord (response) bestaat uit een lijst met objecten van de klasse DeelVoorraad. Deze klasse bevat gegevens over het id van de deelvoorraad en de naam van de deelVoorraad",
           EnableSession = true)]
        public ReturnValueArrayDeelVoorraad List_Deelvoorraden()
        {
            // Unlike its neighbours, this method reads the check result from rv.Succesful.
            // Checklogin loads the connector from the session itself, so connector is set before
            // it is used below.
            var rv = new ReturnValueArrayDeelVoorraad();
            CheckLoginAndConnected(rv);
            if (!rv.Succesful) return rv;
            
            try
            {
                List<Deelvoorraad> deelvoorraden;
                // Lists the subsets that Settings_SetDeelvoorraad can then select by Guid.
                rv.Succesful = connector.List.Deelvoorraden(out deelvoorraden, out errorCode, out errorMessage);
                rv.ErrorCode = errorCode;
                // The list is turned into an array for SOAP. If the connector left the list null,
                // ToArray throws and the catch below reports the exception.
                rv.Value = deelvoorraden.ToArray();
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        /// <summary>
        /// Opvragen van een lijst met objecten van het type Soortadres. 
        /// Deze methode kun je niet gebruiken voor nieuwe objecten.
        /// </summary>
        /// <returns>LIST metADRESSEN van het type Soortadres</returns>
        [WebMethod(
            Description =
                "Opvragen lijst met alle objecten die zijn afgemeld of gewijzigd in een specifieke periode.",
            EnableSession = true)]
        public ReturnValueArray List_AdressenRange(TYPE addressType)
        {
            var rv = new ReturnValueArray();
            if (!CheckLoginAndConnected(rv)) return rv;
            try
            {
                List<string> adressen;
                // addressType is handed straight to the connector, which uses it to choose the
                // list. The start and end dates set with the Settings_ methods are held on the
                // connector.
                rv.Succesful = connector.List.AdressenRange(addressType, out adressen, out errorCode, out errorMessage);
                rv.ErrorCode = errorCode;
                rv.Value = adressen.ToArray();
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        #endregion List methods

        [WebMethod(Description =
            "Opvragen van alle enumeratielijsten die van belang zijn om een projectbestand goed te kunnen interpreteren."
            , EnableSession = true)]
        public ReturnValueEnumeratielijsten List_LijstjesProjectbestand()
        {
            var rv = new ReturnValueEnumeratielijsten();
            if (!CheckLoginAndConnected(rv)) return rv;
          
            try
            {
                EnumeratieLijsten response = default(EnumeratieLijsten);
                
                var sbErrors = new  StringBuilder();
                rv.Succesful = sbErrors.Length  == 0;
                rv.Value = response;
                rv.ErrorCode = errorCode;
                rv.ErrorMessage = sbErrors.ToString();
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        /// <summary>
        /// Zet in een keer een heel datablok met adresgegevens voor een nieuw object weg. 
        /// Het invoeren van een laatste Adreslijn indiceert dat classificatie en database kan worden bijgewerkt.
        /// Hierdoor hoeven niet alle AdresLijnen (1 tot en met 6) te worden ingevuld. Als de laatste lijn is ingevuld wordt het object in de database gezet, en hiermee afgesloten.
        /// </summary>
        /// <returns>Returns true if good </returns>
        [WebMethod(Description = "Zet in een keer een heel datablok met adresgegevens voor een nieuw object weg.",
            EnableSession = true)]
        public ReturnValueBool Set_AdresSet(bool isNewAddress, AddressSetSet adresSet)
        {
            connector = GetSession();
            var rv = new ReturnValueBool();
            if (!CheckLoginAndConnected(rv)) return rv;
           
            try
            {
                int aantalVerplaatst;
                string message;
                // The connector's count out parameter is passed on as ErrorCode when the call
                // fails. On success, Succesful keeps the true left by CheckLoginAndConnected.
                if (!connector.Set.Adresset(isNewAddress, adresSet, out aantalVerplaatst, out message))
                {
                    rv.Succesful = false;
                    rv.ErrorCode = aantalVerplaatst;
                    rv.ErrorMessage = message;
                }
                rv.Value = false;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        #region login

        /// <summary>
        /// Webmethod to access the database connector
        /// Dit is belangrijk om aan de vabiconnector te kunnen gaan vragen om met verschillende databases te gaan connecten
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        [WebMethod(Description = "Inloggen op de webserver", EnableSession = true)]
        public bool Login(string username, string password)
        {
            bool loggedIn;
            // conf stays null only if the constructor failed, and that case throws. An invalid
            // user is logged and rejected with false, without touching the session.
            if (conf != null && conf.IsValidUser(username, password))
            {
                try
                {
                    // A new connector is created on every successful login and replaces any
                    // connector already in this session. It is not yet connected; ConnectToDB must
                    // be called next.
                    connector = new Client.Connector
                    {
                        LogEnabled = conf.ClientConnectorLog
                    };
                    Log.Info("clientlogenabled:" + connector.LogEnabled);
                    // Storing the connector under SessieNaam is what later calls use to find it
                    // through GetSession.
                    Session[SessieNaam] = connector;
                    Log.Info("Successful connection");
                    // Calls the static version method only to log the assembly version; the result
                    // does not affect loggedIn.
                    var versionInfo = Get_SOAPConnectorVersion();
                        
                    if (versionInfo.Succesful)
                    {
                        Log.Info("SoapConnector version:" + versionInfo.Value);
                    }
                    loggedIn = true;
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex.Message);
                    loggedIn = false;
                }
            }
            else
            {
                // Only the user name is logged, not the password.
                Log.Error("Login, no valid user: user=" + username);

                return false;
            }
            return loggedIn;
        }

        [WebMethod(Description = "Uitloggen van the webserver", EnableSession = true)]
        public bool Logout()
        {
            try
            {
                // Checkconnected tests the connector field, so the session connector is loaded first.
                connector = GetSession();
                // Disconnects the TCP link only when the session connector exists and reports
                // Connected.
                if (Checkconnected())
                {
                    connector.GardavikTCPClient.Disconnect();
                }
                // Abandon runs only when the session holds items, and the method returns true only
                // then. An empty session returns false.
                if (Context.Session.Count > 0)
                {
                    Context.Session.Abandon();
                    return true;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }
        #endregion login

        #region database

        [WebMethod(Description = "Maak verbinding met de default Assets DB zoals gedefinieerd in de connector server return value is een Int",
            EnableSession = true)]
        public ReturnValueInt ConnectToDB()
        {
            // Only login is checked here, because this call is what opens the connection that
            // CheckLoginAndConnected requires elsewhere.
            var rv = new ReturnValueInt { Succesful = Checklogin() };
            if (!rv.Succesful)
            {
                rv.ErrorMessage = errorMessage;
                rv.ErrorCode = errorCode;
                return rv;
            }

            
            int numRecords;
            bool ok;
            string dbname;
            
            try
            {
                // GardavikConnector.GardavikTCPClient één verbinding per applicatie.
                connector.GardavikTCPClient.Host = conf.Host;
                    // de host wordt iedere keer gereset omdat soms meerdere instanties met soap-webserver kunnen connecten.
                connector.GardavikTCPClient.Port = conf.PortNumber;

                // Connect is tried only when the link is down. The name "Webservice" goes to the
                // server as the client name, and a refused connection returns the server's message
                // with ErrNotConnectedConnector.
                if (!connector.GardavikTCPClient.Connected)
                {
                    string message;
                    if (!connector.GardavikTCPClient.Connect("Webservice", out message))
                    {
                        Errors.SetError(Errors.ErrNotConnectedConnector, message, rv);

                        return rv;
                    }
                }
                else
                {
                    // An existing connection is recorded as an error in rv, but execution
                    // continues. The database step below then overwrites Succesful, ErrorCode and
                    // ErrorMessage.
                    Errors.SetError(Errors.ErrAllreadyConnectedConnector, rv);
                }
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex,rv);
                return rv;
            }

            // An empty DatabaseName in the configuration selects the server's default database;
            // any other name is selected explicitly.
            dbname = conf.DatabaseName;
            if (dbname == "")
            {
                ok = connector.Database.SetDefaultDatabase(out numRecords, out errorCode, out errorMessage);
            }
            else
            {
                ok = connector.Database.SetDatabase(dbname, out numRecords, out errorCode, out errorMessage);
            }

            // Value holds the record count reported by the database call.
            rv.Succesful = ok;
            rv.ErrorCode = errorCode;
            rv.ErrorMessage = errorMessage;
            rv.Value = numRecords;
            
            return rv;
        }

        [WebMethod(Description = "Maak verbinding met de default Assets database zoals gedefinieerd in de connector Server, returnvalue is een String", EnableSession = true)]
        public ReturnValueString ConnectToDBs()
        {
            // Runs the same connect steps and converts the int record count with the invariant
            // culture, so 1234 becomes "1234" with no group separator.
            var rid = ConnectToDB();
            return new ReturnValueString
            {
                Succesful = rid.Succesful,
                ErrorCode = rid.ErrorCode,
                ErrorMessage = rid.ErrorMessage,
                Value = rid.Value.ToString(CultureInfo.InvariantCulture)
            };
        }

        [WebMethod(Description = "Verbreek de verbinding met de Gardavik Assets database, blijf verbonden met de connector.",EnableSession = true)]
        public ReturnValueString DisconnectDB()
        {
            var rv = new ReturnValueString();
                
            try
            {
                // Requires login and an open TCP link; otherwise the check's error is returned
                // unchanged.
                CheckLoginAndConnected(rv);
                if (!rv.Succesful) return rv;

                // Disconnects the TCP link itself. A false return is reported as
                // ErrDisconnectsConnector.
                rv.Succesful = connector.GardavikTCPClient.Disconnect();
                if (!rv.Succesful)
                    {
                        Errors.SetError(Errors.ErrDisconnectsConnector, rv);
                    }
            }
            catch (Exception ex)
            {
                // A fresh result object discards any partial fields before the exception details
                // are filled in.
                rv = new ReturnValueString();
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }
        #endregion database

        #region  set búild, zet de huidige eigenschap, initialiseer object

        [WebMethod(Description = "Specificeren van het huidige object met behulp van het database-ID.",EnableSession = true)]
        public ReturnValueString Address_SetAddressByID(Guid id)
        {
            var rv = new ReturnValueString();
            if (!CheckLoginAndConnected(rv)) return rv;

            try
            {
                // SetAddressById takes no out parameters, so ErrorCode and ErrorMessage carry the
                // values the passing check left: 0 and an empty string.
                rv.Succesful = connector.Address.SetAddressById(id);
                rv.ErrorCode = errorCode;
                rv.Value = rv.Succesful.ToString();
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv ;
        }

        [WebMethod(Description = "Specificeren van de huidige woning met behulp van het adres (postcode, huisnummer, extensie en volgnummer in de Gardavik database.",EnableSession = true)]
        public ReturnValueString Address_SetAddressByAddress(string postcode, int huisnummer, string extensie, string volgnummer)
        {
            var rv = new ReturnValueString();
            if (!CheckLoginAndConnected(rv)) return rv;

            try
            {
                // Value repeats the success flag as text, "True" or "False". The code and message
                // are the ones the passing check left, because this call has no out parameters.
                rv.Succesful = connector.Address.SetAddressByAddress(postcode,huisnummer, extensie, volgnummer);
                rv.Value = rv.Succesful.ToString();
                rv.ErrorCode = errorCode;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }
        [WebMethod(Description = "Specificeren van de huidige woning met behulp van het VHEnummer in de Gardavik database.",EnableSession = true)]
        public ReturnValueString Address_SetAddressByVHE(string VHE)
        {
            var rv = new ReturnValueString();
            CheckLoginAndConnected(rv);
            if (!rv.Succesful) return rv;

            try
            {
                // Selects the current object by its VHE number; errorCode and errorMessage still
                // hold the cleared values from the check.
                rv.Succesful = connector.Address.SetAddressByVHE(VHE);
                rv.Value = rv.Succesful.ToString();
                rv.ErrorCode = errorCode;
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        [WebMethod(Description = "De startdatum voor het opvragen van een lijst met afgemelde/gemuteerde woningen binnen een range. ",
            EnableSession = true)]
        public ReturnValueString Settings_SetStartDateS(string yyyyMMddHHmmss)
        {
            Log.Info("zet startdatum op basis van een string");
            var rv = new ReturnValueString();
            DateTime Startdate;
            try
            {
                // Accepts either 14 digits (date and time) or 8 digits (date only, time becomes
                // midnight), read with the invariant culture. Null raises ArgumentNullException
                // and any other mismatch raises FormatException, and both are returned as errors.
                Startdate = DateTime.ParseExact(yyyyMMddHHmmss, DateParse,
                    CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            catch (ArgumentNullException an)
            {
                Errors.SetExceptionError(an, rv);
                return rv;
            }
            catch (FormatException fe)
            {
                Errors.SetExceptionError(fe, rv);
                return rv;
            }
            // Login and connection are checked by the DateTime overload, so a badly formatted
            // string is rejected even without a login.
            return Settings_SetStartDateD(Startdate);
        }

        [WebMethod(Description = "De startdatum voor het opvragen van een lijst met afgemelde/gemuteerde woningen binnen een range. ",
            EnableSession = true)]
        public ReturnValueString Settings_SetStartDateD(DateTime Startdate)
        {
            // Loads the session connector, which the DateTime web method needs when it is called
            // directly rather than through the string variant.
            connector = GetSession();
            
            var rv = new ReturnValueString();
            CheckLoginAndConnected(rv);
            if (!rv.Succesful) return rv;

            try
            {
                // Years before 1753 are clamped so that the date is never earlier than
                // MSSQLMinDate; for example 0001-01-01 becomes 1753-01-01.
                CorrigeerDateTime(ref Startdate);
                rv.Succesful = connector.Settings.SetStartDate(Startdate);
                rv.ErrorCode = errorCode;
                rv.Value = rv.Succesful.ToString();
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        [WebMethod(Description = "De einddatum voor het opvragen van een lijst met afgemelde/gemuteerde woningen binnen een range. ",
            EnableSession = true)]
        public ReturnValueString Settings_SetEndDateS(string yyyyMMddHHmmss)
        {
            Log.Info("zet einddatum op basis van een string");
            var rv = new ReturnValueString();
            DateTime Enddate;
            try
            {
                // Same two formats and the same error handling as the start-date string variant.
                Enddate = DateTime.ParseExact(yyyyMMddHHmmss, DateParse,
                    CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            catch (ArgumentNullException an)
            {
                Errors.SetExceptionError(an, rv);
                return rv;
            }
            catch (FormatException fe)
            {
                Errors.SetExceptionError(fe, rv);
                return rv;
            }
            return Settings_SetEndDateD(Enddate);
        }

        [WebMethod(Description = "De einddatum voor het opvragen van een lijst met afgemelde/gemuteerde woningen binnen een range. ",
             EnableSession = true)]
        public ReturnValueString Settings_SetEndDateD(DateTime Enddate)
        {
             connector = GetSession();
             
             // Runs before the login check, unlike in the start-date method. The clamp only
             // changes the local copy and has no side effect apart from a log line.
             CorrigeerDateTime(ref Enddate);
             var rv = new ReturnValueString();
             CheckLoginAndConnected(rv);
             if (!rv.Succesful) return rv;

             try
             {
                 rv.Succesful = connector.Settings.SetEndDate(Enddate);
                 rv.ErrorCode = errorCode;
                 rv.Value = rv.Succesful.ToString();
                 rv.ErrorMessage = errorMessage;
             }
             catch (Exception ex)
             {
                 Errors.SetExceptionError(ex,rv);
             }
             return rv;
        }

        [WebMethod(Description = "Zet de juiste deelvoorraad voor het toevoegen of verplaatsen van objecten",EnableSession = true)]
        public ReturnValueString Settings_SetDeelvoorraad(Guid Deelvoorraad)
        {
            var rv = new ReturnValueString();
            if (!CheckLoginAndConnected(rv)) return rv;
            
            try
            {
                // The selected subset is kept on the connector; Do_Move and Do_InsertEmpty use it
                // afterwards.
                rv.Succesful = connector.Settings.SetDeelvoorraad(Deelvoorraad);
                rv.ErrorCode = errorCode;
                rv.Value = rv.Succesful.ToString();
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }
        /// <summary>
        /// Zet de inspecteur code voor een nieuw gestarte woninginspectie
        /// </summary>
        [WebMethod(Description = "De code van een inspecteur waaraan de woninginspecties gekoppeld zijn.",EnableSession = true)]
        public  ReturnValueString Settings_SetInspecteur(string inspecteur)
        {
            var rv = new ReturnValueString();
            CheckLoginAndConnected(rv);
            if (!rv.Succesful) return rv;

            try
            {
                // The inspector code is passed as given, including null or empty strings; the
                // connector decides whether to accept it.
                rv.Succesful = connector.Settings.SetInspecteur(inspecteur);
                rv.ErrorCode = errorCode;
                rv.Value = rv.Succesful.ToString();
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex, rv);
            }
            return rv;
        }

        /// <summary>
        /// Zet de inspectiestatus
        /// </summary>
        [WebMethod(Description = "De status van de ontvangen woninginspectie.", EnableSession = true)]
        public ReturnValueString Settings_SetInspectiestatus(WebInspectieStatus inspectiestatus)
        {
            var rv = new ReturnValueString();
            CheckLoginAndConnected(rv);
            if (!rv.Succesful) return rv;
            
            try
            {
                // Passes the enum value as is; its meaning is defined by WebInspectieStatus in the
                // client library.
                rv.Succesful = connector.Settings.SetInspectiestatus(inspectiestatus);
                rv.ErrorCode = errorCode;
                rv.Value = rv.Succesful.ToString();
                rv.ErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                Errors.SetExceptionError(ex,rv);
            }
            return rv;
        }
        #endregion initialiseren

        #region hulp methods   

        //create functions to check status:
        private bool Checklogin()
        {
            // Starts true; Errors.SetError receives it by ref together with the code and message
            // to fill in when no connector is found.
            var goed = true;

            //lees de Session Variable en zet de connectioninfo in de connector class
            //controleer of er eerder is inggelogd?
            connector = GetSession();
            // Clears the shared error fields so that a message from an earlier step is not
            // reported by a passing check.
            errorMessage = string.Empty;
            errorCode = 0;
            if (connector == null)
            {
                // A missing session connector means Login was not called in this session or the
                // session was abandoned.
                Errors.SetError(Errors.ErrNotLoggedIn, ref goed, ref errorCode, ref errorMessage);
            }
            return goed;
        }

        private bool Checkconnected()
        {
            var goed = true;
            errorCode = 0;
            errorMessage = string.Empty;
            // The conditions are tested left to right, so a null connector or null TCP client is
            // caught before Connected is read.
            if (connector == null   || connector.GardavikTCPClient == null || !connector.GardavikTCPClient.Connected)
            {
                Errors.SetError(Errors.ErrNotConnectedConnector, ref goed, ref errorCode, ref errorMessage);
            }
            return goed;
        }

        /// <summary>
        /// Eerst wordt er gekeken of er is ingelogd, daarna wordt er gekeken of connectie met de database nog actief is
        /// </summary>
        private bool CheckLoginAndConnected(IReturnValue rv)
        {
            // Login is checked first, so a caller without a session connector gets the
            // not-logged-in error and not the not-connected one.
            rv.Succesful = Checklogin();
            if( !rv.Succesful) {
                rv.ErrorCode = errorCode;
                rv.ErrorMessage = errorMessage;
                return false;
            }
            // Checkconnected clears errorCode and errorMessage again, so after a passing check
            // they are 0 and empty.
            rv.Succesful = Checkconnected();            
            if (!rv.Succesful) {
                rv.ErrorCode = errorCode;
                rv.ErrorMessage = errorMessage;
                return false;
            }
            return true;
        }

      
    /// <summary>
    /// Modifies the caller's variable through ref. A clamped value loses its time of day as well as
    /// its year.
    /// </summary>
    private void CorrigeerDateTime(ref DateTime checkdate)
        {
            // Only the year is compared, so any date in 1753 or later passes unchanged.
            if (checkdate.Year < MSSQLMinDate.Year)
            {
                Log.Info("Datum wordt gecorrigeerd : " + checkdate.ToShortDateString());
                // The original date is logged just before it is replaced.
                checkdate = MSSQLMinDate;
            }
        }

        /// <summary>
        /// Soap connector constructor
        /// Lees hier configuratie voor de SoapServer voor de methodes waarvan er één wordt aangeroepen
        /// </summary>
        /// 
        public SoapConnector()
        {
            string error;
            try
            {
                // Failure here is logged and rethrown, so no instance is created without a config
                // path.
                strconfigFile = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigBase),
                    SoapConnector.ConfigFile);

                Log.Info("De volgende config file wordt ingelezen " + strconfigFile);
                  
            }
            catch (Exception ex)
            {
                error = "Fout bij het zetten van de config file: " + ex.Message + " werken met default waarden";
                Log.Error(error);

                throw new System.IO.InvalidDataException(error);
            }

            try {
                // A new ConfigFile is created and read for each SoapConnector instance.
                conf = new ConfigFile();
                // After a successful Path.Combine the name is not empty, so the file name is set.
                if (!String.IsNullOrEmpty(strconfigFile))
                {
                    conf.FileName = strconfigFile;
                }
                // Any failure while reading the configuration is logged and rethrown as
                // ArgumentException, so the service cannot run without a readable configuration.
                conf.Initialize();
              
            } catch (Exception ex) {
                error = "Gaat iets mis in de constructor: " + ex.Message;
                Log.Error(error);
                throw new ArgumentException(error);
            }
        }

        /// <summary>
        /// Returns null when Login has not stored a connector in this session; the check helpers
        /// turn that into the not-logged-in error.
        /// </summary>
        private Client.Connector GetSession()
        {
            return (Client.Connector)Session[SessieNaam];
        }
        #endregion






    }
}
