using System;
using System.Linq;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts;

namespace BetaalbaarheidsClassificatie
{
    public static class CalculationService
    {
        /// <summary>
        /// The share of the household's yearly gross income (at least 1, as ValidateProfiel counts
        /// it) that the yearly housing costs take, as a whole percentage.
        /// </summary>
        public static int GetBetaalbaarheidScore(Profiel profiel, double totaleWoonlasten)
        {
            var inkomen = profiel.Personen == null ? 1 : Math.Max(1, profiel.Personen.Sum(x => x.BrutoInkomen));
            return (int)Math.Round(100 * totaleWoonlasten / inkomen);
        }
    }
}
