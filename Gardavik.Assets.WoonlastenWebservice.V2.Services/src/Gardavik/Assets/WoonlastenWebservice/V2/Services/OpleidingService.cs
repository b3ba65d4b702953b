using System;
using System.Collections.Generic;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts;

namespace Gardavik.Assets.WoonlastenWebservice.V2.Services
{
    // Thread-safe singleton whose instance is constructed lazily and cannot be overwritten
    public sealed class OpleidingService
    {
        // Source: http://msdn.microsoft.com/en-us/library/ff650316.aspx
        // This implementation satisfies all of the requirements for a thread-safe singleton:
        // * It uses lazy instantiation, the instance is not created until the first request for the instance is made.
        // * It is sealed to prevent inheritors from polluting the pattern.
        // * It uses exclusive locking in a thread-safe manner.
        // * It enables lazy instantiation of the singleton instance without incurring the performance cost of exclusive locking.
        private static readonly Lazy<OpleidingService> LazyInstance = new Lazy<OpleidingService>(() => new OpleidingService());

        public static OpleidingService Instance { get { return LazyInstance.Value; } }

        /// <summary>
        /// Ids 0 to 3 are the only values ValidatieService.ValidateOpleiding accepts, since it
        /// checks them through GetOmschrijvingById.
        /// </summary>
        private readonly List<Opleiding> opleidingen;

        private OpleidingService()
        {
            opleidingen = new List<Opleiding>();
            opleidingen.Add(new Opleiding { Id = 0, Omschrijving = "Niet gedefinieerd" });
            opleidingen.Add(new Opleiding { Id = 1, Omschrijving = "Middelbare school of een lagere beroepsopleiding" });
            opleidingen.Add(new Opleiding { Id = 2, Omschrijving = "Middelbaar beroepsonderwijs" });
            opleidingen.Add(new Opleiding { Id = 3, Omschrijving = "Hoger beroepsonderwijs of universiteit" });
        }

        /// <summary>
        /// Returns the live shared list, not a copy.
        /// </summary>
        public List<Opleiding> Opleidingen { get { return opleidingen; } }

        /// <summary>
        /// Returns null for an unknown id; the validator treats null as an invalid opleiding.
        /// </summary>
        public string GetOmschrijvingById(int id)
        {
            var opleiding = opleidingen.Find(x => x.Id == id);
            return opleiding == null ? null : opleiding.Omschrijving;
        }

        /// <summary>
        /// Maps the id to the calculation engine's three levels. A null opleiding throws
        /// NullReferenceException and an id outside 0 to 3 throws.
        /// </summary>
        public static AssetsDataSupplier.Model.Opleiding convertOpleidingToDataSupplierOpleiding(Opleiding opleiding)
        {
            switch (opleiding.Id)
            {
                case 1:
                    return AssetsDataSupplier.Model.Opleiding.Laag;
                // Id 0, not defined, is treated the same as a middle education level, so an
                // unspecified profile still gets a result.
                case 0:
                case 2:
                    return AssetsDataSupplier.Model.Opleiding.Midden;
                case 3:
                    return AssetsDataSupplier.Model.Opleiding.Hoog;
                default:
                    throw new Exception(string.Format("Unable to convert Opleiding enum with id {0}",opleiding.Id));
            }
        }
    }
}
