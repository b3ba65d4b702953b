/*
 * Basis-profile variant keyed by complex number: a default profile set plus a list of per-complex
 * entries, each holding its own profiles.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class BasisprofielenPerComplexnummersDefinitie : BasisprofielenDefinitie
  {
    [DataMember]
    public BasisprofielenPerComplexnummersDefault BasisprofielenPerComplexnummersDefault { get; set; }

    [DataMember]
    public List<BasisprofielenPerComplexnummer> BasisprofielenPerComplexnummers { get; set; }
  }
}
