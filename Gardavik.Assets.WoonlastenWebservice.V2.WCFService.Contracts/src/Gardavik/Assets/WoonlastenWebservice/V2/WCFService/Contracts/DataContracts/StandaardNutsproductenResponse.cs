/*
 * Response wrapping a single Nutsproducten value from the AssetsDataSupplier.Model namespace;
 * WoonlastenProfiel carries the same type.
 */
using System.Runtime.Serialization;

using AssetsDataSupplier.Model;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class StandaardNutsproductenResponse
  {
    [DataMember]
    public Nutsproducten Nutsproducten { get; set; }
  }
}
