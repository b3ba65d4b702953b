/*
 * Converts between data objects and XML with XmlSerializer. Objects become standalone XmlElements
 * that callers import into their own documents, and XML fragments become typed objects.
 * Serializers for custom root names are cached per type and name. Unknown nodes and attributes met
 * while reading are written to the trace instead of failing the read.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace AssetsDataSupplier
{
  public static class DataObjectXmlConverter
  {
    /// <summary>
    /// XmlSerializer builds a new assembly for every serializer made with a root override and
    /// never unloads it, so one is kept per type and root name.
    /// </summary>
    private static readonly ConcurrentDictionary<Tuple<Type, string>, XmlSerializer> RootSerializers =
      new ConcurrentDictionary<Tuple<Type, string>, XmlSerializer>();

    /// <summary>
    /// The string is encoded as UTF-16 bytes to match a .NET string. Elements or attributes with no
    /// matching member go to the handlers below and are otherwise skipped.
    /// </summary>
    public static T convertXmlToDataObject<T>(in string xml)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));

      // log unknown xml
      serializer.UnknownNode += new XmlNodeEventHandler(serializerUnknownNodeHandler);
      serializer.UnknownAttribute += new XmlAttributeEventHandler(serializerUnknownAttributeHandler);

      MemoryStream memStream = new MemoryStream(Encoding.Unicode.GetBytes(xml));
      XmlReader streamReader = XmlReader.Create(memStream);

      return (T)serializer.Deserialize(streamReader);
    }

    /// <summary>
    /// A null or empty rootAttrib uses the type's default root name; any other value, such as
    /// "Financieel", names the root element.
    /// </summary>
    public static XmlElement convertDataObjectToXmlElement<T>(in T dataObject, in string rootAttrib = "")
    {
      XmlSerializer serializer;
      if (!String.IsNullOrEmpty(rootAttrib))
      {
        serializer = RootSerializers.GetOrAdd(Tuple.Create(typeof(T), rootAttrib),
          key => new XmlSerializer(key.Item1, new XmlRootAttribute(key.Item2)));
      }
      else
      {
        serializer = new XmlSerializer(typeof(T));
      }

      StringBuilder sb = new StringBuilder();
      XmlWriter writer = XmlWriter.Create(sb);
      serializer.Serialize(writer, dataObject);
      string xml = sb.ToString();

      return createElement(xml);
    }

    /// <summary>
    /// The returned element still belongs to myDoc, so it must be imported before it is appended to
    /// another document.
    /// </summary>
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
