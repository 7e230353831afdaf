/*
 * Wraps a string key, with a factory that makes a key from a new GUID.
 */
namespace GalroVik.FW.Classe;

public sealed record CleSession(string Cle)
{
    public const string SESSION_KEY = "clesession";

    public static CleSession Creer()
    {
        return new CleSession(Guid.NewGuid().ToString());
    }
}
