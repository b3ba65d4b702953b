/*
 * Plain address holder with public fields; huisNummer is an int, the others strings.
 */
namespace AssetsDataSupplier.Model {
  public class Adres {
    public string postCode;
    public int huisNummer;
    public string huisNummerToevoeging;
    public string volgNummer;
  }
}
