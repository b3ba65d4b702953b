/*
 * Dwelling type as an id and a description; the parameterless constructor sets id 0 and empty
 * text, and unlike Woningsubtype the id cannot be null.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class Woningtype
  {
    public Woningtype()
    {
      this.Id = 0;
      this.Omschrijving = string.Empty;
    }

    public Woningtype(int id, string omschrijving)
    {
      this.Id = id;
      this.Omschrijving = omschrijving;
    }

    [DataMember]
    [Required]
    public int Id { get; set; }

    [DataMember]
    public string Omschrijving { get; set; }
  }
}
