/*
 * Dwelling data: VHE, build year, Woningtype and Woningsubtype objects, usable floor area, energy
 * index, energy label and recording date; the label and date are free strings with no validation.
 */
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class Woninggegevens
  {
    [DataMember]
    public string VHE { get; set; }

    [DataMember]
    public int Bouwjaar { get; set; }

    [DataMember]
    public Woningtype Woningtype { get; set; }

    [DataMember]
    public Woningsubtype Woningsubtype { get; set; }

    [DataMember]
    public double Gebruiksoppervlak { get; set; }

    [DataMember]
    public double EnergieIndex { get; set; }

    [DataMember]
    public string Energielabel { get; set; }

    [DataMember]
    public string Opnamedatum { get; set; }

  }
}
