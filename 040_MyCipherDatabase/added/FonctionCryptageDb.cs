namespace MyCipher.Database;

/// <summary>
/// Functions of the encrypted stores that their helpers import statically (057 SQLiteLicenceHelper.ProjectSessionCheck); the licence
/// store's column cipher that those helpers call, MyCryptoHelper, is keyed by the store's own password and stands
/// beside the store in 057.
/// </summary>
public static class FonctionCryptageDb
{
}
