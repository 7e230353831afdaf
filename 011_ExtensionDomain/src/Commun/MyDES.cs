/*
 * Symmetric string encryption with DES. Crypter appends a salt string, encrypts the UTF-8 bytes
 * and returns Base64. DeCrypter reverses each step and strips that same salt from the end. Both
 * sides must pass the same salt for the round trip to give back the input.
 */
using System.Security.Cryptography;
using System.Text;


namespace Extension.Domain.Commun;

public static partial class MyDES
{
    private const string csDefaultDESKey = "G^\"7PEcZ2H";

    private static readonly byte[] vector = "_84%,`Pom<"u8.ToArray();

    /// <summary>
    /// Both directions use the key and IV set on the instance built from the default key, so
    /// matching output depends on this one key.
    /// </summary>
    private static DES GetDES() => GetDES(csDefaultDESKey);

    public static string Crypter(string input, string sel)
    {
        byte[] buffer = Encoding.UTF8.GetBytes(input + sel);
        MemoryStream ms = new();
        DES CS = GetDES();
        CryptoStream encStream = new(
            ms,
            CS.CreateEncryptor(CS.Key, CS.IV),
            CryptoStreamMode.Write
        );
        encStream.Write(buffer, 0, buffer.Length);
        // Writes the final padded block; without it the last bytes would be missing from ms.
        encStream.FlushFinalBlock();

        byte[] encrypted = ms.ToArray();

        string retour = Convert.ToBase64String(encrypted);
        return retour;
    }

    public static string DeCrypter(this string input, string sel)
    {
        // Throws FormatException if the input is not valid Base64.
        byte[] buffer = Convert.FromBase64String(input);
        MemoryStream ms = new();
        DES CSP = GetDES();
        CryptoStream decStream = new(
            ms,
            CSP.CreateDecryptor(CSP.Key, CSP.IV),
            CryptoStreamMode.Write
        );
        decStream.Write(buffer, 0, buffer.Length);
        decStream.FlushFinalBlock();
        MemoryStream gg = ms;
        byte[] decrypted = gg.ToArray();
        string retour = Encoding.UTF8.GetString(decrypted, 0, decrypted.Length);
        // Only a trailing match is removed, so a wrong salt leaves the decrypted text unchanged.
        retour = retour.RemoveTail(sel);
        return retour;
    }

    private static string RemoveTail(this string value, string tail)
    {
        // Ordinal compare: "abcXY" with tail "XY" gives "abc", while "abcXZ" is returned as is.
        return value.EndsWith(tail, StringComparison.Ordinal) ? value[..^tail.Length] : value;
    }
}
