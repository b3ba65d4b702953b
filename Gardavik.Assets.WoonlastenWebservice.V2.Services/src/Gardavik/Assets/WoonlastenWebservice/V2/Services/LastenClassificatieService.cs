using System;
using System.Collections.Generic;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts;
using Gardavik.Assets.WoonlastenWebservice.Shared.Model;
using Gardavik.Assets.WoonlastenWebservice.Shared.Utilities;

namespace Gardavik.Assets.WoonlastenWebservice.V2.Services
{
    // Thread-safe singleton whose instance is constructed lazily and cannot be overwritten
    public sealed class LastenClassificatieService
    {
        // Source: http://msdn.microsoft.com/en-us/library/ff650316.aspx
        // This implementation satisfies all of the requirements for a thread-safe singleton:
        // * It uses lazy instantiation, the instance is not created until the first request for the instance is made.
        // * It is sealed to prevent inheritors from polluting the pattern.
        // * It uses exclusive locking in a thread-safe manner.
        // * It enables lazy instantiation of the singleton instance without incurring the performance cost of exclusive locking.
        private static readonly Lazy<LastenClassificatieService> LazyInstance = new Lazy<LastenClassificatieService>(() => new LastenClassificatieService());

        /// <summary>
        /// Every caller shares this one instance and its list.
        /// </summary>
        public static LastenClassificatieService Instance { get { return LazyInstance.Value; } }

        /// <summary>
        /// Ids are the enum values cast to int, so they stay aligned with LastenClassificatieEnum.
        /// </summary>
        private readonly List<LastenClassificatie> lastenClassificaties;

        private LastenClassificatieService()
        {
            lastenClassificaties = new List<LastenClassificatie>();
            lastenClassificaties.Add(new LastenClassificatie { Id = (int)LastenClassificatieEnum.Onbekend, Omschrijving = LastenClassificatieEnum.Onbekend.Description() });
            lastenClassificaties.Add(new LastenClassificatie { Id = (int)LastenClassificatieEnum.Energielasten, Omschrijving = LastenClassificatieEnum.Energielasten.Description() });
            lastenClassificaties.Add(new LastenClassificatie { Id = (int)LastenClassificatieEnum.Servicekosten, Omschrijving = LastenClassificatieEnum.Servicekosten.Description() });
            lastenClassificaties.Add(new LastenClassificatie { Id = (int)LastenClassificatieEnum.Woonlasten, Omschrijving = LastenClassificatieEnum.Woonlasten.Description() });
            lastenClassificaties.Add(new LastenClassificatie { Id = (int)LastenClassificatieEnum.VoldoetNietAanVereisteVanStomaweb, Omschrijving = LastenClassificatieEnum.VoldoetNietAanVereisteVanStomaweb.Description() });
        }

        /// <summary>
        /// Returns the live list, not a copy; anything a caller adds or removes changes what every
        /// later lookup sees.
        /// </summary>
        public List<LastenClassificatie> LastenClassificaties { get { return lastenClassificaties; } }

        public string GetOmschrijvingById(int id)
        {
            // Returns null for an unknown id, so callers must handle a missing description.
            var lastenClassificatie = lastenClassificaties.Find(x => x.Id == id);
            return lastenClassificatie == null ? null : lastenClassificatie.Omschrijving;
        }

        public int GetIdByOmschrijving(string omschrijving)
        {
            // Comparison ignores case via ToLower; a null omschrijving throws here. An unknown
            // text falls back to the Onbekend id rather than failing.
            var lastenClassificatie = lastenClassificaties.Find(x => x.Omschrijving.ToLower() == omschrijving.ToLower());
            return lastenClassificatie == null ? (int)LastenClassificatieEnum.Onbekend : lastenClassificatie.Id;
        }

        public LastenClassificatie GetLastenClassificatieByEnum(LastenClassificatieEnum lastenClassificatieEnum)
        {
            // Matches on the description text, not the enum value, so two enum members with the
            // same Description would resolve to the first in the list.
            var lastenClassificatie = lastenClassificaties.Find(x => x.Omschrijving.ToLower() == lastenClassificatieEnum.Description().ToLower());
            if(lastenClassificatie == null)
            {
                // Falls back to the Onbekend entry; this only returns null if that entry has been
                // removed from the shared list.
                lastenClassificatie = lastenClassificaties.Find(x => x.Omschrijving == LastenClassificatieEnum.Onbekend.Description());
            }
            return lastenClassificatie;
        }
    }
}
