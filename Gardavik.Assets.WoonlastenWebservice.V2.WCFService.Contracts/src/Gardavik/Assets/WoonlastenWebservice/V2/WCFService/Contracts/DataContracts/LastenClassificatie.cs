/*
 * Cost classification item: a numeric id plus an optional description, returned in lists and in
 * the two classification fields of WoonlastenProfiel.
 */
using System.Data.Common;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class LastenClassificatie
  {
    [DataMember]
    [Required]
    public int Id { get; set; }

    [DataMember]
    public string Omschrijving { get; set; }
  }
}
