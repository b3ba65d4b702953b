/// <summary>
/// Holds two fixed Guid values, differing only in their first group, exposed as static fields.
/// </summary>
internal static class SpecialGuids
{
    public static System.Guid RekenzoneIdAlleRekenzones
        = new System.Guid(@"00000001-0000-0000-0000-000000000000");

    public static System.Guid ProjectIdObjectenAlleDeelvoorraden
        = new System.Guid(@"00000002-0000-0000-0000-000000000000");
}
