using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;



//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//

[assembly: AssemblyCompany(AssetsEnergieVersion.AssemblyCompany)]
[assembly: AssemblyCopyright(AssetsEnergieVersion.AssemblyCopyright)]
[assembly: AssemblyTrademark(AssetsEnergieVersion.AssemblyTrademark)]
[assembly: AssemblyCulture(AssetsEnergieVersion.AssemblyCulture)]
[assembly: NeutralResourcesLanguage("nl-NL", UltimateResourceFallbackLocation.MainAssembly)]


//
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Revision
//      Build Number
//
//

[assembly: AssemblyVersion(AssetsEnergieVersion.ProductVersion)]
[assembly: AssemblyFileVersion(AssetsEnergieVersion.FileVersion)]
[assembly: AssemblyInformationalVersion(AssetsEnergieVersion.ProductVersion)]


internal static class AssetsEnergieVersion
{
    public const string AssemblyCompany = "Calvavio Gardavik B.V.";
    public const string AssemblyCopyright = "Calvavio Gardavik © B.V.";
    public const string AssemblyTrademark = "";
    public const string AssemblyCulture = "";
    private const string VersionBase = "11.2";
    private const string VersionRevision = "26009";
    private const string VersionBuild = "2";
    private const string VersionBugfix = "2";
    public const string ProductVersion = VersionBase + @"." + VersionBuild + @"." + VersionBugfix;
    public const string FileVersion = VersionBase + @"." + VersionRevision +@"."+ VersionBugfix;
}
