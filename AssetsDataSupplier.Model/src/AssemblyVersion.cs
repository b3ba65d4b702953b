using System.Reflection;

[assembly: AssemblyFileVersion(AssetsEnergieVersion.FileVersion)]
[assembly: AssemblyInformationalVersion(AssetsEnergieVersion.ProductVersion)]
