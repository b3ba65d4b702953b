namespace Database_upgrade.Options
{
    /// <summary>
    /// Exit codes of the upgrade tool; 0 is success.
    /// </summary>
    public enum ExitCodes
    {
        NotEnoughRights = 1,
        ErrorExecutingScript,
        ScriptException,
        ErrorReadingVersionNumber,
        NonDocumentedError,
        OSQLFileNotFound,
        ServerDoesNotExist
    }
}
