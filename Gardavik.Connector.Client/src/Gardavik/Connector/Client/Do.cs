using System;

namespace Gardavik.Connector.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Do
    {
        internal GardavikTCPclient TcpClient { get; set; }

        /// <summary>
        /// In geval van verplaatsen en kopieren kan er in het geval van geïsoleerde bouwdelen een refresh op de bouwdelen met geïsoleerde bouwdelen gedaan moeten worden. 
        /// De SSV gaat in deze gevallen namelijk uit van de rekenwaarde en degemeten waarde zit deze in een geïsoleerde constructie mag de gemeten waarde niet meegenomen worden.
        ///  Omdat dit tijdens  verplaatsen en kopieren in de SSV niet duidelijk is zal de connector dit doen. Dit geldt ook voor U waarden die uit 
        /// bouwdelen met geïsoleerde constructies gehaald kunnen worden
        /// </summary>
        public bool Move(out Guid response, out int errorCode, out string message)
        {
            // The result of every Do call comes back in response, together with errorCode and
            // message.
            return TcpClient.Do(DO.Move, out response, out errorCode, out message);
        }

        /// <summary>
        /// Deze DO functie voor een bestaand adres een nieuwe entity met het opgegeven type toe
        /// met de hele defaults waardes. NB: Het adres moet minimaal een niveau 1 hebben, anders een foutmelding
        /// </summary>
        public bool InsertEmpty(out Guid response, out int errorCode, out string message)
        {
            return TcpClient.Do(DO.InsertEmpty, out response, out errorCode, out message);
        }

        /// <summary>
        /// Unlike the other Do calls, Hide returns an int instead of a Guid.
        /// </summary>
        public bool Hide(out int response, out int errorCode, out string message)
        {
            return TcpClient.Do(DO.Hide, out response, out errorCode, out message);
        }

        /// <summary>
        /// De DO functie geeft aan of er iets gegeven adres bestaat. De functie retourneert ook id
        /// van het adres en type van dit adres. Na alle interactie met de adressen dient met behulp van
        /// DO functie MOVE ID alsnog gegeven adres gezet/geopend te worden. 
        /// </summary>
        public bool DoesExist(out Guid response, out int errorCode, out string message)
        {
            return TcpClient.Do(DO.DoesExist, out response, out errorCode, out message);
        }
    }
}
