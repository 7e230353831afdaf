/*
 * Applies pending Entity Framework Core migrations to a database, optionally copying the database
 * file first. MigrerBaseDeDonnees holds the caller's lock object for the whole check, backup and
 * migrate sequence, so callers sharing that object run it one at a time. Nothing is backed up or
 * migrated when no migration is pending. A failed backup stops the migration and returns the
 * backup's own result. Exceptions are caught, logged and returned wrapped in a RetourAvecErreur.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;

namespace MyCipher.Database.Helper;
public static class EFMigrationDatabaseHelper
{
    #region Public Methods

    public static IRetourAvecErreur MigrerBaseDeDonnees(DatabaseFacade database, string pathToDatabase, object lockContext, bool isNeedBackup, string folderToMigrateFile = "")
    {
        lock (lockContext)
        {
            try
            {
                var migrationsPendant = database.GetPendingMigrations();

                if (!migrationsPendant.Any())
                {
                    return RetourAvecErreur.OperationReussie;
                }

                if (isNeedBackup)
                {
                    var resFileBackup = BackupDatabase(pathToDatabase, folderToMigrateFile);
                    if (!resFileBackup.IsOperationReussie)
                    {
                        return resFileBackup;
                    }
                }

                // Migrer uniquement si tout est OK
                database.Migrate();
            }
            catch (Exception exception)
            {
                // Only this path writes to the journal; BackupDatabase returns its exception
                // without logging it.
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception);
            }
        }

        return RetourAvecErreur.OperationReussie;
    }

    #endregion

    #region Private Methods

    private static RetourAvecErreur BackupDatabase(string pathDatabase, string folderToBackup)
    {
        try
        {
            var path = pathDatabase;

            // With no folder, the copy sits next to the database. Otherwise it goes into that
            // folder under the database's parent directory, which is created if absent, and the
            // parent falls back to the bare separator when it can't be found.
            if (!folderToBackup.IsStringNullOrEmpty())
            {
                var cheminDossierParent = DirectoryHelper.GetNomCompletDossierParent(pathDatabase) ?? PathHelper.GetSeparateurDossier().ToString();
                var pathToFolderBackup = PathHelper.Combiner([cheminDossierParent, folderToBackup]);
                if (!DirectoryHelper.IsDossierExiste(pathToFolderBackup))
                {
                    DirectoryHelper.CreerDossier(pathToFolderBackup);
                }

                path = PathHelper.Combiner([pathToFolderBackup, PathHelper.GetNomFichier(pathDatabase, true)]);
            }

            FileHelper.CopierFichier(pathDatabase, PathHelper.SuffixerNomFichier(path, DateTime.UtcNow.ToString("yyyyMMddhhmm"), '-'), true);
        }
        catch (Exception exception)
        {
            return new RetourAvecErreur(exception);
        }

        return RetourAvecErreur.OperationReussie;
    }

    #endregion
}
