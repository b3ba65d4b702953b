using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  /// <summary>
  /// De service methode LastenClassificatiesResponse geeft een lijst terug met lastenclassificaties.
  /// </summary>
  [DataContract]
  public class LastenClassificatiesResponse
  {
    /// <summary>
    /// Full list of classes that cost results can be sorted into.
    /// </summary>
    [DataMember]
    public List<LastenClassificatie> LastenClassificaties { get; set; }
  }
}
