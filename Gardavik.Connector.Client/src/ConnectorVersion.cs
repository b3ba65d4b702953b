/// <summary>
/// Locatie met de versies 
/// </summary>
internal static class ConnectorVersion
{
    /// <summary>
    /// Wijziegn waarin de major versie verschilt worden niet ondersteund
    /// </summary>
    public const int MAJORVERSION = 80;
}
