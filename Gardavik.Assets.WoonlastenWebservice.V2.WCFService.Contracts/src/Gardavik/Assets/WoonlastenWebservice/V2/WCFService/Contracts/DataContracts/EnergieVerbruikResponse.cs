/*
 * Energy usage figures as plain doubles: gas, electricity, produced electricity, heat and CO2
 * emission; this type fixes no units.
 */
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class EnergieVerbruikResponse
  {
    [DataMember]
    public double Gasverbruik { get; set; }

    [DataMember]
    public double Elektriciteitsverbruik { get; set; }

    [DataMember]
    public double GeproduceerdeElektriciteit { get; set; }

    [DataMember]
    public double Warmteverbruik { get; set; }

    [DataMember]
    public double CO2Uitstoot { get; set; }
  }
}
