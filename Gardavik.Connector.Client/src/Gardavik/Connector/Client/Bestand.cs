/*
 * Pairs a file's content bytes with its Bestandstype as a plain data holder.
 */
using Gardavik.Connector;
using Gardavik.Connector.Client;

namespace Gardavik.Connector.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Bestand
    {

        public Bestandstype TypeBestand { get; set; }

        public byte[] Inhoud { get; set; }
    }
}
