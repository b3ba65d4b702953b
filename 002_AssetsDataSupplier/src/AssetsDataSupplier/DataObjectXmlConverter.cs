using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace AssetsDataSupplier
{
  /// <summary>
  /// Round-trips data objects through XmlSerializer; unknown nodes and attributes in replies are
  /// traced, not thrown.
  /// </summary>
  public static class DataObjectXmlConverter
  {
    public static T convertXmlToDataObject<T>(in string xml)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));

      // log unknown xml
      serializer.UnknownNode += new XmlNodeEventHandler(serializerUnknownNodeHandler);
      serializer.UnknownAttribute += new XmlAttributeEventHandler(serializerUnknownAttributeHandler);

      // Encodes as UTF-16 to match the UTF-16 declaration the native replies carry; a mismatched
      // encoding makes XmlReader fail on the declaration.
      MemoryStream memStream = new MemoryStream(Encoding.Unicode.GetBytes(xml));
      XmlReader streamReader = XmlReader.Create(memStream);

      return (T)serializer.Deserialize(streamReader);
    }

    /// <summary>
    /// A non-empty rootAttrib overrides the root element name, e.g. "Financieel".
    /// </summary>
    public static XmlElement convertDataObjectToXmlElement<T>(in T dataObject, in string rootAttrib = "")
    {
      XmlSerializer serializer;
      if (!String.IsNullOrEmpty(rootAttrib))
      {
        XmlRootAttribute xRoot = new XmlRootAttribute(rootAttrib);
        serializer = new XmlSerializer(typeof(T), xRoot);
      }
      else
      {
        serializer = new XmlSerializer(typeof(T));
      }

      StringBuilder sb = new StringBuilder();
      // The writer is not disposed, so sb is read without an explicit flush.
      XmlWriter writer = XmlWriter.Create(sb);
      serializer.Serialize(writer, dataObject);
      string xml = sb.ToString();

      return createElement(xml);
    }

    public static XmlElement createElement(in string xml)
    {
      XmlDocument myDoc = new XmlDocument();

      myDoc.LoadXml(xml);

      return myDoc.DocumentElement;
    }

    public static void serializerUnknownNodeHandler(object sender, XmlNodeEventArgs e)
    {
      System.Diagnostics.Trace.WriteLine("Unknown Node: " + e.Name + "\t" + e.Text);
    }

    public static void serializerUnknownAttributeHandler(object sender, XmlAttributeEventArgs e)
    {
      System.Xml.XmlAttribute attr = e.Attr;
      System.Diagnostics.Trace.WriteLine("Unknown attribute: " + attr.Name + "='" + attr.Value + "'");
    }
  }
}
