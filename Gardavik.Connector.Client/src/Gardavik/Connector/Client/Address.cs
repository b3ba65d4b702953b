using System;

namespace Gardavik.Connector.Client
{

    /// <summary>
    /// Deze class is te gebruiken voor het 'openen' van een adres in ISSDRklant.dll.
    /// Er zijn 3 functies, SetAddressByAddress, SetAddressById en SetAddressByVHE.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Address
    {
        /// <summary>
        /// TCPClient stays null until the Connector wires it in Init, so calling any method on an
        /// Address built on its own throws NullReferenceException.
        /// </summary>
        public Address()
        {
            TCPClient = null;
        }
        /// <summary>
        /// Alle functies alleen benaderbaar via Do. 
        /// </summary>
        public Do Do { get; set; }
        
        public GardavikTCPclient TCPClient { get; set; }

        /// <summary>
        /// Stelt of opent een adres obv volgende parameters:
        /// vhe
        /// </summary>
        public bool SetAddressByVHE(string vhe)
        {
            // The BY line is always sent, even when vhe is null or empty, so the server is told
            // the lookup mode without a unit code.
            bool success = TCPClient.SendLine("BY=VHE");
            if (!string.IsNullOrEmpty(vhe))
            {
                success &= TCPClient.SendLine("VHE=" + vhe);
            }
            return success;
        }

        /// <summary>
        /// Stelt of opent een adres obv volgende parameters:
        /// pc,nr,ext,volgnummer
        /// </summary>
        public bool SetAddressByAddress(string pc, int nr, string ext, string volgnummer)
        {
            // Uses the non-short-circuit & so all five lines are sent even after a failure; the
            // result is true only if every send succeeded.
            return TCPClient.SendLine("BY=ADDRESS") &
                   TCPClient.SendLine("PC=" + pc) &
                   TCPClient.SendLine("NR=" + nr.ToString()) &
                   TCPClient.SendLine("EXT=" + ext) &
                   TCPClient.SendLine("VOLGNR=" + volgnummer);
        }


        /// <summary>
        /// Stelt of opent een adres obv volgende parameters:
        /// databaseId
        /// </summary>
        public bool SetAddressById(Guid databaseId)
        {
            // Uses && here, so the ID line is skipped when the BY line fails to send.
            return TCPClient.SendLine("BY=ID") 
                && TCPClient.SendLine("ID=" + databaseId.ToString());
        }


    }
}
