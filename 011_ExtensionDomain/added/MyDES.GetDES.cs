using System.Security.Cryptography;

namespace Extension.Domain.Commun;

public static partial class MyDES
{
    /// <summary>
    /// Called signature only: how the DES key and vector come from the key text is hidden in the same
    /// class of 051 (GalroVik.FW.Cryptage.MyDES, behind DynamicInvoker). Returns null, so Crypter and
    /// DeCrypter fail; see README "Hidden strings left unreadable".
    /// </summary>
    private static DES GetDES(string cle) => null;
}
