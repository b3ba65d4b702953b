/*
 * Basis-profile variant keyed by postcode area: a default profile set plus a list of entries, each
 * binding postcode ranges to profiles.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class BasisprofielenPerPostcodeGebiedenDefinitie : BasisprofielenDefinitie
  {
    [DataMember]
    public BasisprofielenPerPostcodeGebiedenDefault BasisprofielenPerPostcodeGebiedenDefault { get; set; }

    [DataMember]
    public List<BasisprofielenPerPostcodeGebied> BasisprofielenPerPostcodeGebiedenen { get; set; }
  }
}
