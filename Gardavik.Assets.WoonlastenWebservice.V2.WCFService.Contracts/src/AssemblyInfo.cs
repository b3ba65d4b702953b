using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

#region Assembly Attributes
[assembly: CLSCompliant(true)]
[assembly: AssemblyCompany("Calvavio Gardavik B.V.")]
[assembly: AssemblyCopyright("Copyright ©  2008-2012")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyDescription("DGS Assets Woonlasten Web Service Contracts")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyTitle("Gardavik.Assets.WoonlastenWebservice.V2.WCFService.Contracts")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyVersion(AssetsEnergieVersion.ProductVersion)]
[assembly: AssemblyFileVersion(AssetsEnergieVersion.FileVersion)]
[assembly: ComVisible(false)]
[assembly: SecurityRules(SecurityRuleSet.Level2)]
#endregion Assembly Attributes
