using System.Reflection;

[assembly: AssemblyCopyright(AssetsEnergieVersion.AssemblyCopyright)]
