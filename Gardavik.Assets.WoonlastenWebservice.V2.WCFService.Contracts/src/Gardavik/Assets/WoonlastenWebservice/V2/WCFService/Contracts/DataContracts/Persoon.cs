/*
 * Person in a household profile whose age is set either as a birth date or as a number of years,
 * with LeeftijdKeuze recording which was set last. Only Geboortedatum and BrutoInkomen are data
 * members, so an age goes over the wire as a date derived from today.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  public enum LeeftijdKeuzeEnum
  {
    None,
    Geboortedatum,
    Leeftijd
  }

  [DataContract]
  public class Persoon
  {
      public LeeftijdKeuzeEnum LeeftijdKeuze = LeeftijdKeuzeEnum.None;

      private string geboortedatum;

      private int leeftijd;

      /// <summary>
      /// Format: "yyyyMMdd"
      /// </summary>
      [DataMember(IsRequired = true)]
      [RegularExpression(@"^\d{4}((0\d)|(1[012]))(([012]\d)|3[01])$", ErrorMessage = "Geboortedatum moet van het volgende formaat zijn: yyyyMMdd")]
      public string Geboortedatum
      {
          get
          {
              // For example, age 40 returns today's date forty years back; if nothing was set, age
              // 0 returns today.
              if (LeeftijdKeuze != LeeftijdKeuzeEnum.Geboortedatum)
              {
                  return DateTime.Now.AddYears(-leeftijd).ToString("yyyyMMdd");
              }

              return this.geboortedatum;
          }

          set
          {
              int leeftijd;
              // A number under 150 is taken as an age, so "35" sets Leeftijd; an eight-digit
              // yyyyMMdd value is kept as a birth date.
              if (int.TryParse(value, out leeftijd) && leeftijd < 150)
              {
                  this.Leeftijd = leeftijd;
              }
              else
              {
                  this.geboortedatum = value;
                  LeeftijdKeuze = LeeftijdKeuzeEnum.Geboortedatum;
              }
          }
      }

      public int Leeftijd 
      { 
          set
          {
              if (value > 0)
              {
                  leeftijd = value;
                  LeeftijdKeuze = LeeftijdKeuzeEnum.Leeftijd;
              }
          }
      }

    [DataMember(IsRequired = true)]
    [Required]
    public int BrutoInkomen { get; set; }
  }
}
