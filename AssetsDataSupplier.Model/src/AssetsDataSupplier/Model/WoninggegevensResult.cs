/*
 * Pairs Woninggegevens with Notifications; both start as new instances, not null.
 */
namespace AssetsDataSupplier.Model
{
    public class WoninggegevensResult
    {
        public Notifications notifications = new Notifications();

        public Woninggegevens woninggegevens = new Woninggegevens();
    }
}
