/*
 * Calculation input; personen starts as an empty list and opleiding defaults to Laag, the first
 * member.
 */
using System.Collections.Generic;

namespace AssetsDataSupplier.Model
{
    public class WoonlastenInvoer
    {
        public bool isPartnerAanwezig;

        public Opleiding opleiding;

        public bool isElektrischKoken;

        public List<Persoon> personen = new List<Persoon>();
    }
}
