using System.Reflection;

[assembly: AssemblyCompany(AssetsEnergieVersion.AssemblyCompany)]
