/*
 * Lazily created singleton that loads base profiles from an XML file and converts incoming Profiel
 * objects into AssetsDataSupplier.Model inputs. Both static converters copy the partner flag and
 * one data-supplier Persoon per profile person. The WoonlastenInvoer variant also copies the
 * cooking flag and maps education through OpleidingService, which throws for any education id
 * other than 0 to 3.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts;

namespace Gardavik.Assets.WoonlastenWebservice.V2.Services
{
    /// <summary>
    /// Singleton service
    /// De singleton maakt het object eerst aan bij het eerste
    /// gebruik (to be lazy).
    /// </summary>
    public sealed class ProfielenService
    {
        private static readonly Lazy<ProfielenService> LazyInstance = new Lazy<ProfielenService>(() => new ProfielenService());

        public static ProfielenService Instance { get { return LazyInstance.Value; } }

        private ProfielenService() { }

        /// <summary>
        /// Reads the base-profiles XML file and deserializes it as T, with the same argument and
        /// file checks as NutsproductenService.ReadFinancieel.
        /// </summary>
        public T ReadBasisprofielen<T>(string bestandsnaam) where T : BasisprofielenDefinitie, new()
        {
            if (string.IsNullOrEmpty(bestandsnaam))
                throw new ArgumentException("De bestandsnaam mag niet null of leeg zijn");
            if (!File.Exists(bestandsnaam))
                throw new FileNotFoundException("Het bestand met de basisprofielen bestaat niet", bestandsnaam);

            T basisprofielen;
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StreamReader(bestandsnaam))
            {
                basisprofielen = (T)serializer.Deserialize(reader);
            }
            return basisprofielen;
        }

        /// <summary>
        /// Fills the list exposed by the new InvoerHuur with the income and birth date of each
        /// person. A null Personen list makes the foreach throw a NullReferenceException.
        /// </summary>
        public static AssetsDataSupplier.Model.InvoerHuur convertProfielToInvoerhuur(Profiel profiel)
        {
            var invoerHuur = new AssetsDataSupplier.Model.InvoerHuur();
            invoerHuur.partnerAanwezig = profiel.IsPartnerAanwezig;

            foreach (var persoon in profiel.Personen)
            {
                invoerHuur.personen.Add(new AssetsDataSupplier.Model.Persoon() { brutoInkomen = persoon.BrutoInkomen, geboortedatum = persoon.Geboortedatum });
            }

            return invoerHuur;
        }

        /// <summary>
        /// Unlike convertProfielToInvoerhuur, this also carries the cooking flag and education, and
        /// it copies persons through convertPersoonToDataSupplierPersoon.
        /// </summary>
        public static AssetsDataSupplier.Model.WoonlastenInvoer convertProfielToWoonlastenInvoer(Profiel profiel)
        {
            var woonlastenInvoer = new AssetsDataSupplier.Model.WoonlastenInvoer();
            woonlastenInvoer.isPartnerAanwezig = profiel.IsPartnerAanwezig;
            woonlastenInvoer.isElektrischKoken = profiel.IsKokenElektrisch;
            // Ids 0 and 2 both become Midden, 1 becomes Laag and 3 becomes Hoog. A null Opleiding
            // throws a NullReferenceException, and any other id throws an Exception.
            // ValidateProfiel rejects ids that OpleidingService does not list.
            woonlastenInvoer.opleiding = OpleidingService.convertOpleidingToDataSupplierOpleiding(profiel.Opleiding);

            foreach (var persoon in profiel.Personen)
            {
                woonlastenInvoer.personen.Add(convertPersoonToDataSupplierPersoon(persoon));
            }

            return woonlastenInvoer;
        }

        /// <summary>
        /// Copies only birth date and gross income. The birth-date string passes through unchanged,
        /// without the yyyyMMdd parsing that ValidatieService applies.
        /// </summary>
        private static AssetsDataSupplier.Model.Persoon convertPersoonToDataSupplierPersoon(Persoon persoon)
        {
            return new AssetsDataSupplier.Model.Persoon
            {
                geboortedatum = persoon.Geboortedatum,
                brutoInkomen = persoon.BrutoInkomen
            };
        }
    }
}
