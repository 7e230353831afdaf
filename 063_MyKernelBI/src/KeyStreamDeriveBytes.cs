using System;
using System.Security.Cryptography;

/// <summary>
/// La dérivation manuelle vers laquelle FallbackDeriveBytes se replie quand Rfc2898DeriveBytes échoue :
/// le flot de clé de PBKDF2 (RFC 2898, HMAC-SHA1, comme Rfc2898DeriveBytes par défaut), bloc après bloc,
/// chaque appel de GetBytes continuant le flot là où le précédent l'a laissé.
/// </summary>
internal sealed class KeyStreamDeriveBytes : DeriveBytes
{
    private readonly byte[] password;
    private readonly byte[] salt;
    private readonly int iterations;

    /// <summary>
    /// Numéro du prochain bloc à calculer (le premier est 1).
    /// </summary>
    private uint bloc;

    /// <summary>
    /// Octets du dernier bloc calculé que GetBytes n'a pas encore rendus.
    /// </summary>
    private byte[] reste = Array.Empty<byte>();

    public KeyStreamDeriveBytes(byte[] password, byte[] salt, int iterations)
    {
        this.password = password;
        this.salt = salt;
        this.iterations = iterations;
        Reset();
    }

    public override byte[] GetBytes(int bytes)
    {
        var result = new byte[bytes];
        int rendus = 0;
        while (rendus < bytes)
        {
            if (reste.Length == 0)
            {
                reste = CalculerBloc(bloc++);
            }

            int nombre = Math.Min(reste.Length, bytes - rendus);
            Array.Copy(reste, 0, result, rendus, nombre);
            reste = reste[nombre..];
            rendus += nombre;
        }

        return result;
    }

    public override void Reset()
    {
        bloc = 1;
        reste = Array.Empty<byte>();
    }

    /// <summary>
    /// T(i) = U1 xor U2 xor ... xor Uc, où U1 = HMAC(mot de passe, sel || i sur 4 octets gros-boutiste) et
    /// Uj = HMAC(mot de passe, Uj-1).
    /// </summary>
    private byte[] CalculerBloc(uint numero)
    {
        using var hmac = new HMACSHA1(password);
        var entree = new byte[salt.Length + 4];
        Array.Copy(salt, entree, salt.Length);
        entree[salt.Length] = (byte)(numero >> 24);
        entree[salt.Length + 1] = (byte)(numero >> 16);
        entree[salt.Length + 2] = (byte)(numero >> 8);
        entree[salt.Length + 3] = (byte)numero;

        byte[] u = hmac.ComputeHash(entree);
        var t = (byte[])u.Clone();
        for (int j = 1; j < iterations; j++)
        {
            u = hmac.ComputeHash(u);
            for (int k = 0; k < t.Length; k++)
            {
                t[k] ^= u[k];
            }
        }

        return t;
    }
}
