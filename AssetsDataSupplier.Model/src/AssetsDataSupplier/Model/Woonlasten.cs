/*
 * Two result figures, a double total and an int count, both starting at zero.
 */
namespace AssetsDataSupplier.Model
{
    public class Woonlasten
    {
        public double totaalEnergieLasten;

        public int aantalVertrekken;
    }
}
