using System.Reflection;

#pragma warning disable CA1707 // Identifiers should not contain underscores

[assembly: AssemblyCompany(AssetsEnergieVersion.AssemblyCompany)]
[assembly: AssemblyCopyright(AssetsEnergieVersion.AssemblyCopyright)]
[assembly: AssemblyTrademark(AssetsEnergieVersion.AssemblyTrademark)]
[assembly: AssemblyCulture(AssetsEnergieVersion.AssemblyCulture)]

[assembly: AssemblyProduct(AssetsEnergieVersion.ProductVersion)]
[assembly: AssemblyVersion(AssetsEnergieVersion.ProductVersion)]
[assembly: AssemblyFileVersion(AssetsEnergieVersion.FileVersion)]

/// <summary>
/// Constants feeding the assembly attributes above.
/// </summary>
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

  public const string ProductVersion = VersionBase + "." + VersionBuild + "." + VersionBugfix;
  /// <summary>
  /// File version is base.revision.build, here "11.2.26009.2"; every part must stay within 0 to
  /// 65535.
  /// </summary>
  public const string FileVersion = VersionBase + "." + VersionRevision + "." + VersionBuild;
}
