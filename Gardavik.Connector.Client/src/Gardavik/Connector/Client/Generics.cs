using System;

namespace Gardavik.Connector.Client
{
    /// <summary>
    /// Raised with EventArgs.Empty; the new name is read from ConnectorName.
    /// </summary>
    internal delegate void ConnectorNameEventHandler(object sender, EventArgs e);

    /// <summary>
    /// AddressField. Locks bij missing fields met errorOut number
    /// </summary>
    public enum AddressField
    {
        /// <summary>
        /// IsNieuwAdres? Boolean
        /// </summary>
        IsNieuwAdres,

        /// <summary>
        /// LegeVeldenOverschrijven? Boolean
        /// </summary>
        LegeVeldenOverschrijven,

        /// <summary>
        /// bij niet ingevulde waarde locked object met Errorout = 151
        /// </summary>
        Naam,

        /// <summary>
        /// bij niet ingevulde waarde locked object met Errorout = 152
        /// </summary>
        Postcode,

        /// <summary>
        /// bij niet ingevulde waarde locked object met Errorout = 153
        /// </summary>
        Huisnummer,

        /// <summary>
        /// WooninginspectieCode
        /// </summary>
        Extensie, 

        /// <summary>
        /// bij niet ingevulde waarde locked object met Errorout = 154
        /// </summary>
        Volgnummer,

        /// <summary>
        /// Straatnaam
        /// </summary>
        Straat,

        /// <summary>
        /// Corporatie defined
        /// </summary>
        CorporatieBuurt,

        /// <summary>
        /// Corporatie defined
        /// </summary>
        CorporatieWijk,

        /// <summary>
        /// Part of Technische or financieele complex
        /// </summary>
        Vestiging,

        /// <summary>
        /// Used in risico button and profielbestand.eni
        /// </summary>
        Woonplaats,

        /// <summary>
        /// Corporatie defined
        /// </summary>
        Gemeente,

        /// <summary>
        /// Optional within GARDAVIK
        /// </summary>
        Eenheid,

        /// <summary>
        /// Required within GARDAVIK
        /// </summary>
        Complex,
        
        /// <summary>
        /// Required within GARDAVIK
        /// </summary>
        TechnischComplex,

        /// <summary>
        /// Required within GARDAVIK
        /// </summary>
        FinancieelComplex
    }


    /// <summary>
    /// Voor de ontvangst aan die of bestemmingen verwerking
    /// </summary>
    public enum Bestandstype
    {
        /// <summary>
        /// Energielabel
        /// </summary>
        Energielabel,
        /// <summary>
        /// Definitief Label
        /// </summary>
        DefinitiefLabel
    }

    /// <summary>
    /// Gewenste actie die de connector moet doen
    /// </summary>
    internal enum DO
    {
        /// <summary>
        /// The names are sent as TYPE=&lt;name&gt;, so renaming a member changes what the service
        /// receives.
        /// </summary>
        Move, //BOOL
        Hide,//BOOL
        InsertEmpty,
        DoesExist,
    }

    /// <summary>
    /// Geef per type het soort van dereden weer. 
    /// </summary>
    public enum TYPE
    {
        /// <summary>
        /// Haal informatie op over welke extensies de connector ondersteunt.
        /// </summary>
        MajorVersion,
        /// <summary>
        /// Datasource voor informatie die bij het adres hoort.
        /// </summary>
        Adresset,
        /// <summary>
        /// Opvragen informatie over project
        /// </summary>
        ID,
        /// <summary>
        /// GetCombo Informatie over voorraad //S:/Data/projecten.xml is de source)
        /// </summary>
        Eenheid,
        /// <summary>
        /// Het huidige project als zip als bron voor te updaten bestand. In de source gezipt en uitgehaald.
        /// </summary>
        HuidigeProjectZip,
        /// <summary>
        /// Het bijlagebestand met de meegegeven naam als bron voor te updaten bestand. In de source gezipt en uitgehaald.
        /// </summary>
        BijlageBestand,
        /// <summary>
        /// Stream certificaat als bytestream
        /// </summary>
        CertificaatBestand,
        /// <summary>
        /// Stream definitief label als bytestream
        /// </summary>
        DefLabelBestand,
        /// <summary>
        /// Haal de afgemelde deelvoorraden op
        /// </summary>
        AfgemeldeAdressenRange,
        /// <summary>
        /// Haal de gemuteerde deelvoorraden op
        /// </summary>
        GemuteerdeAdressenRange,
        /// <summary>
        /// Voor combobox met gemuteerde deel voorraden. Straks wordt id terug gegeven.
        /// </summary>
        Deelvoorraden,
    }
}
