using System.Reflection;

[assembly: AssemblyCulture(AssetsEnergieVersion.AssemblyCulture)]
