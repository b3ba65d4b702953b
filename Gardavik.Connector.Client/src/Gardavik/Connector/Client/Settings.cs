/*
 * Sends session settings to the server as KEY=value lines over the shared TCP client: start and
 * end dates, Deelvoorraad id, connector name, inspector and inspection status. Dates are sent as
 * yyyyMMddHHmmss in the invariant culture, and any date earlier than MSSQLStartdate is raised to
 * it, the lowest value SQL Server's datetime type accepts.
 */
using System;

namespace Gardavik.Connector.Client
{
   
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Settings
    {
        private readonly DateTime MSSQLStartdate = new DateTime(1753, 1, 1, 0, 0, 0);
        private const string DateString = "yyyyMMddHHmmss";
        private const int DateLength = 14;

        internal Connector Conn { private get; set; }

        internal GardavikTCPclient TCPClient { private get; set; }

        public bool SetStartDate(DateTime date)
        {
            // The DateTime overload clamps first, then formats the date and passes it through the
            // string overload, which validates it again.
            return IsDateValid(ref date) && SetStartDate(date.ToString(DateString, System.Globalization.CultureInfo.InvariantCulture));
        }

        public bool SetStartDate(string date)
        {
            return IsDateValid(ref date) && TCPClient.SendLine("STARTDATE=" + date);
        }

        public bool SetEndDate(DateTime date)
        {
            return IsDateValid(ref date) && SetEndDate(date.ToString(DateString, System.Globalization.CultureInfo.InvariantCulture));
        }

        public bool SetEndDate(string date)
        {
            // A string shorter or longer than 14 characters returns false before anything is sent.
            return date.Length == DateLength
                && IsDateValid(ref date) && TCPClient.SendLine("ENDDATE=" + date);
        }

        public bool SetDeelvoorraad(Guid id)
        {
            return TCPClient.SendLine("VOORRAADID=" + id.ToString());
        }

        public bool SetConnectorName(string connectorName)
        {
            return TCPClient.SendLine("CONNECTORNAME=" + connectorName);
        }

        public bool SetInspecteur(string inspecteur)
        {
            return TCPClient.SendLine("INSPECTEUR=" + inspecteur);
        }

        /// <summary>
        /// The status is sent as its integer enum value, not as its name.
        /// </summary>
        public bool SetInspectiestatus(WebInspectieStatus inspectiestatus)
        {
            return TCPClient.SendLine("INSPSTATUS=" + ((int)inspectiestatus).ToString());
        }
        
        /// <summary>
        /// Accepts only exactly 14 characters that parse as yyyyMMddHHmmss. For "17000101000000"
        /// the ref string is rewritten to the MSSQLStartdate text before it is sent, while a string
        /// that does not parse returns false.
        /// </summary>
        private bool IsDateValid(ref string datum)
        {
            if (datum.Length != DateLength)
            {
                return false;
            }

            DateTime userdate;
            if (DateTime.TryParseExact(datum, DateString, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out userdate))
            {
                if (userdate < MSSQLStartdate)
                {
                    datum = MSSQLStartdate.ToString(DateString, System.Globalization.CultureInfo.InvariantCulture);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Never fails; it only raises dates earlier than MSSQLStartdate up to it.
        /// </summary>
        private bool IsDateValid(ref DateTime datum)
        {
            if (datum < MSSQLStartdate)
            {
                datum = MSSQLStartdate;
            }
            
            return true;
        }
    }
}
