/*
 * Builds XML requests for the native calculation library, sends them through CppWrapper and turns
 * the XML answers into result objects. Each public method takes the same path: create a
 * DataSupplier root with a Request child, serialize the input objects with DataObjectXmlConverter
 * and import them, trace the request, call the native function with a fixed-size response buffer,
 * and parse the returned string. It then collects Errors, Warnings and Information through
 * populateNotifications, and reads the expected result node only when no error was reported. The
 * methods share no state besides the responseBuffer size and the XmlTags names.
 */
using AssetsDataSupplier.Exceptions;
using AssetsDataSupplier.Model;
using AssetsDataSupplier.Wrapping;
using System;
using System.Text;
using System.Xml;

namespace AssetsDataSupplier
{
  public static class AssetsDataSupplier
  {
    /// <summary>
    /// Used both as the StringBuilder capacity and as the size passed to the native call, so the
    /// two stay equal.
    /// </summary>
    private const int responseBuffer = 5096;

    /// <summary>
    /// Runs the maatwerk energy calculation. The request carries, in this order, the connection
    /// string, the two print settings and the serialized adres, invoerMaatwerk and financieel
    /// objects. When the response lists errors, the CalculationResult has only its notifications
    /// filled; otherwise energieResult and woonlasten are read as well.
    /// </summary>
    public static CalculationResult calculateMaatwerkEnergieVerbruik(Adres adres, WoonlastenInvoer invoerMaatwerk, Financieel financieel, bool printRekenkernInputOutput, string rekenkernOutputDir, string connectionString)
    {
      try
      {
        // request xml
        XmlDocument requestDoc = new XmlDocument();
        // The declared UTF-16 encoding matches the wide string the request is passed as to the
        // native side.
        XmlDeclaration xmlDeclaration = requestDoc.CreateXmlDeclaration("1.0", "UTF-16", null);
        // DocumentElement is still null here, so InsertBefore with a null reference node appends
        // the declaration as the first child, and the root element added next follows it.
        XmlElement rootElement = requestDoc.DocumentElement;
        requestDoc.InsertBefore(xmlDeclaration, rootElement);

        XmlElement dataSupplierRootElement = requestDoc.CreateElement(XmlTags.RootElement);
        requestDoc.AppendChild(dataSupplierRootElement);

        XmlElement requestElement = requestDoc.CreateElement(XmlTags.Request);
        XmlElement connectionStringElement = requestDoc.CreateElement(XmlTags.ConnectionString);
        connectionStringElement.InnerText = connectionString;
        requestElement.AppendChild(connectionStringElement);

        // print rekenkern
        XmlElement printRekenkernInputoutput = requestDoc.CreateElement(XmlTags.PrintRekenkernInputOutput);
        // bool.ToString gives "True" or "False" with a capital letter.
        printRekenkernInputoutput.InnerText = printRekenkernInputOutput.ToString();
        requestElement.AppendChild(printRekenkernInputoutput);

        XmlElement printRekenkernDir = requestDoc.CreateElement(XmlTags.PrintRekenkernDir);
        printRekenkernDir.InnerText = rekenkernOutputDir;
        requestElement.AppendChild(printRekenkernDir);

        // objecten
        string emptyRootAttrib = "";

        // An empty root name makes the converter use the type's default XML root name. The
        // converter returns an element owned by its own XmlDocument, so ImportNode with deep=true
        // copies it into requestDoc; appending a node from another document would throw.
        XmlElement adresElement = DataObjectXmlConverter.convertDataObjectToXmlElement(adres, emptyRootAttrib);
        requestElement.AppendChild(requestElement.OwnerDocument.ImportNode(adresElement, true));
        XmlElement invoerMaatwerkElement = DataObjectXmlConverter.convertDataObjectToXmlElement(invoerMaatwerk, emptyRootAttrib);
        requestElement.AppendChild(requestElement.OwnerDocument.ImportNode(invoerMaatwerkElement, true));

        // Financieel is serialized under an explicit root element named Financieel, which goes
        // through the converter's cached root-override serializer.
        string financieelRootAttrib = "Financieel";
        XmlElement financieelElement = DataObjectXmlConverter.convertDataObjectToXmlElement(financieel, financieelRootAttrib);
        requestElement.AppendChild(requestElement.OwnerDocument.ImportNode(financieelElement, true));

        dataSupplierRootElement.AppendChild(requestElement);

        // send request
        var responseStringBuilder = new StringBuilder(responseBuffer);
        // Only the trace copy has the connection string masked; the native call below receives the
        // unmasked requestDoc.OuterXml.
        System.Diagnostics.Trace.WriteLine(withoutConnectionString(requestDoc));
        // The native side writes the response XML into responseStringBuilder. Its int return value
        // is not read here, so problems show up only through the parsed response.
        CppWrapper.getMaatwerkEnergieVerbruik(requestDoc.OuterXml, responseStringBuilder, responseBuffer);

        // re-create datasupplier response xml document
        var responseString = responseStringBuilder.ToString();
        System.Diagnostics.Trace.WriteLine(responseString);
        var responseXmlDoc = new XmlDocument();
        // LoadXml throws on an empty or malformed response, and the catch below turns that into
        // AssetsDataSupplierException.
        responseXmlDoc.LoadXml(responseString);

        // create calculationresult
        var calcResult = new CalculationResult();

        // notifications
        populateNotifications(responseXmlDoc, calcResult.notifications);
        // only continue when no errors
        if (calcResult.notifications.errors.Count > 0)
        {
          // Early return: energieResult and woonlasten keep whatever a new CalculationResult
          // holds, so callers must check notifications.errors first.
          return calcResult;
        }

        // resultaten DataSupplier
        string energiecalcResultsPath = "//" + XmlTags.RootElement + "/" + XmlTags.Response + "/" + XmlTags.ResultsNodeName;
        // The path is //DataSupplier/Response/EnergyCalculationResults, and SelectSingleNode takes
        // the first match anywhere in the document.
        XmlNode energieCalcResultsNode = responseXmlDoc.DocumentElement.SelectSingleNode(energiecalcResultsPath);
        if (energieCalcResultsNode == null)
        {
          throw new AssetsDataSupplierException("Missing node in response: " + XmlTags.ResultsNodeName);
        }
        // The node's OuterXml is deserialized on its own, so the EnergyCalculationResults element
        // is the root the serializer sees.
        calcResult.energieResult = DataObjectXmlConverter.convertXmlToDataObject<EnergyCalculationResults>(energieCalcResultsNode.OuterXml);

        string woonlastenResultsPath = "//" + XmlTags.RootElement + "/" + XmlTags.Response + "/" + XmlTags.WoonlastenNodeName;
        XmlNode woonlastenResultsNode = responseXmlDoc.DocumentElement.SelectSingleNode(woonlastenResultsPath);
        if (woonlastenResultsNode == null)
        {
          throw new AssetsDataSupplierException("Missing node in response: " + XmlTags.WoonlastenNodeName);
        }
        calcResult.woonlasten = DataObjectXmlConverter.convertXmlToDataObject<Woonlasten>(woonlastenResultsNode.OuterXml);

        return calcResult;
      }
      catch (Exception ex)
      {
        // Every exception, including the AssetsDataSupplierException thrown above for a missing
        // node, is rethrown as a new AssetsDataSupplierException that carries only the message
        // text.
        throw new AssetsDataSupplierException(ex.Message);
      }
    }

    /// <summary>
    /// Follows the same request and response flow as the maatwerk call, but without a connection
    /// string or print settings. The request holds only the serialized invoerHuur, and the result
    /// is a single number.
    /// </summary>
    public static HuurtoeslagResult calculateHuurtoeslag(InvoerHuur invoerHuur)
    {
      try
      {
        // request xml
        XmlDocument requestDoc = new XmlDocument();
        XmlDeclaration xmlDeclaration = requestDoc.CreateXmlDeclaration("1.0", "UTF-16", null);
        XmlElement rootElement = requestDoc.DocumentElement;
        requestDoc.InsertBefore(xmlDeclaration, rootElement);

        XmlElement dataSupplierRootElement = requestDoc.CreateElement(XmlTags.RootElement);
        requestDoc.AppendChild(dataSupplierRootElement);

        XmlElement requestElement = requestDoc.CreateElement(XmlTags.Request);

        // objecten
        string emptyRootAttrib = "";

        XmlElement invoerHuurElement = DataObjectXmlConverter.convertDataObjectToXmlElement(invoerHuur, emptyRootAttrib);
        requestElement.AppendChild(requestElement.OwnerDocument.ImportNode(invoerHuurElement, true));

        dataSupplierRootElement.AppendChild(requestElement);

        // send request
        var responseStringBuilder = new StringBuilder(responseBuffer);
        // This request is traced as is, since it holds no ConnectionString element.
        System.Diagnostics.Trace.WriteLine(requestDoc.OuterXml);
        CppWrapper.calculateHuurtoeslag(requestDoc.OuterXml, responseStringBuilder, responseBuffer);

        // re-create datasupplier response xml document
        var responseString = responseStringBuilder.ToString();
        System.Diagnostics.Trace.WriteLine(responseString);
        var responseXmlDoc = new XmlDocument();
        responseXmlDoc.LoadXml(responseString);

        // create calculationresult
        var calcResult = new HuurtoeslagResult();

        // notifications
        populateNotifications(responseXmlDoc, calcResult.notifications);
        // only continue when no errors
        if (calcResult.notifications.errors.Count > 0)
        {
          return calcResult;
        }

        // resultaten DataSupplier
        string resultResultaatPath = string.Format("//{0}/{1}/{2}", XmlTags.RootElement, XmlTags.Response, XmlTags.HuurtoeslagNodeName);
        XmlNode resultResultaatNode = responseXmlDoc.DocumentElement.SelectSingleNode(resultResultaatPath);
        if (resultResultaatNode == null)
        {
          throw new AssetsDataSupplierException(string.Format("Missing node in response: {0}", XmlTags.HuurtoeslagNodeName));
        }

        // A fresh NumberFormatInfo with "." as decimal separator makes parsing independent of the
        // current culture: "1234.56" gives 1234.56 even where the culture uses a comma. An empty
        // or non-numeric value throws FormatException, which ends up as
        // AssetsDataSupplierException.
        var numberFormat = new System.Globalization.NumberFormatInfo();
        numberFormat.NumberDecimalSeparator = ".";
        calcResult.totaleHuurToeslag = Convert.ToDouble(resultResultaatNode.InnerText, numberFormat);

        return calcResult;
      }
      catch (Exception ex)
      {
        throw new AssetsDataSupplierException(ex.Message);
      }
    }

    /// <summary>
    /// Looks up dwelling data for an address. The request holds the connection string and the
    /// serialized adres, and the Woninggegevens node is deserialized into result.woninggegevens
    /// only when no errors are reported.
    /// </summary>
    public static WoninggegevensResult getWoninggegevens(Adres adres, string connectionString)
    {
      try
      {
        // request xml
        XmlDocument requestDoc = new XmlDocument();
        XmlDeclaration xmlDeclaration = requestDoc.CreateXmlDeclaration("1.0", "UTF-16", null);
        XmlElement rootElement = requestDoc.DocumentElement;
        requestDoc.InsertBefore(xmlDeclaration, rootElement);

        XmlElement dataSupplierRootElement = requestDoc.CreateElement(XmlTags.RootElement);
        requestDoc.AppendChild(dataSupplierRootElement);

        XmlElement requestElement = requestDoc.CreateElement(XmlTags.Request);
        XmlElement connectionStringElement = requestDoc.CreateElement(XmlTags.ConnectionString);
        connectionStringElement.InnerText = connectionString;
        requestElement.AppendChild(connectionStringElement);

        // objecten
        string emptyRootAttrib = "";

        XmlElement adresElement = DataObjectXmlConverter.convertDataObjectToXmlElement(adres, emptyRootAttrib);
        requestElement.AppendChild(requestElement.OwnerDocument.ImportNode(adresElement, true));

        dataSupplierRootElement.AppendChild(requestElement);

        // send request
        var responseStringBuilder = new StringBuilder(responseBuffer);
        System.Diagnostics.Trace.WriteLine(withoutConnectionString(requestDoc));
        CppWrapper.getWoninggegevens(requestDoc.OuterXml, responseStringBuilder, responseBuffer);

        // re-create datasupplier response xml document
        var responseString = responseStringBuilder.ToString();
        System.Diagnostics.Trace.WriteLine(responseString);
        var responseXmlDoc = new XmlDocument();
        responseXmlDoc.LoadXml(responseString);

        // create result
        var result = new WoninggegevensResult();

        // notifications
        populateNotifications(responseXmlDoc, result.notifications);
        // only continue when no errors
        if (result.notifications.errors.Count > 0)
        {
          return result;
        }

        // resultaten DataSupplier
        string resultWoninggegevensPath = string.Format("//{0}/{1}/{2}", XmlTags.RootElement, XmlTags.Response, XmlTags.WoninggegevensNodeName);
        XmlNode resultWoninggegevensNode = responseXmlDoc.DocumentElement.SelectSingleNode(resultWoninggegevensPath);
        if (resultWoninggegevensNode == null)
        {
          throw new AssetsDataSupplierException(string.Format("Missing node in response: {0}", XmlTags.WoninggegevensNodeName));
        }
        result.woninggegevens = DataObjectXmlConverter.convertXmlToDataObject<Woninggegevens>(resultWoninggegevensNode.OuterXml);

        return result;
      }
      catch (Exception ex)
      {
        throw new AssetsDataSupplierException(ex.Message);
      }
    }

    /// <summary>
    /// Returns a masked copy for tracing. The request is reparsed into a separate document, so
    /// replacing the text of every ConnectionString element with *** leaves requestDoc, which is
    /// still to be sent, unchanged.
    /// </summary>
    private static string withoutConnectionString(XmlDocument requestDoc)
    {
      XmlDocument traceDoc = new XmlDocument();
      traceDoc.LoadXml(requestDoc.OuterXml);
      foreach (XmlNode node in traceDoc.GetElementsByTagName(XmlTags.ConnectionString))
      {
        node.InnerText = "***";
      }
      return traceDoc.OuterXml;
    }

    /// <summary>
    /// Fills the three notification lists from the response's Errors, Warnings and Information
    /// nodes, in that order. Entries are appended to the given Notifications, so values already in
    /// it are kept. For example &lt;Errors&gt;&lt;E&gt;x&lt;/E&gt;&lt;E/&gt;&lt;/Errors&gt; adds
    /// only "x" to errors, because children with empty text are skipped.
    /// </summary>
    private static void populateNotifications(XmlDocument responseDoc, Notifications notifications)
    {
      System.Collections.Generic.List<string> typeList = new System.Collections.Generic.List<string>();
      typeList.Add(XmlTags.Errors);
      typeList.Add(XmlTags.Warnings);
      typeList.Add(XmlTags.Information);
      foreach (var type in typeList)
      {
        string errorsPath = "//" + XmlTags.RootElement + "/" + XmlTags.Response + "/" + type;
        // The null-conditional covers a document without a root element. A null node, like a
        // missing one, adds nothing.
        XmlNode errorsNode = responseDoc.DocumentElement?.SelectSingleNode(errorsPath);
        if (errorsNode != null)
        {
          // error children
          foreach (XmlNode xmlChildNode in errorsNode.ChildNodes)
          {
            string value = xmlChildNode.InnerText;
            if (!String.IsNullOrEmpty(value))
            {
              if (type == XmlTags.Errors)
              {
                notifications.errors.Add(value);
              }
              else if (type == XmlTags.Warnings)
              {
                // Warnings go into the list named warning.
                notifications.warning.Add(value);
              }
              else if (type == XmlTags.Information)
              {
                notifications.information.Add(value);
              }
            }
          }
        }
      }
    }
  }
}
