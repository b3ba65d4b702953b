/*
 * Groups a list of postcode ranges with a profile list, so one profile set can cover several
 * ranges.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class BasisprofielenPerPostcodeGebied
  {
    [DataMember]
    public List<PostcodeGebied> PostcodeGebieden { get; set; }

    [DataMember]
    public List<Profiel> Basisprofielen { get; set; }
  }
}
