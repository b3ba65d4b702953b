/*
 * Response pairing an Adres with the Woninggegevens of the dwelling at that address.
 */
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class WoninggegevensResponse
  {
    [DataMember]
    public Adres Adres { get; set; }
    [DataMember]
    public Woninggegevens Woninggegevens { get; set; }
  }
}
