namespace MyCipher.Database.Manager.Constant;
/// <summary>
/// Texts of the commands that open the encrypted SQLite store (SQLite3 Multiple Ciphers), as
/// DbContextCipherBase puts them together: "{KEY} {password}{POST_PASSWORD}",
/// "{OVERRIDE} {version}{POST_PASSWORD}".
/// </summary>
public static class ContantManager
{
    public static class CONFIG
    {
        public static class CIPHER
        {
            public const string DATA_SOURCE = "Data Source";
            public const string ENCRYPTED = ";Mode=ReadWriteCreate";
            public const string KEY = "PRAGMA key =";
            public const string POST_PASSWORD = ";";
            public const string OVERRIDE = "PRAGMA cipher =";
            public const string RECORDS_SQLITE3MC_PLATFORM_INTERNAL_WIN32 = "chacha20";
            public const string RECORDS_SQLITE3MC_PLATFORM_INTERNAL = "chacha20";
            public const string PRAGMA_VACUUM = "VACUUM;";
            public const string PRAGMA_WAL_CHECKPOINT = "PRAGMA wal_checkpoint(TRUNCATE);";
        }
    }
}
