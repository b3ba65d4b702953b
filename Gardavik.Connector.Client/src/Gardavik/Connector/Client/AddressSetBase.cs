namespace Gardavik.Connector.Client
{
    /// <summary>
    /// AddressObject Gets or Sets Fields AddresObject
    /// </summary>
    public class AddressSetBase
    {

        /// <summary>
        /// De bestandsnaam van het profielbestand (.eni/cmperiode.xml) die geupdate moet worden.
        /// </summary>
        public string Naam { get; set; }

        /// <summary>
        /// Postcode bestaat uit cijfers PPNNSS
        /// </summary>
        public string Postcode { get; set; }

        /// <summary>
        /// huisnummer bestaat uit cijfers 6 nullen vooraf
        /// </summary>
        public string Huisnummer { get; set; }

        /// <summary>
        /// Extensie huisnummer
        /// </summary>
        public string Extensie { get; set; }

        /// <summary>
        /// Nummer zie GARDAVIK Elan
        /// </summary>
        public string Volgnummer { get; set; }

        /// <summary>
        /// Straat naam
        /// </summary>
        public string Straat { get; set; }

        /// <summary>
        /// Buurt naam
        /// </summary>
        public string CorporatieBuurt { get; set; }

        /// <summary>
        /// Wijkaam
        /// </summary>
        public string CorporatieWijk { get; set; }

        /// <summary>
        /// Vestiging
        /// </summary>
        public string Vestiging { get; set; }

        /// <summary>
        /// Woonplaats
        /// </summary>
        public string Woonplaats { get; set; }

        /// <summary>
        /// Gemeente als onderdeel van de deelvoorraad. Niet wat Gardavik bedoelt met gemeente in de deelvoorraad
        /// </summary>
        public string Gemeente { get; set; }

        /// <summary>
        /// Eigen interne code uit classificaties. Relatie wordt gemaakt op deze eenheid code
        /// </summary>
        public string Eenheid { get; set; }

        /// <summary>
        /// Complex code 6 nullen als opvulling vooraf
        /// </summary>
        public string Complex { get; set; }

        /// <summary>
        /// Technischcomplex 6 nullen als opvulling vooraf
        /// </summary>
        public string TechnischComplex { get; set; }

        /// <summary>
        /// Financieel complex 6 nullen als opvulling vooraf
        /// </summary>
        public string FinancieelComplex { get; set; }


        /// <summary>
        /// BouwjaarEPA komt voor risico pagina
        /// </summary>
        public string BouwjaarEPA { get; set; }

        /// <summary>
        /// RenovatiejaarEPA komt voor risico pagina
        /// </summary>
        public string RenovatiejaarEPA { get; set; }
    }
}
