/*
 * Holds the element names shared by the request builder and the response parser; a path such as
 * //DataSupplier/Response/Errors is built from RootElement, Response and Errors. The fields are
 * static but not readonly, so assigning one changes every later request and lookup.
 */
namespace AssetsDataSupplier
{
  public class XmlTags
  {
    public static string RootElement = "DataSupplier";
    public static string Request = "Request";
    public static string Response = "Response";
    public static string ConnectionString = "ConnectionString";
    public static string FileName = "FileName";
    public static string IsDbConnectionSuccesful = "IsDbConnectionSuccesful";
    public static string HasErrors = "HasErrors";
    public static string Errors = "Errors";
    public static string Warnings = "Warnings";
    public static string Information = "Information";
    public static string AdresExists = "AdresExists";

    public static string ResultsNodeName = "EnergyCalculationResults";

    public static string WoonlastenNodeName = "Woonlasten";
    /// <summary>
    /// This node is read as a number with "." as decimal separator, not deserialized as an object.
    /// </summary>
    public static string HuurtoeslagNodeName = "TotaleHuurtoeslag";
    public static string WoninggegevensNodeName = "Woninggegevens";

    public static string PrintRekenkernInputOutput = "printRekenkernInputOutput";
    public static string PrintRekenkernDir = "printRekenkernDir";

    public static string BoolTrue = "true";
    public static string BoolFalse = "false";
  }
}
