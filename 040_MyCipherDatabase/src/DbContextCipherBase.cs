/*
 * Opens a SQLite database file through Entity Framework Core and prepares its encryption before
 * any derived context uses it. The constructor opens the context's own connection and sends the
 * password key if one is given. It then selects a cipher setting by operating system, and runs a
 * vacuum and a WAL checkpoint, in that order. OnConfiguring builds the connection string from the
 * stored path.
 */
using Microsoft.EntityFrameworkCore;
using static MyCipher.Database.Manager.Constant.ContantManager;

namespace MyCipher.Database;
public abstract partial class DbContextCipherBase : DbContext
{
    #region Private Fields

    private readonly string PathDb;

    #endregion

    #region Protected Constructors

    protected DbContextCipherBase(string path, string password)
    {
        // Must be set before Database is used on the next line, because getting the connection
        // makes EF Core call OnConfiguring, which reads PathDb.
        PathDb = path;
        var connection = Database.GetDbConnection();
        connection.ConnectionString += CONFIG.CIPHER.ENCRYPTED;
        connection.Open();

        if (!string.IsNullOrEmpty(password))
        {
            using var cmdPassword = connection.CreateCommand();
            // The key must be sent first on the opened connection, before anything reads the file;
            // an empty password skips this step. The password is sent as a quoted text, so any character may stand in it.
            cmdPassword.CommandText = $"{CONFIG.CIPHER.KEY} '{password.Replace("'", "''")}'{CONFIG.CIPHER.POST_PASSWORD}";
            cmdPassword.ExecuteNonQuery();
        }

        using var cmdCipher = connection.CreateCommand();
        // On an operating system other than Windows or Linux the value is empty, so only the
        // OVERRIDE prefix and the suffix are sent.
        string version = GalroVik.FW.Helper.SystemeExploitationHelper.SystemeExploitation switch
        {
            GalroVik.FW.MyEnum.EnumSystemeExploitation.Windows => CONFIG.CIPHER.RECORDS_SQLITE3MC_PLATFORM_INTERNAL_WIN32,
            GalroVik.FW.MyEnum.EnumSystemeExploitation.Linux => CONFIG.CIPHER.RECORDS_SQLITE3MC_PLATFORM_INTERNAL,
            _ => string.Empty,
        };

        cmdCipher.CommandText = $"{CONFIG.CIPHER.OVERRIDE} {version}{CONFIG.CIPHER.POST_PASSWORD}";
        cmdCipher.ExecuteNonQuery();

        using var cmdCleanup = connection.CreateCommand();
        cmdCleanup.CommandText = CONFIG.CIPHER.PRAGMA_VACUUM;
        cmdCleanup.ExecuteScalar();

        using var cmdWalChk = connection.CreateCommand();
        cmdWalChk.CommandText = CONFIG.CIPHER.PRAGMA_WAL_CHECKPOINT;
        cmdWalChk.ExecuteScalar();
    }

    #endregion

    #region Protected Methods

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSqlite($"{CONFIG.CIPHER.DATA_SOURCE}={PathDb}");
    }

    #endregion
}
