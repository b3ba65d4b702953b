/*
 * Response for one address: the Adres and Profiel, a list of WoonlastenProfiel results and a
 * Scenario.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using AssetsDataSupplier.Model;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class WoonlastenResponse
  {
    [DataMember]
    public Adres Adres { get; set; }

    [DataMember]
    public Profiel Profiel { get; set; }

    [DataMember]
    public List<WoonlastenProfiel> WoonlastenProfielen { get; set; }

    [DataMember]
    public Scenario Scenario { get; set; }
  }
}
