/*
 * Flat record of Woninggegevens with public fields; opnamedatum and energielabel are plain
 * strings, so no format is enforced.
 */
namespace AssetsDataSupplier.Model
{
    public class Woninggegevens
    {
        public string vhe;

        public int bouwjaar;

        public string woningType;

        public string woningsubType;

        public double gebruiksoppervlakte;

        public double energieindex;

        public string energielabel;

        public string opnamedatum;
    }
}
