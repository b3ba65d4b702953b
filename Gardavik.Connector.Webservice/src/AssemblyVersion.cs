using System;
using System.Reflection;

[assembly: AssemblyVersion(AssetsEnergieVersion.ProductVersion)]

/// <summary>
/// Versions: 
///             Architecturen          : version.release.build.buglevel
///             Breaking message format: version.release.build.buglevel
///             Breaking dll interfaces: version.release.build.buglevel 
///     new version.major.release are only changed when there is an breaking Class API change!
///  
///         client version  (versionnumber too short)
///         connector version (nobuild and bugfix)
///         scriptfolderversion in database (no bugfix in scripts !)
///         fileversion                          
/// </summary>
internal static class AssetsEnergieVersion
{
    public const string AssemblyCompany = @"Calvavio Gardavik B.V.";
    public const string AssemblyCopyright = @"Calvavio Gardavik © B.V.";
    public const string AssemblyTrademark = @"";
    public const string AssemblyCulture = @"";
    
    // Version information for an assembly consists of the following four values:
    //
    //      Major Version
    //      Minor Version 
    //      Build Number
    //      Revision
    //
    private const string VersionBase = @"11.2";
    private const string VersionRevision = @"26009";
    private const string VersionBuild = "2";
    private const string VersionBugfix = "2";
   
    public const string ProductVersion = VersionBase + @"." + VersionBuild + @"." + VersionBugfix;
    /// <summary>
    /// FileVersion puts the revision third, so it reads "11.2.26009.2"; each part of the version
    /// must stay within 65535.
    /// </summary>
    public const string FileVersion = VersionBase + @"." + VersionRevision + @"." + VersionBuild;
   
}
internal static class ConnectorVersion
{
    /// <summary>
    /// SoapConnector exposes this as MajorVersion, separate from the assembly version that
    /// Get_SOAPConnectorVersion returns.
    /// </summary>
    public const int MAJORVERSION = 80;
}
