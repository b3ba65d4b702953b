using System.Reflection;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyProductAttribute("AssetsEnergie")]
[assembly: AssemblyCompanyAttribute(AssetsEnergieVersion.AssemblyCompany + " " + AssetsEnergieVersion.ProductVersion)]
[assembly: AssemblyCopyrightAttribute(AssetsEnergieVersion.AssemblyCopyright)]
[assembly: AssemblyTrademarkAttribute(AssetsEnergieVersion.AssemblyTrademark)]
[assembly: AssemblyCulture(AssetsEnergieVersion.AssemblyCulture)]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersionAttribute(AssetsEnergieVersion.ProductVersion)]
[assembly: AssemblyFileVersionAttribute(AssetsEnergieVersion.FileVersion)]
