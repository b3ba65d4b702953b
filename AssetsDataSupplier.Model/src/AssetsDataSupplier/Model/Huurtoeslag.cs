/*
 * Input and result shapes for a huurtoeslag calculation: InvoerHuur carries amounts, flags and a
 * Persoon list, and HuurtoeslagResult returns one total plus notifications.
 */
using System.Collections.Generic;

namespace AssetsDataSupplier.Model
{
    public class HuurtoeslagResult
    {
        public double totaleHuurToeslag;

        public Notifications notifications = new Notifications();
    }

    public class Persoon
    {
        /// <summary>
        /// Kept as a string, so no date format is checked here.
        /// </summary>
        public string geboortedatum;

        public double brutoInkomen;
    }

    public class InvoerHuur
    {
        public double kalehuur;

        public double servicekosten;

        public bool partnerAanwezig;

        public bool isZelfstandigeWoning;

        public bool gehandicapt;

        public bool rechtOpHuurgrensoverschrijding;

        public List<Persoon> personen = new List<Persoon>();
    }
}
