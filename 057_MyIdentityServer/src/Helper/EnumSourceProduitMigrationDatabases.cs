/*
 * Names three database migration sources, each pinned to an explicit integer 0 to 2.
 */
namespace MyIdentity.Server.Helper
{
    public enum EnumSourceProduitMigrationDatabases
    {
        ServerIdentity = 0,
        ServerCenter = 1,
        ServerManager = 2
    }
}
