/*
 * Household profile carried in basis-profile definitions and woonlasten responses: education, the
 * persons in the household, cooking and partner flags, and four classification percentage fields.
 * Opleiding and Personen are required both on the wire and by validation. Both ToString overloads
 * render every field as labelled text and list each person by Geboortedatum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class Profiel
  {
    [DataMember(IsRequired = false)]
    public int Id { get; set; }

    [DataMember(IsRequired = false)]
    public string Omschrijving { get; set; }

    [DataMember(IsRequired = true)]
    [Required]
    public Opleiding Opleiding { get; set; }

    [DataMember(IsRequired = true)]
    [Required]
    public List<Persoon> Personen { get; set; }

    [DataMember(IsRequired = false)]
    public bool IsKokenElektrisch { get; set; }

    [DataMember(IsRequired = true)]
    [Required]
    public bool IsPartnerAanwezig { get; set; }

    [DataMember(IsRequired = false)]
    public int WoonlastenClassificatieMaxPercentageGroen { get; set; }

    [DataMember(IsRequired = false)]
    public int WoonlastenClassificatieMinPercentageRood { get; set; }

    [DataMember(IsRequired = false)]
    public int EnergielastenClassificatieMaxPercentageGroen { get; set; }

    [DataMember(IsRequired = false)]
    public int EnergielastenClassificatieMinPercentageRood { get; set; }

    /// <summary>
    /// Needs non-null Personen and Opleiding; separator joins the fields and listSeparator joins
    /// the person dates.
    /// </summary>
    public string ToString(string separator, string listSeparator)
    {
      StringBuilder strLeeftijden = new StringBuilder();

      // Each person adds its Geboortedatum, which for an age-only person is a date derived from
      // today, followed by the list separator.
      foreach (Persoon p in this.Personen)
      {
        strLeeftijden.Append(p.Geboortedatum);
        strLeeftijden.Append(listSeparator);
      }
      // Drops the trailing separator, so two persons with ", " give "d1, d2". An empty list leaves
      // length 0, below the separator length, so Remove is skipped.
      if (strLeeftijden.Length >= listSeparator.Length)
      {
        strLeeftijden.Remove(strLeeftijden.Length - listSeparator.Length, listSeparator.Length);
      }

      return String.Format("Id: {1}{0}Omschrijving: {2}{0}Opleiding ID: {3}{0}Opleiding Omschrijving: {4}{0}IsKokenElektrisch: {5}{0}IsPartnerAanwezig: {6}{0}Personen: {7}{0}Woonlastenclassificatie Max. Percentage Groen: {8}{0}Woonlastenclassificatie Min. Percentage Rood: {9}{0}Energielastenclassificatie Max. Percentage Groen: {10}{0}Energielastenclassificatie Min. Percentage Rood: {11}", separator,
        this.Id, this.Omschrijving, this.Opleiding.Id, this.Opleiding.Omschrijving, this.IsKokenElektrisch, this.IsPartnerAanwezig, strLeeftijden, this.WoonlastenClassificatieMaxPercentageGroen, this.WoonlastenClassificatieMinPercentageRood, this.EnergielastenClassificatieMaxPercentageGroen, this.EnergielastenClassificatieMinPercentageRood);
    }

    public override string ToString()
    {
      return this.ToString(Environment.NewLine, ", ");
    }
  }
}
