/*
 * Sends an address set to the server through the TCP client, which must be assigned before
 * Adresset is called; isNewAddress is passed straight through.
 */
namespace Gardavik.Connector.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Set
    {
        public Set()
        {
            TCPClient = null;
        }
        /// <summary>
        /// Obv adres
        /// </summary>
        internal GardavikTCPclient TCPClient { get; set; }

        public bool Adresset(bool isNewAddress, AddressSetSet adresSet, out int errorCode, out string message)
        {
            return TCPClient.SetAdresset(isNewAddress, adresSet, out errorCode, out message);
        }



    }

}
