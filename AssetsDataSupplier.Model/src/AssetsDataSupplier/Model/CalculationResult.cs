/*
 * Groups the energy figures, notifications and Woonlasten into one result, each created as a new
 * instance so callers can fill them without null checks.
 */
namespace AssetsDataSupplier.Model
{
    public class CalculationResult
    {
        public EnergyCalculationResults energieResult = new EnergyCalculationResults();

        public Notifications notifications = new Notifications();

        public Woonlasten woonlasten = new Woonlasten();
    }

    public class EnergyCalculationResults
    {
        /// <summary>
        /// Starts as false, so a result counts as not calculated until code sets it.
        /// </summary>
        public bool goedDoorgerekend;

        public double gasverbruik;

        public double elektriciteitsverbruik;

        public double geproduceerdeElektriciteit;

        public double warmteverbruik;

        public double co2Uitstoot;
    }
}
