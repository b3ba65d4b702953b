using System.Diagnostics.CodeAnalysis;

[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Root class added in this file.")]

// ReSharper disable once CheckNamespace
internal static class AssetsEnergieVersion
{
    public const string AssemblyCompany = "Calvavio Gardavik B.V."; // DO NOT CHANGE! (only versions will be changed normally in this file)
    public const string AssemblyCopyright = "Calvavio Gardavik © B.V."; // DO NOT CHANGE! (only versions will be changed normally in this file)
    public const string AssemblyTrademark = ""; // DO NOT CHANGE! (only versions will be changed normally in this file)
    public const string AssemblyCulture = ""; // DO NOT CHANGE! (only versions will be changed normally in this file)

    private const string VersionBase = "11.2";
    private const string VersionRevision = "26009";
    private const string VersionBuild = "2";
    private const string VersionBugfix = "2";

    public const string ProductVersion = VersionBase + "." + VersionBuild + "." + VersionBugfix;
    /// <summary>
    /// Each part of a file version must fit in 0 to 65535, so VersionRevision has to stay within
    /// that range.
    /// </summary>
    public const string FileVersion = VersionBase + "." + VersionRevision + "." + VersionBugfix;
}
