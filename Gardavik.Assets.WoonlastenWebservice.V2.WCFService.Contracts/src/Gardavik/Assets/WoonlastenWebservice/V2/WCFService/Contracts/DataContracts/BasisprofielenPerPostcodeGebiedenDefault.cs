/*
 * Wraps a profile list, carried as the default part of BasisprofielenPerPostcodeGebiedenDefinitie.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class BasisprofielenPerPostcodeGebiedenDefault
  {
    [DataMember]
    public List<Profiel> Basisprofielen { get; set; }
  }
}
