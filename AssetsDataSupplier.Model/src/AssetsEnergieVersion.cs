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
  public const string FileVersion = VersionBase + "." + VersionRevision + "." + VersionBugfix;
}
