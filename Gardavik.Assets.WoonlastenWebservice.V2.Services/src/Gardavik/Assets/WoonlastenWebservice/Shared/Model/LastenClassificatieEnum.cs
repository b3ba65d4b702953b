using System.ComponentModel;

namespace Gardavik.Assets.WoonlastenWebservice.Shared.Model
{
    /// <summary>
    /// Cost classes; the Description is the text shown to callers.
    /// </summary>
    public enum LastenClassificatieEnum
    {
        [Description("Onbekend")]
        Onbekend,
        [Description("Energielasten")]
        Energielasten,
        [Description("Servicekosten")]
        Servicekosten,
        [Description("Woonlasten")]
        Woonlasten,
        [Description("Voldoet niet aan vereiste van Stomaweb")]
        VoldoetNietAanVereisteVanStomaweb
    }
}
