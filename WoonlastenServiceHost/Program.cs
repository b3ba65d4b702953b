using System;
using System.ServiceModel;
using System.Threading;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService;

namespace WoonlastenServiceHost
{
    /// <summary>
    /// Hosts WoonlastenService outside IIS, with the binding, validator, settings and base address
    /// of its config file, until the process is stopped.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            using (var host = new ServiceHost(typeof(WoonlastenService)))
            {
                host.Open();
                foreach (var endpoint in host.Description.Endpoints)
                {
                    Console.WriteLine("WoonlastenService listening on " + endpoint.Address);
                }
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
