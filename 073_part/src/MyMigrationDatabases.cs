using MyFile.Data.Helper;
using GalroVik.FW.Helper;

internal static class AppDataPaths
{
    /// <summary>
    /// Resolved once at type initialization, so every use in this process shares the same
    /// "myresult" folder under application data; a failure here surfaces as a type initialization
    /// error.
    /// </summary>
    private static string _path = PathHelper.Combiner(AppDataHelper.GetCheminAppData(true), "myresult");
}

internal enum StoreKind
{
    Serial = 0,
    Embedded = 1,
    UserProject = 2
}

internal enum MigrationResult
{
    /// <summary>
    /// Operation success.
    /// </summary>
    MigrationOK = 0,
    /// <summary>
    /// Operation fail during re cypher database.
    /// </summary>
    ErrorMigrationCipher = 1,
    /// <summary>
    /// Operation fail database path not exist.
    /// </summary>
    ErrorPathDatabase = 2,
    /// <summary>
    /// Codes are explicit so a stored or reported number keeps its meaning; append new outcomes
    /// rather than renumbering.
    /// </summary>
    ErrorSaveOldDatabase = 3,
    ErrorDeleteOldDatabase = 4,
    ErrorRenameDatabase = 5,
    ErrorUpdateDatabase = 6,
    ErrorUnknown = 7,
    /// <summary>
    /// Migration was already done.
    /// </summary>
    MigrationAlreadyDone = 8
}
