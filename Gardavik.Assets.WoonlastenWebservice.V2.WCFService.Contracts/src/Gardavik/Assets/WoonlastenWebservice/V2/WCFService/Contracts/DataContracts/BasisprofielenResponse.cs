/*
 * Response carrying one basis-profile definition, typed as the abstract base so any of its three
 * subclasses can be returned.
 */
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class BasisprofielenResponse
  {
    [DataMember]
    public BasisprofielenDefinitie BasisprofielenDefinitie { get; set; }
  }
}
