/*
 * Declares the WCF service contract, with eight operations. Every operation can return a
 * Foutbericht fault in place of its response. Two operations calculate costs for an address and
 * one reads data about the dwelling. The rest return reference lists and the service version, so a
 * client can fill its profile input before it asks for costs.
 */
using System.ServiceModel;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts;
using Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.FaultContracts;
using Adres = Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts.Adres;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.ServiceContracts
{
    /// <summary>
    /// The fixed Namespace and Name set the names that clients see in the service metadata, so
    /// renaming the interface or its namespace does not change them.
    /// </summary>
    [ServiceContract(Namespace = "http://gardavik.assets.woonlastenwebservice/", Name = "WoonlastenService")]
    public interface IWoonlastenService
    {
     
        /// <summary>
        /// The implementation returns one cost profile for each configured base profile.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(Foutbericht))]
        WoonlastenResponse GetWoonlasten(Adres adres, double huur, double servicekosten, bool isZelfstandigeWoning);

        /// <summary>
        /// Same calculation as GetWoonlasten, but only for the profile the caller passes, so the
        /// response holds exactly one cost profile.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(Foutbericht))]
        WoonlastenResponse GetWoonlastenMetProfiel(Adres adres, Profiel profiel, double huur, double servicekosten, bool isZelfstandigeWoning);

        [OperationContract]
        [FaultContract(typeof(Foutbericht))]
        WoninggegevensResponse GetWoninggegevens(Adres adres);

        /// <summary>
        /// The list operations take no input and return data read from configuration or from shared
        /// services, which a client can use to build a Profiel.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(Foutbericht))]
        BasisprofielenResponse GetBasisprofielen();

        [OperationContract]
        [FaultContract(typeof(Foutbericht))]
        OpleidingenResponse GetOpleidingen();

        [OperationContract]
        [FaultContract(typeof(Foutbericht))]
        LastenClassificatiesResponse GetLastenClassificaties();

        [OperationContract]
        [FaultContract(typeof(Foutbericht))]
        StandaardNutsproductenResponse GetStandaardNutsproducten();

        [OperationContract]
        [FaultContract(typeof(Foutbericht))]
        VersionResponse GetVersion();
      
    }
}
