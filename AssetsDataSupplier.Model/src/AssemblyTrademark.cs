using System.Reflection;

[assembly: AssemblyTrademark(AssetsEnergieVersion.AssemblyTrademark)]
