/// <summary>
/// Soorten statussen die een Webinspectieproject op het moment na uploaden kan hebben
/// </summary>
public enum WebInspectieStatus
{
    /// <summary>
    /// Woninginspectie afgerond
    /// </summary>
    Afgerond,
    /// <summary>
    /// Cancelled after upload, the counterpart of Afgerond.
    /// </summary>
    Geannuleerd,
}
