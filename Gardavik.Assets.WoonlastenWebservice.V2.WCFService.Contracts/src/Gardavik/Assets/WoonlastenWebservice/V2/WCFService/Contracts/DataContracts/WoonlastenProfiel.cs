/*
 * Housing-cost figures for one profile: the profile and utility products, room count, rent,
 * service costs, rent subsidy, total housing and energy costs, energy usage, the two cost
 * classifications and an affordability score. It only carries values; nothing here computes or
 * checks how the totals relate to their parts.
 */
using System.Runtime.Serialization;

using AssetsDataSupplier.Model;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class WoonlastenProfiel
  {
    [DataMember]
    public Profiel Profiel { get; set; }

    [DataMember]
    public Nutsproducten Nutsproducten { get; set; }

    [DataMember]
    public int AantalVertrekken { get; set; }

    [DataMember]
    public double Huur { get; set; }
    
    [DataMember]
    public double Servicekosten { get; set; }

    [DataMember]
    public double Huursubsidie { get; set; }

    [DataMember]
    public double TotaleWoonlasten { get; set; }

    [DataMember]
    public double TotaleEnergielasten { get; set; }

    [DataMember]
    public EnergieVerbruikResponse EnergieVerbruik { get; set; }

    [DataMember]
    public LastenClassificatie WoonlastenClassificatie { get; set; }

    [DataMember]
    public LastenClassificatie EnergielastenClassificatie { get; set; }

    [DataMember]
    public int Betaalbaarheidscore { get; set; }
  }
}
