/*
 * Requests lists from the server through the TCP client: Deelvoorraad entries, and address strings
 * for a given TYPE.
 */
using System.Collections.Generic;

namespace Gardavik.Connector.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class List
    {

        /// <summary>
        /// The setter is internal and the getter private, so only this assembly can attach the
        /// client and only this class reads it.
        /// </summary>
        internal GardavikTCPclient TCPClient { private get; set; }

        public bool Deelvoorraden(out System.Collections.Generic.List<Deelvoorraad> response, out int errorCode, out string message)
        {
            return TCPClient.ListDeelvoorraadList(out response, out errorCode, out message);
        }

        public bool AdressenRange(TYPE addressType, out List<string> response, out int errorCode, out string message)
        {
            return TCPClient.ListList(addressType, out response, out errorCode, out message);
        }
    }
}
