/*
 * Wraps a shared SQLite licence database, held in one SerialContext instance, behind static
 * methods that read and change extension records and one stored parameter. InitializeDatabase or
 * VerifierEtatBase sets up the context, and VerifierEtatBase also migrates the schema, throwing if
 * that fails. Later calls rely on that setup. Each data method takes the same lock, and most first
 * check that the database file exists at the current data path. Exceptions are logged and turned
 * into a failure value (false, an empty string or an error-carrying result) instead of
 * propagating.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using SQLitePCL;
using Microsoft.EntityFrameworkCore;
using MyCipher.Database.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyIdentity.Server.EntityFramework;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.DTO;

namespace MyIdentity.Server.ServicePersistanceLicence;


#pragma warning disable CS1591 // Negation des commentaires manquants XML

public static partial class SQLiteLicenceHelper
{
    /// <summary>
    /// Guards every use of the shared context, and is also passed to the migration helper.
    /// </summary>
    static readonly object syncLock = new();

    /// <summary>
    /// Looked up on each call rather than held in a field.
    /// </summary>
    static SerialContext GetCurrentContext() => SerialContext.GetInstance();

    internal static void InitializeDatabase()
    {
        lock (syncLock)
        {
            // The SQLite native provider is set up before the context is created, and both run
            // under the lock so two threads cannot initialise at once.
            Batteries_V2.Init();
            SerialContext.Initialize(string.Empty);
        }
    }

    public static void VerifierEtatBase(string path = "")
    {
        var dossier = PathHelper.GetNomDossier(string.IsNullOrEmpty(path) ? SerialContext.GetDataPath() : path);

        // The folder of the base to open (the given path, else the current one) is created hidden
        // if missing, so that the database file can be created in it.
        if (!string.IsNullOrEmpty(dossier) && !DirectoryHelper.IsDossierExiste(dossier))
        {
            DirectoryHelper.CreerDossierMasqued(dossier);
        }

        // True only when the default file is already present and no explicit path was given, so
        // any explicit path passes false to the migration.
        var isBaseExistante = FileHelper.IsFichierExiste(SerialContext.GetDataPath()) && string.IsNullOrEmpty(path);

        // The data path is read again after this call because initialising with a path may change
        // it. The shared context is replaced under the lock, so no other method uses it meanwhile.
        lock (syncLock)
        {
            SerialContext.Initialize(path);
        }
        var resultat = EFMigrationDatabaseHelper.MigrerBaseDeDonnees(GetCurrentContext().Database, SerialContext.GetDataPath(), syncLock, isBaseExistante, StringTable.uc(116296790));

        // A failed migration is the one case in this class that throws instead of returning a
        // failure value.
        if (!resultat.IsOperationReussie)
        {
            throw new InterneException(resultat.MessageErreur!);
        }
    }

    internal static bool IsParameterMatch(string value)
    {
        try
        {
            lock (syncLock)
            {
                // A missing file answers false, the same as a mismatch, so callers cannot tell the
                // two apart.
                if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    return false;

                // First throws when no row has the key, and the catch then logs it and returns
                // false. The comparison is ordinal, so "abc" does not match "ABC".
                return string.Equals(GetCurrentContext().Parametres.First(p => p.Key == StringTable.uc(116315303)).Value, value, StringComparison.Ordinal);
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);

            return false;
        }
    }

    internal static string GetStoredParameterValue()
    {
        try
        {
            lock (syncLock)
            {
                // Unlike IsParameterMatch there is no file check here. A missing key or any read
                // failure ends in the catch, which gives an empty string.
                return GetCurrentContext().Parametres.First(p => p.Key == StringTable.uc(116315303)).Value;
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);

            return string.Empty;
        }
    }

    internal static RetourAvecErreur<List<ExtensionEF>> GetExtensionsByProjectName(string projectName)
    {
        try
        {
            lock (syncLock)
            {
                if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    return RetourAvecErreurHelper.CreateAvecErreur<List<ExtensionEF>>(default, Traduction.rs_BDDLicencesIntrouvable);

                // Project and options are loaded in the same query, so callers can read them after
                // the lock is released. An unknown project name yields an empty list, not an
                // error.
                return RetourAvecErreurHelper.Create(GetCurrentContext()
                                                        .Extensions.Include(x => x.Project)
                                                        .Include(x => x.ExtensionOptions)
                                                        .Where(x => x.Project.Name == projectName)
                                                        .ToList());
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);

            return new(e, true);
        }
    }

    internal static RetourAvecErreur<List<ExtensionEF>> GetExtensionsByClientId(string clientId)
    {
        try
        {
            lock (syncLock)
            {
                if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    return RetourAvecErreurHelper.CreateAvecErreur<List<ExtensionEF>>(default, Traduction.rs_BDDLicencesIntrouvable);

                // Keeps only extensions marked IsInside whose project has the given embedded
                // client id, then narrows them further with WhereHasProLicenseId before the list
                // is built.
                return RetourAvecErreurHelper.Create(ExtensionEFHelper.WhereHasProLicenseId(GetCurrentContext()
                                                     .Extensions.Include(x => x.Project)
                                                     .Include(x => x.ExtensionOptions)
                                                     .Where(x => x.Project.EmbeddedClientId == clientId && x.IsInside))
                                                     .ToList());
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);

            return new(e, true);
        }
    }

    internal static RetourAvecErreur<ExtensionEF> AddExtension(string value1, string value2, string value3, string value4, string value5, string value6)
    {
        try
        {
            lock (syncLock)
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) is false)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<ExtensionEF>(default, Traduction.rs_BDDLicencesIntrouvable);
                }

                // The entity is returned only after SaveChanges succeeds. A failing save is logged
                // and reported through the catch instead.
                var e = ExtensionEFHelper.FromDTO(value1, value2, value3, value4, value5, value6, GetCurrentContext());

                GetCurrentContext().Extensions.Add(e);

                GetCurrentContext().SaveChanges();

                return RetourAvecErreurHelper.Create(e);
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);

            return new(e, true);
        }
    }

    internal static RetourAvecErreur ImportMigratedUsers(IEnumerable<ExtensionDTO> extensions)
    {
        try
        {
            lock (syncLock)
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) is false)
                {
                    return new(false, Traduction.rs_BDDLicencesIntrouvable);
                }

                foreach (var e in extensions)
                {
                    // First throws when an id has no row, which jumps to the catch before
                    // SaveChanges, so nothing from that call is saved.
                    var i = GetCurrentContext().Extensions.Include(x => x.ExtensionOptions).First(x => x.Id == e.Id);
                    // Options are included so the helper can update them together with the tracked
                    // entity.
                    ExtensionEFHelper.FromDTO(i, e, GetCurrentContext());
                }

                // One SaveChanges writes every updated extension together.
                GetCurrentContext().SaveChanges();

                return RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);

            return new(e, true);
        }
    }

    internal static RetourAvecErreur DeleteExtensions(List<ExtensionDTO> extensions)
    {
        try
        {
            lock (syncLock)
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) is false)
                {
                    return new(false, Traduction.rs_BDDLicencesIntrouvable);
                }

                // Ids with no matching row are ignored. An empty list deletes nothing but still
                // saves and reports success.
                var ids = extensions.Select(x => x.Id);
                var i = GetCurrentContext().Extensions.Where(x => ids.Contains(x.Id)).ToList();

                // Rows are loaded first because RemoveRange needs tracked entities to delete.
                GetCurrentContext().Extensions.RemoveRange(i);

                GetCurrentContext().SaveChanges();

                return RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);

            return new(e, true);
        }
    }
}
#pragma warning restore CS1591 // Negation des commentaires manquants XML
