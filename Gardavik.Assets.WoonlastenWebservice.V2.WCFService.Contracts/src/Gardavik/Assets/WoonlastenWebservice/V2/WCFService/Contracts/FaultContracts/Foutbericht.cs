/*
 * Fault contract carrying an error description and a details text for service faults.
 */
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.FaultContracts
{
  [DataContract]
  public class Foutbericht
  {
    [DataMember]
    public string Omschrijving { get; set; }

    [DataMember]
    public string Details { get; set; }
  }
}
