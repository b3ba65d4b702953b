/*
 * Pairs one complex number with its list of profiles; neither is initialised here, so both can be
 * null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class BasisprofielenPerComplexnummer
  {
    [DataMember]
    public string Complexnummer { get; set; }

    [DataMember]
    public List<Profiel> Basisprofielen { get; set; }
  }
}
