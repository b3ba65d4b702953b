using System.Reflection;

[assembly: AssemblyCompany(AssetsEnergieVersion.AssemblyCompany)]
[assembly: AssemblyCopyright(AssetsEnergieVersion.AssemblyCopyright)]
[assembly: AssemblyTrademark(AssetsEnergieVersion.AssemblyTrademark)]
[assembly: AssemblyCulture(AssetsEnergieVersion.AssemblyCulture)]

[assembly: AssemblyVersion(AssetsEnergieVersion.ProductVersion)]
[assembly: AssemblyFileVersion(AssetsEnergieVersion.FileVersion)]

internal static class AssetsEnergieVersion
{
    public const string AssemblyCompany = "Calvavio Gardavik B.V.";
    public const string AssemblyCopyright = "Calvavio Gardavik © B.V.";
    public const string AssemblyTrademark = "";
    public const string AssemblyCulture = "";

    /// <summary>
    /// Major.Minor
    /// </summary>
    private const string VersionBase = "11.2";
    /// <summary>
    /// Datum/  yearweek / to be
    /// </summary>
    private const string VersionRevision = "26009";
    /// <summary>
    /// Aantal commits sinds de .0 in ons major.minor.build schema
    /// </summary>
    private const string VersionBuild = "2";

    /// <summary>
    /// Zelfde als build maar dan voor backport; dit is een soort mini versienummer
    /// </summary>
    private const string VersionBugfix = VersionBuild;

    /// <summary>
    /// Officiele productversie
    /// </summary>
    public const string ProductVersion = VersionBase + "." + VersionBuild + "." + VersionBugfix;

    /// <summary>
    /// Voor file versions kunnen we binnen VersionBase.x hier wat meer kwijt
    /// </summary>
    public const string FileVersion = VersionBase + "." + VersionRevision + "." + VersionBuild;
}
