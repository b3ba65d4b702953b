/*
 * Abstract base for the three basis-profile variants; the KnownType and XmlInclude attributes let
 * both DataContractSerializer and XmlSerializer carry a base-typed value as its concrete subclass.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts.DataContracts
{
  [KnownType(typeof(BasisprofielenAlgemeen))]
  [KnownType(typeof(BasisprofielenPerPostcodeGebiedenDefinitie))]
  [KnownType(typeof(BasisprofielenPerComplexnummersDefinitie))]
  [XmlInclude(typeof(BasisprofielenAlgemeen))]
  [XmlInclude(typeof(BasisprofielenPerPostcodeGebiedenDefinitie))]
  [XmlInclude(typeof(BasisprofielenPerComplexnummersDefinitie))]
  [DataContract]
  public abstract class BasisprofielenDefinitie
  {
  }
}
