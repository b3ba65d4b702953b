using System;
using System.Web.Services;
using Gardavik.Connector.Client;

namespace Gardavik.Connector.Webservice
{
    #region class SoapConnectorStateless

    /// <summary>
    ///     This is a stateless webservice to the Gardavik connector service.
    /// </summary>
    [WebService(Namespace = "Gardavik.GardavikConnector.Webservices",
        Description = "This is a stateless webservice to the Gardavik connector service.")]
    public class SoapConnectorStateless : SoapConnectorStatelessBase
    {
        /// <summary>
        /// Verplaats een object naar de opgegeven deelvoorraad.
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="eenheid">
        ///     De eenheid (VHE) waarvan het object verplaatst moet worden.
        /// </param>
        /// <param name="DeelvoorraadId">
        ///     Het ID van de deelvoorraad waar naar toe verplaatst moet worden.
        /// </param>
        /// <returns>
        /// Object met evt. foutmelding en het ID van het verplaatste object
        /// </returns>
        [WebMethod(EnableSession = true,
            Description = "Verplaats een object naar de opgegeven deelvoorraad.")]
        public ReturnValueGuid Do_Move(
            string username,
            string password,
            string eenheid,
            Guid DeelvoorraadId)
            {
                // Every call logs in and connects afresh. With an eenheid, CheckLoginConnect also
                // selects that unit in sc, so the later sc calls act on it.
                var rv = new ReturnValueGuid();
                var rvLoginConnect = CheckLoginConnect(username, password, eenheid);

                if (!rvLoginConnect.Succesful)
                {
                    CopyFaultyReturnValue(rvLoginConnect, rv);
                    return rv;
                }

                // Do_Move takes no target argument, so the deelvoorraad must be set on sc before
                // the move. If setting it fails, the move is never attempted.
                var rvSetDeelv = sc.Settings_SetDeelvoorraad(DeelvoorraadId);
                if (rvSetDeelv.Succesful)
                {
                    rv = sc.Do_Move();
                }
                else
                {
                    CopyFaultyReturnValue(rvSetDeelv, rv);
                }

                // Disconnect comes before logoff. Both run whether the move succeeded or not, and
                // rv is returned as it stands.
                DisconnectDB();
                Logoff();

                return rv;
            }

        /// <summary>
        /// Verberg een object in de database.
        /// </summary>
        /// <remarks>
        /// Het wordt niet verwijderd.
        /// </remarks>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="eenheid">
        /// De eenheid (VHE) waarvoor het object verborgen moet worden.
        /// </param>
        /// <returns>
        /// Object met evt. foutmelding 
        /// Succesful/True in is goed verborgen is
        /// </returns>
        [WebMethod(EnableSession = true,
            Description = "Verberg een object in de database.")]
        public ReturnValueBool Do_Hide(string username, string password, string eenheid)
        {
            var rv = new ReturnValueBool();
            var rvLoginConnect = CheckLoginConnect(username, password, eenheid);

            if (!rvLoginConnect.Succesful)
            {
                CopyFaultyReturnValue(rvLoginConnect, rv);
                return rv;
            }

            // Do_Hide acts on the unit selected by CheckLoginConnect. An empty eenheid is rejected
            // there with error 205 before any login.
            rv = sc.Do_Hide();

            DisconnectDB();
            Logoff();

            return rv;
        }

        /// <summary>
        /// Controleer of het object bestaat in de database.
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="eenheid">
        /// De eenheid (VHE) van het object dat moet worden gecontroleerd.
        /// </param>
        /// <returns>
        /// Object met evt. foutmelding 
        /// Succesful geeft aan of de VHE bestaat
        /// </returns>
        [WebMethod(EnableSession = true,
            Description = "Controleer of het object bestaat in de database.")]
        public ReturnValueBool Do_DoesExist(string username, string password, string eenheid)
        {
            var rv = new ReturnValueBool();
            var rvLoginConnect = CheckLoginConnect(username, password, eenheid);

            if (!rvLoginConnect.Succesful)
            {
                CopyFaultyReturnValue(rvLoginConnect, rv);
                return rv;
            }

            // Succesful on the returned value is the existence answer, not only an indication that
            // the call ran.
            rv = sc.Do_DoesExist();

            DisconnectDB();
            Logoff();

            return rv;
        }

        /// <summary>
        /// Opvragen van de eenheid behorende bij opgegeven postcode, huisnummer, toevoeging en volgnummer
        /// </summary>
        /// <remarks>
        /// Het volgnummer is optioneel en hoeft niet meegegeven te worden
        /// </remarks>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        /// <param name="postcode">postcode</param>
        /// <param name="huisnummer">huisnummer</param>
        /// <param name="toevoeging">toevoeging</param>
        /// <param name="volgnummer">volgnummer</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true,
            Description =
                "Opvragen van de eenheid behorende bij opgegeven postcode, huisnummer, toevoeging en volgnummer")]
        public ReturnValueString Get_EenheidByPHTV(
            string username,
            string password,
            string postcode,
            int huisnummer,
            string toevoeging,
            string volgnummer)
            {
                // This lookup works from an address rather than an eenheid, so only login and
                // connect are checked. The login result is already a ReturnValueString, so it is
                // returned as is.
                var rvLoginConnect = CheckLoginConnect(username, password);
                if (!rvLoginConnect.Succesful)
                {
                    return rvLoginConnect;
                }

                // Get_Eenheid reads the unit selected by this address. It only runs if the address
                // was found, otherwise the address error is returned.
                var rv = sc.Address_SetAddressByAddress(postcode, huisnummer, toevoeging, volgnummer);
                if (rv.Succesful)
                {
                    rv = sc.Get_Eenheid();
                }

                DisconnectDB();
                Logoff();

                return rv;
            }

        /// <summary>
        /// Opvragen van het BRL bijlage 5 bestand (Word- of PDF-document) behorende bij een energiecertificaat.
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="eenheid">
        ///  De eenheid (VHE) van het object waarvan het BRL bijlage 5 bestand opgevraagd moet worden.
        /// </param>
        /// <returns>
        /// Object met evt. foutmelding 
        /// Bestandsinhoud en Bestandsnaam
        /// </returns>
        [WebMethod(EnableSession = true,
            Description =
                "Opvragen van het BRL bijlage 5 bestand (Word- of PDF-document) behorende bij een energiecertificaat.")]
        public ReturnValueBytes Get_BijlageBestand(string username, string password, string eenheid)
        {
            var rv = new ReturnValueBytes();
            var rvLoginConnect = CheckLoginConnect(username, password, eenheid);

            if (!rvLoginConnect.Succesful)
            {
                CopyFaultyReturnValue(rvLoginConnect, rv);
                return rv;
            }

            // A failed CheckLoginConnect returns an empty ReturnValueBytes that carries only the
            // status fields.
            rv = sc.Get_BijlageBestand();

            DisconnectDB();
            Logoff();

            return rv;
        }

        /// <summary>
        /// Opvragen van energiecertificaat en definitief label (PDF-documenten).
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="eenheid">
        /// De eenheid (VHE) van het object waarvoor de PDF-bestanden opgevraagd moet worden.
        /// </param>
        /// <returns></returns>
        /// Een array van de klasse bestand
        /// Deze bevat het resultaat van de actie: foutmelding 
        /// Dat array bevat de bestanden gevonden
        [WebMethod(EnableSession = true,
            Description = "Opvragen van energiecertificaat en definitief label (PDF-documenten).")]
        public ReturnValueArrayBestand Get_LabelBestanden(string username, string password,
            string eenheid)
        {
            var rv = new ReturnValueArrayBestand();
            var rvLoginConnect = CheckLoginConnect(username, password, eenheid);

            if (!rvLoginConnect.Succesful)
            {
                CopyFaultyReturnValue(rvLoginConnect, rv);
                return rv;
            }

            // The files come from the unit selected in CheckLoginConnect. The error fields of rv
            // describe the call as a whole.
            rv = sc.Get_LabelBestanden();

            DisconnectDB();
            Logoff();

            return rv;
        }


        /// <summary>
        /// Opvragen van huidige projectbestand (epa project).
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="eenheid">
        /// De eenheid (VHE) van het object waarvan het projectbestand opgevraagd moet worden.
        /// </param>
        /// <returns>
        /// Object met evt. foutmelding 
        /// Bestandsinhoud en Bestandsnaam
        /// </returns>
        [WebMethod(EnableSession = true,
            Description = "Opvragen van huidige projectbestand (epa project).")]
        public ReturnValueBytes Get_HuidigePojectbestand(string username, string password, 
            string eenheid)
        {
            var rv = new ReturnValueBytes();
            var rvLoginConnect = CheckLoginConnect(username, password, eenheid);

            if (!rvLoginConnect.Succesful)
            {
                CopyFaultyReturnValue(rvLoginConnect, rv);
                return rv;
            }

            // Reads the project file of the unit selected during CheckLoginConnect.
            rv = sc.Get_HuidigProjectBestand();

            DisconnectDB();
            Logoff();

            return rv;
        }


        /// <summary>
        /// Opvragen van een blok met adresgegevens.
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="eenheid">
        /// De eenheid (VHE) van het object waarvan de adresgegevens opgevraagd moet worden.
        /// </param>
        /// <returns>
        /// Object met evt. foutmelding 
        /// Adresset geeft aan of de VHE bestaat
        /// </returns>
        [WebMethod(EnableSession = true,
            Description = "Opvragen van een blok met adresgegevens.")]
        public ReturnValueAddress Get_AdresSet(string username, string password, string eenheid)
        {
            var rv = new ReturnValueAddress();
            var rvLoginConnect = CheckLoginConnect(username, password, eenheid);

            if (!rvLoginConnect.Succesful)
            {
                CopyFaultyReturnValue(rvLoginConnect, rv);
                return rv;
            }

            // The address block belongs to the unit selected by eenheid in CheckLoginConnect.
            rv = sc.GetAddresSet();

            DisconnectDB();
            Logoff();

            return rv;
        }

        /// <summary>
        /// Aanmaken van een nieuw object met de meegegeven adresgegevens.
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="deelvoorraadId">
        /// Het ID van de deelvoorraad waar het object aan toegekend moet worden.
        /// </param>
        /// <param name="adresSet">
        /// De adresgegevens die gelinkt moeten worden aan de VHE
        /// </param>
        /// <returns>
        /// Object met evt. foutmelding 
        /// </returns>
        [WebMethod(EnableSession = true,
            Description = "Aanmaken van een nieuw object met de meegegeven adresgegevens.")]
        public ReturnValueBool Set_NieuwAdres(
            string username,
            string password,
            Guid deelvoorraadId,
            AddressSetSet adresSet)
            {
                // This is forced to true before validation, so eenheid, postcode and huisnummer
                // are always required for a new object, whatever the caller sent.
                adresSet.LegeVeldenOverschrijven = true;
                // Validation runs before login, so a request with missing fields never opens a
                // connection.
                var rv = ControleerVerplichteVelden(adresSet);
                if (!rv.Succesful)
                {
                    return rv;
                }

                // There is no eenheid yet, so only login and connect are done here. The unit is
                // created further down.
                var rvLoginConnect = CheckLoginConnect(username, password);

                if (!rvLoginConnect.Succesful)
                {
                    CopyFaultyReturnValue(rvLoginConnect, rv);
                    return rv;
                }

                // The deelvoorraad must be set before Do_InsertEmpty, because the new empty object
                // is added to the current deelvoorraad.
                var rvSetDeelv = sc.Settings_SetDeelvoorraad(deelvoorraadId);
                if (!rvSetDeelv.Succesful)
                {
                    CopyFaultyReturnValue(rvSetDeelv, rv);
                    DisconnectDB();
                    Logoff();
                    return rv;
                }

                // Creates an empty object and returns its id. From this point a later failure
                // leaves that empty object behind.
                var rvId = sc.Do_InsertEmpty();
                if (!rvId.Succesful)
                {
                    CopyFaultyReturnValue(rvId, rv);
                    DisconnectDB();
                    Logoff();
                    return rv;
                }
                var id = rvId.Value;

                // Selecting the new object by id makes the following Set_AdresSet write to it and
                // not to an earlier selection.
                var rvVhe = sc.Address_SetAddressByID(id);
                if (!rvVhe.Succesful)
                {
                    CopyFaultyReturnValue(rvVhe, rv);
                    DisconnectDB();
                    Logoff();
                    return rv;
                }

                // rv is replaced by the result of writing the address, so that result decides the
                // outcome of the whole call.
                rv = sc.Set_AdresSet(
                    true, // Maak een nieuw object aan
                    adresSet);

                DisconnectDB();
                Logoff();

                return rv;
            }

        /// <summary>
        /// Bijwerken van een bestaand object met de meegegeven adresgegevens.
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="eenheid"></param>
        /// <param name="adresSet">De adresgegevens die geupdate moeten worden</param>
        /// <returns>
        /// Object met evt. foutmelding 
        /// </returns>
        [WebMethod(EnableSession = true,
            Description = "Bijwerken van een bestaand object met de meegegeven adresgegevens.")]
        public ReturnValueBool Set_UpdateAdres(
            string username,
            string password,
            string eenheid,
            AddressSetSet adresSet)
            {
                // The required-field check only applies when the caller sets
                // LegeVeldenOverschrijven. Otherwise a partial address set passes.
                var rv = ControleerVerplichteVelden(adresSet);
                if (!rv.Succesful)
                {
                    return rv;
                }

                var rvLoginConnect = CheckLoginConnect(username, password, eenheid);

                if (!rvLoginConnect.Succesful)
                {
                    CopyFaultyReturnValue(rvLoginConnect, rv);
                    return rv;
                }

                // The address is only written when an id for the selected unit can be read.
                // Otherwise the call stops with that error after disconnecting.
                var rvCurrentId = sc.Get_ID();
                if (!rvCurrentId.Succesful)
                {
                    CopyFaultyReturnValue(rvCurrentId, rv);
                    DisconnectDB();
                    Logoff();
                    return rv;
                }

                rv = sc.Set_AdresSet(
                    false,   // Bestaand object, niet nieuw maken
                    adresSet);

                DisconnectDB();
                Logoff();

                return rv;
            }

        /// <summary>
        /// Opvragen lijst met eenheden van alle objecten die zijn afgemeld in een specifieke periode.
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="Start_yyyyMMddHHmmss">
        /// De startdatum van het bereik.
        /// Het formaat van deze string
        /// moet yyyyMMddHHmmss zijn: dus geen spatie maar 0, dubbele punten weglaten, geen streepjes.
        /// Het is toegestaan uitsluitend een datum op te geven (yyyyMMdd)</param>
        /// <param name="End_yyyyMMddHHmmss">
        /// De enddatum van het bereik.
        /// Het formaat van deze string moet yyyyMMddHHmmss zijn: dus geen spatie maar 0, dubbele punten weglaten, geen streepjes.
        /// Het is toegestaan uitsluitend een datum op te geven (yyyyMMdd)</param>
        /// <returns>
        /// Object met evt. foutmelding 
        /// Array van strings met VHE's (eenheden)
        /// string formaat: [postcode] [huisnr] [toevoeging] [volgnr]
        /// </returns>
        [WebMethod(EnableSession = true,
            Description =
                "Opvragen lijst met eenheden van alle objecten die zijn afgemeld in een specifieke periode.")]
        public ReturnValueArray List_AfgemeldeAdressenRange(
            string username,
            string password,
            string Start_yyyyMMddHHmmss,
            string End_yyyyMMddHHmmss)
            {
                // Shares List_AdressenRange; only the TYPE value differs between the deregistered
                // and changed lists.
                return List_AdressenRange(
                    username,
                    password,
                    Start_yyyyMMddHHmmss,
                    End_yyyyMMddHHmmss,
                    TYPE.AfgemeldeAdressenRange);
            }


        /// <summary>
        /// Opvragen lijst met eenheden van alle objecten die zijn gewijzigd in een specifieke periode.
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="Start_yyyyMMddHHmmss">
        /// De startdatum van het bereik.
        /// Het formaat van deze string
        /// moet yyyyMMddHHmmss zijn: dus geen spatie maar 0, dubbele punten weglaten, geen streepjes.
        /// Het is toegestaan uitsluitend een datum op te geven (yyyyMMdd)
        /// </param>
        /// <param name="End_yyyyMMddHHmmss">
        /// De enddatum van het bereik.
        /// Het formaat van deze string moet yyyyMMddHHmmss zijn: dus geen spatie maar 0, dubbele punten weglaten, geen streepjes.
        /// Het is toegestaan uitsluitend een datum op te geven (yyyyMMdd)
        /// </param>
        /// <returns>
        /// Object met evt. foutmelding 
        /// Array van strings met VHE's (eenheden)
        /// string formaat: [postcode] [huisnr] [toevoeging] [volgnr]
        /// </returns>
        [WebMethod(EnableSession = true,
            Description =
                "Opvragen lijst met eenheden van alle objecten die zijn gewijzigd in een specifieke periode.")]
        public ReturnValueArray List_GemuteerdeAdressenRange(
            string username,
            string password,
            string Start_yyyyMMddHHmmss,
            string End_yyyyMMddHHmmss)
            {
                // Same as List_AfgemeldeAdressenRange but with the changed-address type.
                return List_AdressenRange(
                    username,
                    password,
                    Start_yyyyMMddHHmmss,
                    End_yyyyMMddHHmmss,
                    TYPE.GemuteerdeAdressenRange);
            }

        /// <summary>
        ///     Opvragen lijst met eenheden met objecten in een bepaalde periode.
        /// </summary>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        /// <param name="startYyyyMMddHHmmss">
        ///     start datum in formaat yyyyMMddHHmmss
        /// </param>
        /// <param name="endYyyyMMddHHmmss">eind datum in formaat yyyyMMddHHmmss</param>
        /// <param name="addressType">ADDRESSES_ABGESCHLOSSEN of ADDRESSES_GEMUTIERD</param>
        /// <returns>array met adressen in het formaat van: [postcode] [huisnr] [toevoeging] [volgnr]</returns>
        private ReturnValueArray List_AdressenRange(
            string username,
            string password,
            string startYyyyMMddHHmmss,
            string endYyyyMMddHHmmss,
            TYPE addressType)
            {
                // Both dates must be accepted by sc before the list is requested. A bad start date
                // stops the end date from being set at all.
                var rv = new ReturnValueArray();

                var rvLoginConnect = CheckLoginConnect(username, password);

                if (!rvLoginConnect.Succesful)
                {
                    CopyFaultyReturnValue(rvLoginConnect, rv);
                    return rv;
                }

                // This call must succeed before the dates are set. A failure here disconnects and
                // logs off before it returns.
                var rvSetVhe = sc.Address_SetAddressByVHE("");
                if (!rvSetVhe.Succesful)
                {
                    CopyFaultyReturnValue(rvSetVhe, rv);
                    DisconnectDB();
                    Logoff();
                    return rv;
                }

                // The date text is passed to sc unparsed, so sc decides the accepted formats.
                var rvSetStartDate = sc.Settings_SetStartDateS(startYyyyMMddHHmmss);
                if (!rvSetStartDate.Succesful)
                {
                    rv.Succesful = false;
                    // The "StartDate: " prefix tells the caller which of the two dates was
                    // rejected.
                    rv.ErrorMessage = "StartDate: " + rvSetStartDate.ErrorMessage;
                    rv.ErrorCode = rvSetStartDate.ErrorCode;
                }
                else
                {
                    var rvSetEndDate = sc.Settings_SetEndDateS(endYyyyMMddHHmmss);

                    if (!rvSetEndDate.Succesful)
                    {
                        rv.Succesful = false;
                        // Likewise "EndDate: " marks a rejected end date. The list is only
                        // requested after both dates are accepted.
                        rv.ErrorMessage = "EndDate: " + rvSetEndDate.ErrorMessage;
                        rv.ErrorCode = rvSetEndDate.ErrorCode;
                    }
                    else
                    {
                        rv = sc.List_AdressenRange(addressType);
                    }
                }

                DisconnectDB();
                Logoff();

                return rv;
            }

        /// <summary>
        /// Opvragen lijst met deelvoorraden. Het antwoord (response) bestaat uit een lijst met
        /// items van de klasse DeelVoorraad. Deze klasse bevat gegevens over het id van
        /// de deelvoorraad en de naam van de deelvoorraad
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <returns>
        /// Object met foutmelding (evt.) en array met deelvoorraden.
        /// Item in array bevat ID en naam van een deelvoorraad
        /// </returns>
        [WebMethod(EnableSession = true,
            Description =
                "Opvragen lijst met deelvoorraden. Het antwoord (response) bestaat uit een lijst met items van de klasse DeelVoorraad. Deze klasse bevat gegevens over het id van de deelvoorraad en de naam van de deelvoorraad")]
        public ReturnValueArrayDeelVoorraad List_Deelvoorraden(string username,
            string password)
            {
                var rv = new ReturnValueArrayDeelVoorraad();
                var rvLoginConnect = CheckLoginConnect(username, password);

                if (!rvLoginConnect.Succesful)
                {
                    CopyFaultyReturnValue(rvLoginConnect, rv);
                    return rv;
                }

                // The deelvoorraad ids returned here are the values that Do_Move and
                // Set_NieuwAdres expect.
                rv = sc.List_Deelvoorraden();

                DisconnectDB();
                Logoff();

                return rv;
            }

        /// <summary>
        /// Opvragen van alle enumeratielijsten die van belang zijn om een projectbestand 
        /// goed te kunnen interpreteren.
        /// </summary>
        /// <remarks>Nog niet geimplementeerd</remarks>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <returns>
        ///     Object met evt. foutmelding 
        ///     Xml version of the data
        /// ErrorCode =  15
        /// </returns>
        [WebMethod(EnableSession = true,
            Description =
                "Opvragen van alle enumeratielijsten die van belang zijn om een projectbestand goed te kunnen interpreteren.")]
        public ReturnValueEnumeratielijsten List_LijstjesProjectbestand(string username,
            string password)
            {
                // This always fails with ErrorCode 15, and no login or connection is made, so the
                // credentials are never checked.
                return new ReturnValueEnumeratielijsten
                {
                    Succesful = false,
                    Value = default(EnumeratieLijsten),
                    ErrorCode = (int)ErrorType.NotImplemented,
                    ErrorMessage = "NOT IMPLEMENTED YET"
                };
            }

        /// <summary>
        /// The check only runs when LegeVeldenOverschrijven is true. Null and empty strings both
        /// count as missing, and any one missing field gives error 260.
        /// </summary>
        private ReturnValueBool ControleerVerplichteVelden(AddressSetSet adresSet)
        {
            var retValue = new ReturnValueBool {Succesful = true};
            if (adresSet.LegeVeldenOverschrijven)
            {
                if ((String.IsNullOrEmpty(adresSet.Eenheid)) ||
                    (String.IsNullOrEmpty(adresSet.Postcode)) ||
                    (String.IsNullOrEmpty(adresSet.Huisnummer)))
                {
                    Errors.SetError(Errors.ErrSetAddressFields, retValue);
                }
            }

            return retValue;
        }
    }
    #endregion
}
