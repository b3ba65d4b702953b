/*
 * Holds a Deelvoorraad's ID and name; Naam starts empty rather than null, and ID starts as
 * Guid.Empty.
 */
using System;

namespace Gardavik.Connector.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Deelvoorraad
    {
        public Deelvoorraad()
        {
            Naam = string.Empty;
        }

        public Guid ID { get; set; }

        public string Naam { get; set; }
    }
}
