/*
 * Named scenario with an active flag, built through its one three-argument constructor; the
 * explicit DataMember names equal the property names, leaving wire names unchanged.
 */
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class Scenario
  {
    [DataMember]
    public int Id { get; set; }

    [DataMember(Name="Naam")]
    public string Naam { get; set; }

    [DataMember(Name = "Actief")]
    public bool Actief { get; set; }

    public Scenario(int id, string naam, bool actief)
    {
      this.Id = id;
      this.Naam = naam;
      this.Actief = actief;
    }
  }
}
