/*
 * Declares the entry points of the native AssetsDataSupplierCpp.dll. Every function takes the
 * request XML as a UTF-16 string and writes its XML answer into a caller-supplied StringBuilder,
 * whose capacity is given in responseBuffer. Each one returns an int.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace AssetsDataSupplier.Wrapping
{
  public static class CppWrapper
  {
    /// <summary>
    /// The DLL is resolved by the normal search on the first call; if the file cannot be loaded,
    /// that call throws DllNotFoundException.
    /// </summary>
    const string EpawSupplierDll = "AssetsDataSupplierCpp.dll";

    /// <summary>
    /// Calculate the energy result for the maatwerk fase.
    /// </summary>
    /// <param name="request">The request in xml format.</param>
    /// <param name="response">The response in xml format.</param>
    /// <param name="responseBuffer">The buffer size of the response, bare minimum is the size of the response</param>
    [DllImport(EpawSupplierDll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    public static extern int getMaatwerkEnergieVerbruik([MarshalAs(UnmanagedType.LPWStr)] string request, StringBuilder response, int responseBuffer);

    /// <summary>
    /// With CharSet.Unicode the StringBuilder is marshaled as a writable wide-character buffer. The
    /// callers in AssetsDataSupplier set its capacity equal to the responseBuffer they pass.
    /// </summary>
    [DllImport(EpawSupplierDll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    public static extern int isConnectionWithDbSuccessful([MarshalAs(UnmanagedType.LPWStr)] string request, StringBuilder response, int responseBuffer);

    [DllImport(EpawSupplierDll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    public static extern int loadEpaProjectInDb([MarshalAs(UnmanagedType.LPWStr)] string request, StringBuilder response, int responseBuffer);

    [DllImport(EpawSupplierDll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    public static extern int isObjectWithAdresInDb([MarshalAs(UnmanagedType.LPWStr)] string request, StringBuilder response, int responseBuffer);

    /// <summary>
    /// Called by AssetsDataSupplier.calculateHuurtoeslag with a request that has no connection
    /// string.
    /// </summary>
    [DllImport(EpawSupplierDll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    public static extern int calculateHuurtoeslag([MarshalAs(UnmanagedType.LPWStr)] string request, StringBuilder response, int responseBuffer);

    /// <summary>
    /// Called by AssetsDataSupplier.getWoninggegevens with a request that holds a ConnectionString
    /// element and the serialized address.
    /// </summary>
    [DllImport(EpawSupplierDll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    public static extern int getWoninggegevens([MarshalAs(UnmanagedType.LPWStr)] string request, StringBuilder response, int responseBuffer);

  }
}
