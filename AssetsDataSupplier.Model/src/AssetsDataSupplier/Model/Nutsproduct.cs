/*
 * Describes one Nutsproduct tariff, serialized as a data contract and as XML with fixed element
 * names. The Eenheid and NutsType enums map each member to a digit string in XML, so files carry
 * numbers instead of member names.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace AssetsDataSupplier.Model
{
    [DataContract]
    [System.Serializable]
    public class Nutsproduct
    {
        [DataMember]
        [XmlElement(ElementName = "Type")]
        public NutsType Type { get; set; }

        [DataMember]
        [XmlElement(ElementName = "Eenheid")]
        public Eenheid Eenheid { get; set; }

        [DataMember]
        [XmlElement(ElementName = "PrijsPerEenheid")]
        public double PrijsPerEenheid { get; set; }

        [DataMember]
        [XmlElement(ElementName = "Vastrecht")]
        public double Vastrecht { get; set; }

        /// <summary>
        /// Nothing here links this flag to GrensPrijsplafond and PrijsBovenPlafond; those keep
        /// their values whether the flag is true or false.
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "HeeftPrijsplafond")]
        public bool HeeftPrijsplafond { get; set; }

        [DataMember]
        [XmlElement(ElementName = "GrensPrijsplafond")]
        public double GrensPrijsplafond { get; set; }

        [DataMember]
        [XmlElement(ElementName = "PrijsBovenPlafond")]
        public double PrijsBovenPlafond { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes and reads these as "0" to "3"; a member name such as "kWh" in the XML
    /// fails to parse.
    /// </summary>
    public enum Eenheid
    {
        [XmlEnum(Name = "0")]
        m3,
        [XmlEnum(Name = "1")]
        kWh,
        [XmlEnum(Name = "2")]
        GJ,
        [XmlEnum(Name = "3")]
        m3aeq
    }

    /// <summary>
    /// The XML digits follow declaration order and match the integer values 0 to 8, so inserting or
    /// reordering members would shift both.
    /// </summary>
    public enum NutsType
    {
        [XmlEnum(Name = "0")]
        Elektra,
        [XmlEnum(Name = "1")]
        Water,
        [XmlEnum(Name = "2")]
        Gas,
        [XmlEnum(Name = "3")]
        Warmte,
        [XmlEnum(Name = "4")]
        Koude,
        [XmlEnum(Name = "5")]
        Biomassa,
        [XmlEnum(Name = "6")]
        Stookolie,
        [XmlEnum(Name = "7")]
        TerugleveringTotSalderingsgrens,
        [XmlEnum(Name = "8")]
        TerugleveringBovenSalderingsgrens
    }
}
