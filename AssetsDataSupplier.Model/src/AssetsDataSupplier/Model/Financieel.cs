/*
 * Holds tariffs and settings for a financial calculation, serializable both as a data contract and
 * as XML. Nine Nutsproduct properties each hold one tariff, the others are numbers and flags, and
 * Nutsproducten returns the nine as one list.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace AssetsDataSupplier.Model
{
    [DataContract]
    [System.Serializable]
    public class Financieel
    {
        [DataMember]
        public Nutsproduct Biomassa { get; set; }
     
        [DataMember]
        public Nutsproduct Elektriciteit { get; set; }

        [DataMember]
        public Nutsproduct Gas { get; set; }

        [DataMember]
        public Nutsproduct Koudenet { get; set; }

        [DataMember]
        public Nutsproduct Stookolie { get; set; }

        [DataMember]
        public Nutsproduct TerugleveringBovenGrens { get; set; }

        [DataMember]
        public Nutsproduct TerugleveringTotGrens { get; set; }

        [DataMember]
        public Nutsproduct Warmtenet { get; set; }

        [DataMember]
        public Nutsproduct Water { get; set; }

        [DataMember]
        public double Salderingspercentage { get; set; }

        [DataMember]
        public bool HeeftSlimmeMeter { get; set; }

        [DataMember]
        public double Opbrengstpercentage { get; set; }

        [DataMember]
        public double VerminderingEnergiebelasting { get; set; }
      
        [DataMember]
        public bool InclBtw { get; set; }

        [DataMember]
        public int Levensduur { get; set; }
     
        [DataMember]
        public double RenteInvestering { get; set; }
      
        [DataMember]
        public double ToenameEnergie { get; set; }
     
        /// <summary>
        /// XmlIgnore keeps this computed list out of XML, and without DataMember the data contract
        /// skips it as well. Each read builds a new list of nine entries in declaration order, with
        /// null for any unset property, so callers must skip nulls, and edits to the list never
        /// reach the properties.
        /// </summary>
        [XmlIgnore]
        public Nutsproducten Nutsproducten => new Nutsproducten
        {
            Biomassa,
            Elektriciteit,
            Gas,
            Koudenet,
            Stookolie,
            TerugleveringBovenGrens,
            TerugleveringTotGrens,
            Warmtenet,
            Water
        };
    }
}
