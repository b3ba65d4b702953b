using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  /// <summary>
  /// De service methode OpleidingenResponse geeft een lijst terug met opleidingen.
  /// </summary>
  [DataContract]
  public class OpleidingenResponse
  {
    /// <summary>
    /// Full list of education levels callers can choose from.
    /// </summary>
    [DataMember]
    public List<Opleiding> Opleidingen { get; set; }
  }
}
