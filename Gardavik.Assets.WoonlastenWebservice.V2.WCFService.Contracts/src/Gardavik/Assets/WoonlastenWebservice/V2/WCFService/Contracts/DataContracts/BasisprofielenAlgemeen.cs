/*
 * Basis-profile definition holding one flat list of profiles; the constructor starts it empty,
 * though DataContract deserialization skips constructors.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class BasisprofielenAlgemeen: BasisprofielenDefinitie
  {
    [DataMember]
    public List<Profiel> Basisprofielen { get; set; }

    public BasisprofielenAlgemeen()
    {
      this.Basisprofielen = new List<Profiel>();
    }
  }
}
