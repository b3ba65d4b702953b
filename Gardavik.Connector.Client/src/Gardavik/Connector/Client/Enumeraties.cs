/*
 * Defines the value types that carry enumeration lists. EnumeratieItem pairs an integer code with
 * its text, and EnumeratieLijsten holds one list of such items per named category. Both are
 * structs, so assigning one copies it, but the List properties are references and the copies share
 * the same lists.
 */
using System.Collections.Generic;

namespace Gardavik.Connector.Client
{
    /// <summary>
    /// A code/text pair; as a struct, its default value has Waarde 0 and Betekenis null.
    /// </summary>
    public struct EnumeratieItem
    {
        /// <summary>
        /// Chains to this() so the auto-property backing fields are definitely assigned before the
        /// properties are set, as older C# struct rules require.
        /// </summary>
        public EnumeratieItem(int waarde, string betekenis)
            : this()
        {
            Waarde = waarde;
            Betekenis = betekenis;
        }

        /// <summary>
        /// Waarde is the integer code and Betekenis the text for it; nothing here checks that codes
        /// within one list are unique.
        /// </summary>
        public int Waarde { get; set; }
        public string Betekenis { get; set; }
    }

    /// <summary>
    /// A default instance has every list null, so each list must be assigned before items can be
    /// added or read.
    /// </summary>
    public struct EnumeratieLijsten
    {
        public List<EnumeratieItem> Constructietype { get; set; }
        public List<EnumeratieItem> Constructie_Invoer { get; set; }
        public List<EnumeratieItem> Constructie_Isolatie { get; set; }
        public List<EnumeratieItem> Constructie_Bouwperiode { get; set; }
        public List<EnumeratieItem> ConstructieLagenMateriaal { get; set; }
        public List<EnumeratieItem> Voorgedefinieerde_Gevel { get; set; }
        public List<EnumeratieItem> Voorgedefinieerde_Panelen { get; set; }
        public List<EnumeratieItem> Voorgedefinieerde_Daken { get; set; }
        public List<EnumeratieItem> Voorgedefinieerde_Vloeren { get; set; }
        public List<EnumeratieItem> Raam_Invoer { get; set; }
        public List<EnumeratieItem> Beglazing { get; set; }
        public List<EnumeratieItem> Kozijn { get; set; }
        public List<EnumeratieItem> Raam_Ruimte { get; set; }
        public List<EnumeratieItem> Rietconstructie { get; set; }
        public List<EnumeratieItem> Rietdikte { get; set; }
        public List<EnumeratieItem> Deurtype { get; set; }
        public List<EnumeratieItem> Kruipruimteventilatie { get; set; }
        public List<EnumeratieItem> Bouwdeel_Begrenzing { get; set; }
        public List<EnumeratieItem> Bouwdeel_Ligging { get; set; }
        /// <summary>
        /// Hellingshoek_15 and Hellingshoek_45 are separate lists, so an item must be looked up in
        /// the property it belongs to; the same code may mean different things in each.
        /// </summary>
        public List<EnumeratieItem> Hellingshoek_15 { get; set; }
        public List<EnumeratieItem> Hellingshoek_45 { get; set; }
        public List<EnumeratieItem> Orientatie { get; set; }
        public List<EnumeratieItem> Ventilatie_Systeem { get; set; }
        public List<EnumeratieItem> Ventilatie_WtwSysteem { get; set; }
        public List<EnumeratieItem> Ventilatie_Installatiejaar { get; set; }
        /// <summary>
        /// The Tapwater_ lists, like all the others here, are independent properties; the shared
        /// prefix only groups them by name, and the struct enforces no relation between them.
        /// </summary>
        public List<EnumeratieItem> Tapwater_AantalSystemen { get; set; }
        public List<EnumeratieItem> Tapwater_DoelSysteem { get; set; }
        public List<EnumeratieItem> Tapwater_TypeInstallatie { get; set; }
        public List<EnumeratieItem> Tapwater_TypeOpwekkerIndividueel { get; set; }
        public List<EnumeratieItem> Tapwater_TypeOpwekkerCollectief { get; set; }
        public List<EnumeratieItem> Tapwater_BijstookType { get; set; }
        public List<EnumeratieItem> Tapwater_BijstookSerie { get; set; }
        public List<EnumeratieItem> Tapwater_BijstookVoorraad { get; set; }
        public List<EnumeratieItem> Tapwater_Brandstof { get; set; }
        public List<EnumeratieItem> Tapwater_CWKlasse { get; set; }
        public List<EnumeratieItem> Tapwater_Isolatie { get; set; }
        public List<EnumeratieItem> Tapwater_Leidinglengte { get; set; }
        public List<EnumeratieItem> Tapwater_OpstelCollectief { get; set; }
        public List<EnumeratieItem> Tapwater_Zonneboiler { get; set; }
        public List<EnumeratieItem> TypePVcel { get; set; }
        /// <summary>
        /// The same holds for the Verwarming_ lists: each one is set and filled on its own.
        /// </summary>
        public List<EnumeratieItem> Verwarming_Systeem { get; set; }
        public List<EnumeratieItem> Verwarming_Opwekker_Pref { get; set; }
        public List<EnumeratieItem> Verwarming_Opwekker_NietPref { get; set; }
        public List<EnumeratieItem> Verwarming_Afgifte { get; set; }
        public List<EnumeratieItem> Verwarming_Bijstook { get; set; }
        public List<EnumeratieItem> Verwarming_BronWP { get; set; }
        public List<EnumeratieItem> Verwarming_Inblaasrichting { get; set; }
        public List<EnumeratieItem> Verwarming_Pompvermogen { get; set; }
        public List<EnumeratieItem> Verwarming_Transport { get; set; }
        public List<EnumeratieItem> Verwarming_Watertemp { get; set; }
        public List<EnumeratieItem> Verwarming_WatertempWP { get; set; }
        public List<EnumeratieItem> KoudeOpwekker { get; set; }
        /// <summary>
        /// The Woning_ lists likewise carry no link to each other; a caller combining a type with a
        /// subtype must check that combination itself.
        /// </summary>
        public List<EnumeratieItem> Woning_Type { get; set; }
        public List<EnumeratieItem> Woning_Subtype { get; set; }
        public List<EnumeratieItem> Woning_BouwType { get; set; }
        public List<EnumeratieItem> Woning_Dak { get; set; }
        public List<EnumeratieItem> Woning_Eigendom { get; set; }
        public List<EnumeratieItem> Woning_Status { get; set; }
        public List<EnumeratieItem> SVBstatus { get; set; }
        public List<EnumeratieItem> WWS_Monument { get; set; }
        public List<EnumeratieItem> WWS_Status { get; set; }
        public List<EnumeratieItem> BronVerantwoording { get; set; }
    }
}
