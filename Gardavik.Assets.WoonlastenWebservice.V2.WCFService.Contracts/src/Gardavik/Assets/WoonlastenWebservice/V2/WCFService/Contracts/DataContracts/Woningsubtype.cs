/*
 * Dwelling subtype as a nullable id and a description; the parameterless constructor gives a null
 * id and empty text, and Required then fails validation for the null id.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class Woningsubtype
  {
    public Woningsubtype()
    {
      this.Id = null;
      this.Omschrijving = string.Empty;
    }

    public Woningsubtype(int? id, string omschrijving)
    {
      this.Id = id;
      this.Omschrijving = omschrijving;
    }

    [DataMember]
    [Required]
    public int? Id { get; set; }

    [DataMember]
    public string Omschrijving { get; set; }
  }
}
