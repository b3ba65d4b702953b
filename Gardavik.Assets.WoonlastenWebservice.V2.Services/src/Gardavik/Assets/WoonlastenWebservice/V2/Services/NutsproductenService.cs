/*
 * Lazily created singleton that reads a financial data file from disk and deserializes its XML
 * into the requested Financieel subtype. ReadFinancieel checks the path before opening the file: a
 * null or empty name gives an ArgumentException and a missing file gives a FileNotFoundException.
 * Malformed XML surfaces as the serializer's InvalidOperationException.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using AssetsDataSupplier.Model;
namespace Gardavik.Assets.WoonlastenWebservice.V2.Services
{
    /// <summary>
    /// Singleton service
    /// De singleton maakt het object eerst aan bij het eerste
    /// gebruik (to be lazy).
    /// </summary>
    public sealed class NutsproductenService
    {
        private static readonly Lazy<NutsproductenService> LazyInstance = 
            new Lazy<NutsproductenService>(() => new NutsproductenService());

        public static NutsproductenService Instance { get { return LazyInstance.Value; } }

        private NutsproductenService() { }

        public T ReadFinancieel<T>(string bestandsnaam) where T : Financieel, new()
        {
            if (string.IsNullOrEmpty(bestandsnaam))
                throw new ArgumentException("De bestandsnaam mag niet null of leeg zijn");
            if(!File.Exists(bestandsnaam))
                throw new FileNotFoundException("Het bestand met de financiële gegevens bestaat niet", bestandsnaam);

            T financieel;
            // The serializer is built for T itself, so the XML root must match T's serialized form
            // rather than the Financieel base type.
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StreamReader(bestandsnaam))
            {
                financieel = (T)serializer.Deserialize(reader);
            }
            return financieel;
        }
    }
}
