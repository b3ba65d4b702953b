using System;
using System.ComponentModel;
namespace Gardavik.Connector.Client
{
    /// <summary>
    /// Holds what the service returns for an address: the base fields followed by read-only data
    /// such as BAG links, registered label values and consumption figures.
    /// </summary>
    public class AddressSetGet : AddressSetBase
    {
        /// <summary>
        /// Objecttype uit de deelvoorraad
        /// </summary>
        public string Objecttype { get; set; }
        
        /// <summary>
        /// Gebruiksfunctie
        /// </summary>
        public string Gebruiksfunctie { get; set; }

        /// <summary>
        /// Koppeling met BAG
        /// </summary>
        public string BagObjectId { get; set; }

        /// <summary>
        /// Koppeling met BAG
        /// </summary>
        public string BagPandId { get; set; }

        /// <summary>
        /// Type woning uit type-lys.elan
        /// </summary>
        public string TypeWoning { get; set; }

        /// <summary>
        /// Gebruiksoppervlakte
        /// </summary>
        public float Gebruiksoppervlakte { get; set; }

        /// <summary>
        /// referentie
        /// </summary>
        public string ReferentieAfgemeld { get; set; }

        /// <summary>
        /// afmeldnummer
        /// </summary>
        public string Afmeldnummer { get; set; }

        /// <summary>
        /// Energie index op datum afmelding
        /// </summary>
        public float AfgemeldeEnergieIndex { get; set; }

        /// <summary>
        /// Energielabel op datum afmelding
        /// </summary>
        public string AfgemeldEnergielabel { get; set; }

        /// <summary>
        /// Energie prestatie coefficient
        /// </summary>
        public float AfgemeldeEP2 { get; set; }

        /// <summary>
        /// Afmelddatum van het project
        /// </summary>
        public string AfgemeldeOpnamedatum { get; set; }

        /// <summary>
        /// Afmelddatum van het project
        /// </summary>
        public string Afmelddatum { get; set; }


        /// <summary>
        /// GeldigTot Datum
        /// </summary>
        public string AfgemeldGeldigTot { get; set; }

        /// <summary>
        /// Huidige energie prestatie coefficient van het huidige project
        /// </summary>
        public float HuidigeEP2 { get; set; }

        /// <summary>
        /// Huidig opgenomen energielabel van het huidige project
        /// </summary>
        public string HuidigeEnergielabel { get; set; }

     
        /// <summary>
        /// Huidige Energiegebruik van het huidige project
        /// </summary>
        public float PrimairEnergieverbruik { get; set; }

        /// <summary>
        /// Huidige elektra verbruik van het huidige project
        /// </summary>
        public float Elektraverbruik { get; set; }

        /// <summary>
        /// Huidige gas verbruik van het huidige project
        /// </summary>
        public float Gasverbruik { get; set; }
        
        /// <summary>
        /// Huidige warmte verbruik van het huidige project
        /// </summary>
        public float Warmteverbruik { get; set; }

        /// <summary>
        /// Huidige Co2 waarde verbruik van het huidige project
        /// </summary>
        public float Co2Uitstoot { get; set; }

    }

    /// <summary>
    /// Gebruikt om adres set te funktureren
    /// </summary>
    public class AddressSetSet : AddressSetBase
    {
        /// <summary>
        /// Maps one AddressField to the wire text; booleans are sent as "1" or "0", and string
        /// fields are returned as they are, null included.
        /// </summary>
        public string GetFieldValue(bool isNewAddress, AddressField field)
        {
            switch (field)
            {
                case AddressField.IsNieuwAdres:
                    return isNewAddress ? "1" : "0";
                case AddressField.LegeVeldenOverschrijven:
                    // LegeVeldenOverschrijven has no initialiser, so it is false unless set,
                    // despite the DefaultValue(true) attribute.
                    return LegeVeldenOverschrijven ? "1" : "0";
                case AddressField.Naam:
                    return Naam;                 
                case AddressField.Postcode:
                    return Postcode;                      
                case AddressField.Huisnummer:
                    return Huisnummer;                           
                case AddressField.Extensie:
                    return Extensie;
                case AddressField.Volgnummer:
                    return Volgnummer;
                case AddressField.Straat:
                    return Straat;
                case AddressField.CorporatieBuurt:
                    return CorporatieBuurt;
                case AddressField.CorporatieWijk:
                    return CorporatieWijk;
                case AddressField.Vestiging:
                    return Vestiging;
                case AddressField.Woonplaats:
                    return Woonplaats;
                case AddressField.Gemeente:
                    return Gemeente;
                case AddressField.Eenheid:
                    return Eenheid;
                case AddressField.Complex:
                    return Complex;                  
                case AddressField.TechnischComplex:
                    return TechnischComplex;                    
                case AddressField.FinancieelComplex:
                    return FinancieelComplex;
                default:
                    // Reached for any enum value without a case, which makes the whole SetAdresset
                    // call fail.
                    throw new ArgumentOutOfRangeException(nameof(field), field, null);
            }
        }

        /// <summary>
        /// Alle velden overschrijven met default waarde's
        /// </summary>
        [DefaultValue(true)]
        public bool LegeVeldenOverschrijven { get; set; }
    }
}
