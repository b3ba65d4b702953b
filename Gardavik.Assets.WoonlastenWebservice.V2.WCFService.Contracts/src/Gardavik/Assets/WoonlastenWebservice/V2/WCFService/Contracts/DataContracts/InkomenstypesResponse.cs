using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  /// <summary>
  /// De service methode Inkomenstypesopvraagt geeft een lijst terug met inkomenstypes.
  /// </summary>
  [DataContract]
  public class InkomenstypesResponse
  {
    [DataMember]
    public List<Inkomenstype> Inkomenstypes { get; set; }
  }

  /// <summary>
  /// One income type; Id identifies it, Omschrijving is display text.
  /// </summary>
  [DataContract]
  public class Inkomenstype
  {
    [DataMember]
    [Required]
    public int Id { get; set; }

    [DataMember]
    public string Omschrijving { get; set; }
  }
}
