/*
 * Reads values for the caller: the client library's own version locally, and the current ID, unit
 * group, address set and file contents through the shared TCP client. Each method returns a
 * success flag and reports failures through errorCode and message.
 */
using System;

namespace Gardavik.Connector.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Get
    {
        private GardavikTCPclient tcpClient;
        private bool logenabled;
        
        public Get()
        {
        }

        /// <summary>
        /// Write-only; setting it also copies the client's Logenabled flag, so later changes to
        /// that flag are not seen here.
        /// </summary>
        internal GardavikTCPclient TCPClient
        {
            set
            {
                tcpClient = value;
                logenabled = value.Logenabled;
            }
        }

        /// <summary>
        /// Needs no server. It returns the executing assembly's version, and on an exception it
        /// returns false with code 199 followed by the exception text.
        /// </summary>
        public bool ConnClientVersion(out string response, out int errorCode, out string message)
        {
            errorCode = 0;
            message = string.Empty;
            response = string.Empty;
            bool success;
            try
            {
                response = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                success = true;
            }
            catch (Exception ex)
            {
                Error.SetExceptionError(ex, out  success, out errorCode, out message, logenabled);
            }
            return success;
        }

        /// <summary>
        /// Reads the address set of the current address from the server.
        /// </summary>
        public bool AdresSet(out AddressSetGet adresset, out int errorCode, out string message)
        {
            return tcpClient.TryReceiveAdresset(out adresset, out errorCode, out message);
        }

        /// <summary>
        /// Huidige ID!
        /// </summary>
        public bool ID(out Guid response, out int errorCode, out string message)
        {
            // The result stays Guid.Empty unless the fetch succeeds and the text parses; a reply
            // that is not a GUID returns false, while errorCode and message keep what GetString
            // set.
            response = Guid.Empty;
            string idText;
            bool success = tcpClient.GetString(TYPE.ID, out idText, out errorCode, out message);
            return success && Guid.TryParse(idText, out response);
        }

        /// <summary>
        /// Opvragen eenheid groep, info: true->Gardavik.Units, false->Gardavik.Nobel!
        /// Kan obv het huidige adres [okt 2011]
        /// </summary>
        public bool Eenheid(out string response, out int errorCode, out string message)
        {
            return tcpClient.GetString(TYPE.Eenheid, out response, out errorCode, out message);
        }

        /// <summary>
        /// The four file getters differ only in the TYPE they request from GetFileStream.
        /// </summary>
        public bool HuidigeProjectBestandZipped(out byte[] byteArray, out int errorCode, out string message)
        {
            return tcpClient.GetFileStream(TYPE.HuidigeProjectZip, out byteArray, out errorCode, out message);
        }
        public bool BijlageBestand(out byte[] byteStream, out int errorCode, out string message)
        {
            return tcpClient.GetFileStream(TYPE.BijlageBestand, out byteStream, out errorCode, out message);
        }
        public bool CertificaatBestand(out byte[] byteStream, out int errorCode, out string message)
        {
            return tcpClient.GetFileStream(TYPE.CertificaatBestand, out byteStream, out errorCode, out message);
        }
        public bool DefinitiefLabelBestand(out byte[] byteStream, out int errorCode, out string message)
        {
            return tcpClient.GetFileStream(TYPE.DefLabelBestand, out byteStream, out errorCode, out message);
        }

    }
}
