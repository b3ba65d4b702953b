/// <summary>
/// Versie informatie
/// </summary>
internal static class AssetsEnergieVersion {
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
    /// Yields "11.2.26009.2", which is passed to AssemblyFileVersion; unlike ProductVersion, the
    /// revision sits in the third part.
    /// </summary>
    public const string FileVersion = VersionBase + "." + VersionRevision + "." + VersionBuild;
}
