/*
 * Postcode range bounded by two required postcodes, each validated as four digits, optional
 * whitespace and two letters, for example 1234AB or 1234 AB.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class PostcodeGebied
  {
    [DataMember]
    [Required]
    [RegularExpression(@"^[0-9]{4}(\s)?[a-zA-Z]{2}", ErrorMessage = "PostcodeVan is geen valide postcode")]
    public string PostcodeVan { get; set; }

    [DataMember]
    [Required]
    [RegularExpression(@"^[0-9]{4}(\s)?[a-zA-Z]{2}", ErrorMessage = "PostcodeTot is geen valide postcode")]
    public string PostcodeTot { get; set; }
  }
}
