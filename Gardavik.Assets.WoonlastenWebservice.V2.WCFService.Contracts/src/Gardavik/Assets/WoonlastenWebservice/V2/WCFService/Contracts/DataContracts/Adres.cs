/*
 * Address data contract exchanged by the woonlasten service. Postcode and house number must be
 * present on the wire and are also checked by data annotation validation, while the addition and
 * sequence number are optional. Both ToString overloads render the four fields as labelled text.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class Adres
  {
    /// <summary>
    /// Format: "1234 AB" or "1234AB"
    /// </summary>
    [DataMember(IsRequired = true)]
    [Required]
    [RegularExpression(@"^[0-9]{4}(\s)?[a-zA-Z]{2}", ErrorMessage = "Postcode is in het verkeerde formaat opgegeven. Voorbeeld 1234AB of 1234 AB")]
    public string Postcode { get; set; }

    /// <summary>
    /// Format: "58"
    /// </summary>
    [DataMember(IsRequired = true)]
    [Required]
    public int Huisnummer { get; set; }

    /// <summary>
    /// Format: "A", "I", "A1" or "I1"
    /// </summary>
    [DataMember(IsRequired = false)]
    public string Huisnummertoevoeging { get; set; }
    
    /// <summary>
    /// Format: 0 of 1
    /// </summary>
    [DataMember(IsRequired = false)]
    public string Volgnummer { get; set; }

    public override string ToString()
    {
      return this.ToString(Environment.NewLine);
    }

    public string ToString(string separator)
    {
      // Placeholder 0 is the separator, so ", " gives "Postcode: 1234AB, Huisnummer: 58, ..." and
      // a null field prints as empty text.
      return String.Format("Postcode: {1}{0}Huisnummer: {2}{0}Huisnummertoevoeging: {3}{0}Volgnummer: {4}", separator,
        this.Postcode, this.Huisnummer, this.Huisnummertoevoeging, Volgnummer);
    }
  }
}
