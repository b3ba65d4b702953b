/*
 * Response wrapping a single Financieel value from the AssetsDataSupplier.Model namespace.
 */
using System.Runtime.Serialization;

using AssetsDataSupplier.Model;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class StandaardFinancieelResponse
  {
    [DataMember]
    public Financieel Financieel { get; set; }
  }
}
