/*
 * Education level item: a numeric id plus a description; Profiel requires one, and its ToString
 * prints both fields.
 */
using System.Data.Common;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class Opleiding
  {
    [DataMember]
    [Required]
    public int Id { get; set; }

    [DataMember]
    public string Omschrijving { get; set; }
  }
}
