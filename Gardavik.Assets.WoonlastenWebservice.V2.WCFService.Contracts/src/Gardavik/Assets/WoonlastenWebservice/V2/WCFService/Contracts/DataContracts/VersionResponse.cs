/*
 * Response carrying two version strings, a product version and a file version, as plain text.
 */
using System.Runtime.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [DataContract]
  public class VersionResponse
  {
    [DataMember]
    public string ProductVersion { get; set; }

    [DataMember]
    public string FileVersion { get; set; }
  }
}
