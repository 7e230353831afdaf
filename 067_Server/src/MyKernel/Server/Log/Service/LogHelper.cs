/*
 * Maintains a per-path SQLite log database through Entity Framework Core: it migrates the
 * database, reads and writes two settings, stores detailed log rows, purges old rows and queries
 * field logs for impact analysis. Each operation opens a short-lived LogDbContext for the given
 * path. Every method except PurgeOldLogs first enters a KeyLocker keyed by that path, so
 * operations on one database are serialised. Settings are string key/value rows in Parametres,
 * with fixed defaults when a row is missing, and the DurationLog value sets how many days
 * PurgeOldLogs keeps. The settings and impact methods turn exceptions into a RetourAvecErreur,
 * while migration, log writes, purging and the model id update let exceptions propagate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using GalroVik.FW.Classe;
using MyCipher.Database.Helper;
using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.Dictionnaire;
using MyKernel.BI.BI.MyEnum;
using MyKernel.Server.Log.Entity;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;

namespace MyKernel.Server.Log.Service
{
    public static partial class LogHelper
    {
        #region Base de données

        /// <summary>
        /// One dictionary shared by every call and every database path, passed unchanged to the
        /// migration helper on each MigrateDatabase call.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> _concurrentDictionaryObject = new ConcurrentDictionary<string, object>();

        internal static void MigrateDatabase(string dataBasePath)
        {
            // The lock covers both the normal migration and the recovery in the catch block, so no
            // other locked operation on this path can open the file while it is being moved or
            // recreated.
            using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
            {
                try
                {
                    // File existence is checked before the context is created, so the migration
                    // helper is told whether the database already existed before this connection.
                    bool existeAvantConnexion = FileHelper.IsFichierExiste(LogDbContext.GetPath(dataBasePath));

                    // Connect database for the first time
                    using (var context = LogDbContext.GetDbContext(dataBasePath))
                    {
                        // An empty string is passed as the last argument. A failed migration
                        // result is turned into an exception below, so callers see it the same way
                        // as a thrown error.
                        IRetourAvecErreur retourMigration = EFMigrationDatabaseHelper.MigrerBaseDeDonnees(context.Database, LogDbContext.GetPath(dataBasePath), _concurrentDictionaryObject, existeAvantConnexion, string.Empty);
                        if (retourMigration.IsOperationReussie == false)
                        {
                            // InterneException is not a SqliteException, so it escapes the catch
                            // below and reaches the caller.
                            throw new InterneException(retourMigration.MessageErreur + " -> " + retourMigration.DetailErreur);
                        }
                    }
                }
                catch (SqliteException)
                {
                    // Récupération du chemin de la base de données
                    string databasePath = PathHelper.Combiner(new string[] { dataBasePath, FileNameLogRepositoryHelper.nameDataBase });

                    // Si la base de données existe
                    if (FileHelper.IsFichierExiste(databasePath))
                    {
                        // The backup name joins dataBasePath directly to "MyKernel_" and the
                        // unpadded year, month, day, hour and minute. For example, month 1 with
                        // day 12 and month 11 with day 2 both produce "112", and two failures in
                        // the same minute produce the same target name.
                        DateTime now = DateTime.Now;
                        // Déplacement de la base de données dans un fichier backup pour détruire l'ancienne base.
                        FileHelper.DeplacerFichier(databasePath, $"{dataBasePath}{nameof(MyKernel)}_{now.Year}{now.Month}{now.Day}{now.Hour}{now.Minute}.bakLog");

                        // After the old file is moved away, Migrate builds a fresh empty schema at
                        // the same path. If the file did not exist, the SqliteException is
                        // swallowed and nothing is recreated. An exception thrown here propagates.
                        using (var context = LogDbContext.GetDbContext(dataBasePath))
                        {
                            context.Database.Migrate();
                        }
                    }
                }
            }
        }


        #region Paramètres généraux

        /// <summary>
        /// Get the value of parameter "IsLogEndActive".
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <returns></returns>
        internal static RetourAvecErreur<bool> ReadBoolParameter(string dataBasePath)
        {
            // Read errors are caught, including a stored value that Boolean.Parse rejects, and
            // come back as an error result instead of a thrown exception.
            try
            {
                using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
                using (var context = LogDbContext.GetDbContext(dataBasePath))
                {
                    ParametreEF dbSetParametreEF = context.Parametres.FirstOrDefault(_ => _.Key == "IsLogEndActive");
                    if (dbSetParametreEF == null)
                    {
                        // A missing row means the setting was never saved, so the default true is
                        // returned.
                        return new RetourAvecErreur<bool>(true);
                    }
                    else
                    {
                        // Values are written by SetBoolParameter as "True" or "False", which
                        // Boolean.Parse accepts.
                        return new RetourAvecErreur<bool>(Boolean.Parse(dbSetParametreEF.Value));
                    }
                }
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<bool>(ex, true, "8ad7751a-d35d-4d1e-94ef-089827533a4b");
            }
        }

        /// <summary>
        /// Set the value of parameter "IsLogEndActive".
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="isActive"></param>
        /// <returns></returns>
        internal static RetourAvecErreur SetBoolParameter(string dataBasePath, bool isActive)
        {
            try
            {
                using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
                using (var context = LogDbContext.GetDbContext(dataBasePath))
                {
                    // Looks up the same key as ReadBoolParameter. Changing the key string in only
                    // one of the two methods would make reads fall back to the default.
                    ParametreEF dbSetParametreEF = context.Parametres.FirstOrDefault(_ => _.Key == "IsLogEndActive");
                    if (dbSetParametreEF == null)
                    {
                        // Upsert: the row is created only on first save, so the key stays unique
                        // as long as writes go through this method.
                        dbSetParametreEF = new ParametreEF() { Key = "IsLogEndActive" };
                        context.Parametres.Add(dbSetParametreEF);
                    }

                    // Changing a tracked entity is enough for SaveChanges to issue an UPDATE. No
                    // explicit Update call is needed.
                    dbSetParametreEF.Value = isActive.ToString();

                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(ex, true, "acfb8007-27f3-444a-8c1c-dd803fca84e0");
            }

            // Reached only when SaveChanges succeeded, because the catch returns early.
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Get the value of parameter "DurationLog".
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <returns></returns>
        internal static RetourAvecErreur<int> ReadIntParameter(string dataBasePath)
        {
            try
            {
                using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
                using (var context = LogDbContext.GetDbContext(dataBasePath))
                {
                    ParametreEF dbSetParametreEF = context.Parametres.FirstOrDefault(_ => _.Key == "DurationLog");
                    if (dbSetParametreEF == null)
                    {
                        // Default retention of 60 days when no DurationLog row exists.
                        // PurgeOldLogs uses this value as its day count.
                        return new RetourAvecErreur<int>(60);
                    }
                    else
                    {
                        // Int32.Parse failures on a stored value are caught below and returned as
                        // an error result.
                        return new RetourAvecErreur<int>(Int32.Parse(dbSetParametreEF.Value));
                    }
                }
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<int>(ex, true, "dfa2dc50-7c51-4dc1-8c8b-e19d77c4f469");
            }
        }

        /// <summary>
        /// Set the value of parameter "DurationLog".
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        internal static RetourAvecErreur SetIntParameter(string dataBasePath, int duration)
        {
            try
            {
                using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
                using (var context = LogDbContext.GetDbContext(dataBasePath))
                {
                    // Same key as ReadIntParameter. Both methods must agree on the string.
                    ParametreEF dbSetParametreEF = context.Parametres.FirstOrDefault(_ => _.Key == "DurationLog");
                    if (dbSetParametreEF == null)
                    {
                        // First save creates the row. Later saves overwrite its Value.
                        dbSetParametreEF = new ParametreEF() { Key = "DurationLog" };
                        context.Parametres.Add(dbSetParametreEF);
                    }

                    // Stored as text, because the Value column holds strings for all parameters.
                    dbSetParametreEF.Value = duration.ToString();

                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(ex, true, "860f017c-d747-43ec-adcf-f2ea26a91b66");
            }

            return RetourAvecErreur.OperationReussie;
        }

        #endregion


        /// <summary>
        /// Enregistre les logs.
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="listDetailedFieldLogsDTO"></param>
        internal static void AddDashboardLogs(string dataBasePath, List<DetailedFieldLogsDTO> listDetailedFieldLogsDTO)
        {
            // Each overload converts the whole list and inserts it with one SaveChanges, so a
            // batch is written as a single unit. Exceptions are not caught here.
            using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
            using (var context = LogDbContext.GetDbContext(dataBasePath))
            {
                // Field-audit DTOs go to DetailedFieldLogs through FieldLogMapper.
                context.DetailedFieldLogs.AddRange(FieldLogMapper.ConvertToDetailedFieldLogsEF(listDetailedFieldLogsDTO));
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Enregistre les logs.
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="listDetailedDistributionLogsDTO"></param>
        internal static void AddDashboardLogs(string dataBasePath, List<DetailedDistributionLogsDTO> listDetailedDistributionLogsDTO)
        {
            using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
            using (var context = LogDbContext.GetDbContext(dataBasePath))
            {
                // Distribution DTOs go to DetailedDistributionLogs through DetailedLogExtensions.
                context.DetailedDistributionLogs.AddRange(DetailedLogExtensions.ConvertToDetailedLogEF(listDetailedDistributionLogsDTO));
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Enregistre les logs.
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="listDetailedRapportPageLogsDTO"></param>
        internal static void AddDashboardLogs(string dataBasePath, List<DetailedDashboardLogsDTO> listDetailedRapportPageLogsDTO)
        {
            using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
            using (var context = LogDbContext.GetDbContext(dataBasePath))
            {
                // Dashboard DTOs go to DetailedDashboardLogs through DashboardLogMapper.
                context.DetailedDashboardLogs.AddRange(DashboardLogMapper.ConvertToDetailedLogEF(listDetailedRapportPageLogsDTO));
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Supprime les logs detailler antérieur à un certain nombre de jour.
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="isKeepLogEnd"></param>
        internal static void PurgeOldLogs(string dataBasePath, bool isKeepLogEnd)
        {
            // Oblige le base de données SQLite a libérer l'espace disque
            const string query = "vacuum;";
            // Each DELETE prefix is completed with the "{0};" suffix. ExecuteSqlRaw turns that
            // placeholder into a database parameter, so the cutoff date is not spliced into the
            // SQL text.
            const string detailledDistributionLogDelete = "DELETE FROM DetailedDistributionLogs WHERE DetailedDistributionLogs.DatetimeLog < ";
            const string detailledFieldLogDelete = "DELETE FROM DetailedFieldLogs WHERE DetailedFieldLogs.DatetimeLog < ";
            const string rapportPageLogDelete = "DELETE FROM DetailedDashboardLogs WHERE DetailedDashboardLogs.DatetimeLog < ";
            const string end = "{0};";

            // This method opens its context without the KeyLocker. ReadIntParameter below takes
            // the lock only for its own read.
            using (var context = LogDbContext.GetDbContext(dataBasePath))
            {
                // If the retention setting cannot be read or parsed, the deletes are skipped
                // entirely, but the vacuum step below can still run.
                var result = ReadIntParameter(dataBasePath);
                if (result.IsOperationReussie == true)
                {
                    // The cutoff is the current moment minus DurationLog days, formatted with
                    // FormatDateHeureEnregistrement. With the default 60, rows logged more than 60
                    // days before now are removed. The comparison is done on the stored
                    // DatetimeLog values against this formatted string.
                    string dateTime = DateTime.Now.AddDays(-result.Retour).ToString(FormatDateHeureEnregistrement);
                    // The three tables are purged with the same cutoff in separate statements. A
                    // failure partway leaves the earlier deletes applied.
                    context.Database.ExecuteSqlRaw(detailledDistributionLogDelete + end, dateTime);
                    context.Database.ExecuteSqlRaw(detailledFieldLogDelete + end, dateTime);
                    context.Database.ExecuteSqlRaw(rapportPageLogDelete + end, dateTime);
                }

                // VACUUM runs only when isKeepLogEnd is true, and it runs whether or not the
                // deletes ran.
                if (isKeepLogEnd == true)
                {
                    context.Database.ExecuteSqlRaw(query);
                }
            }
        }

        /// <summary>
        /// Remplace l'Id de l'ancien modèle par celui du nouveau modèle dans tous les fichiers de logs.
        /// </summary>
        /// <param name="pathDataBase"></param>
        /// <param name="oldId"></param>
        /// <param name="newId"></param>
        public static void MiseAJourIdModelAuditChamp(string pathDataBase, string oldId, string newId)
        {
            // Public, unlike the other members. It holds the same path lock as the internal
            // methods.
            using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(pathDataBase)))
            using (var context = LogDbContext.GetDbContext(pathDataBase))
            {
                // Matching rows are loaded as tracked entities and changed in memory. Only
                // DetailedFieldLogs is updated, not the distribution or dashboard tables.
                foreach (var detailledFieldLogs in context.DetailedFieldLogs.Where(_ => _.ModelId == oldId))
                {
                    detailledFieldLogs.ModelId = newId;
                }

                // One SaveChanges writes every changed ModelId together. With no matching rows it
                // writes nothing.
                context.SaveChanges();
            }
        }


        /// <summary>
        /// Récupère les informations des utilisateurs ayant eut accès au champ.
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="listImpactEtDependanceItemImpacted"></param>
        /// <returns></returns>
        internal static RetourAvecErreur AddImpactLogs(string dataBasePath, Dictionary<(string ModelId, string FieldId), List<ImpactEtDependanceItemImpacted>> listImpactEtDependanceItemImpacted)
        {
            // Fills the caller's dictionary in place and returns only a success or error status.
            try
            {
                using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
                using (var context = LogDbContext.GetDbContext(dataBasePath))
                {
                    // The window starts at midnight one calendar month before today. For example,
                    // a call in the afternoon still includes logs from exactly that day one month
                    // earlier.
                    DateTime dateLimite = DateTime.Today.AddMonths(-1);
                    // Each key is a (ModelId, FieldId) pair. Each value lists the items,
                    // dashboards or distributions, that use that field.
                    foreach (var itemImpacte in listImpactEtDependanceItemImpacted)
                    {
                        foreach (var itemImpactant in itemImpacte.Value)
                        {
                            List<DetailedFieldLogsEF> results = null;
                            // Only the two handled types query the database. For any other type,
                            // results stays null and the item gets no readers.
                            switch (itemImpactant.Type)
                            {
                                // Dashboard items are matched on field logs of execution type
                                // Distribution through DashboardId.
                                case EnumImpactEtDependanceTypeItemImpacted.TableauDeBord:
                                {
                                    // The rows are materialised with ToList before deduplication,
                                    // so the key-based Distinct runs in memory. Three rows sharing
                                    // one execution, user, company and group yield a single
                                    // reader.
                                    results = context.DetailedFieldLogs
                                        .Where(log => log.ExecutionTypeAudit == EnumTypeExecutionAudit.Distribution
                                            && log.ModelId == itemImpacte.Key.ModelId
                                            && log.FieldId == itemImpacte.Key.FieldId
                                            && itemImpactant.Identifiant == log.DashboardId
                                            && log.DatetimeLog >= dateLimite)
                                        .ToList()
                                        .Distinct(_ => (_.ExecutionGuid, _.UserName, _.CompanyName, _.GroupUser))
                                        .ToList();
                                    break;
                                }
                                // Distribution items are matched on field logs of execution type
                                // Processus through DistributionId.
                                case EnumImpactEtDependanceTypeItemImpacted.Diffusion:
                                {
                                    results = context.DetailedFieldLogs
                                        .Where(log => log.ExecutionTypeAudit == EnumTypeExecutionAudit.Processus
                                            && log.ModelId == itemImpacte.Key.ModelId
                                            && log.FieldId == itemImpacte.Key.FieldId
                                            && itemImpactant.Identifiant == log.DistributionId
                                            && log.DatetimeLog >= dateLimite)
                                        .ToList()
                                        .Distinct(_ => (_.ExecutionGuid, _.UserName, _.CompanyName, _.GroupUser))
                                        .ToList();
                                    break;
                                }
                            }

                            // Readers are appended, not replaced, so calling this twice with the
                            // same dictionary adds the same readers again.
                            if (results != null)
                            {
                                // Each reader is built from the log's login and names, with an
                                // empty string and false for the last two arguments.
                                itemImpactant.Lecteurs.AddRange(results
                                    .Select(log => new AuditUtilisateur(log.Login, log.FirstName, log.LastName, string.Empty, false))
                                    .ToList());
                            }
                        }
                    }

                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one raised partway through the loop, returns an error.
                // Readers already appended to earlier items stay in the caller's objects.
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Récupère les distributions associées aux champs impactés.
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="parametres"></param>
        /// <returns></returns>
        internal static RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailDiffusion>> GetDistributionImpactDetails(string dataBasePath, ImpactEtDependanceAnalyseDetailParametres parametres)
        {
            // Returns one entry per distribution, model, field and company group, each paired with
            // a matching distribution log when one exists.
            try
            {
                using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
                using (var context = LogDbContext.GetDbContext(dataBasePath))
                {
                    List<DetailedFieldLogsEF> logs = new List<DetailedFieldLogsEF>();
                    // Runs one query per (ModelId, FieldId) pair and combines the results in
                    // memory. An empty IdChamps gives an empty result.
                    foreach (var id in parametres.IdChamps)
                    {
                        logs.AddRange(context.DetailedFieldLogs
                            .Where(log => log.ExecutionTypeAudit == EnumTypeExecutionAudit.Processus
                                && log.ModelId == id.Item1
                                && log.FieldId == id.Item2
                                && parametres.IdsDiffusions.Any(tuple => tuple == log.DistributionId)
                                && log.DatetimeLog >= parametres.DepuisLe)
                            .ToList());
                    }

                    // Grouping by company means two companies hitting the same field in one
                    // distribution give two entries, each with its own row count.
                    var grouped = logs.GroupBy(log => (log.DistributionId, log.ModelId, log.FieldId, log.CompanyName));

                    // The group is converted to a single DTO and stored with its row count. The
                    // ExecutionGuid carried by that DTO is used to look up a distribution log
                    // below.
                    List<(DetailedFieldLogsDTO, int)> detailedFieldLogsDTOs = grouped.Select(group => (GestionConversion.ConvertToDetailedFieldLogDTO(group), group.Count())).ToList();

                    // Only distribution logs in the requested distributions whose ExecutionGuid
                    // matches one of the group DTOs are fetched.
                    List<DetailedDistributionLogsDTO> diffusionResults = context.DetailedDistributionLogs
                        .Where(log => parametres.IdsDiffusions.Any(id => id == log.DistributionId) 
                            && detailedFieldLogsDTOs.Select(tuple => tuple.Item1.ExecutionGuid).Distinct().Any(guid => guid == log.ExecutionGuid))
                        .Select(_ => DetailedLogExtensions.ToDto(_))
                        .ToList();

                    // Each group takes the first distribution log with the same ExecutionGuid, or
                    // null when none matches. The Select is deferred but reads only in-memory
                    // lists, so enumerating it after the context is disposed does not touch the
                    // database.
                    return new RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailDiffusion>>(
                        detailedFieldLogsDTOs.Select(tuple => new ImpactEtDependanceDetailDiffusion(tuple.Item1, tuple.Item2, diffusionResults.FirstOrDefault(d => d.ExecutionGuid == tuple.Item1.ExecutionGuid))));
                }
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailDiffusion>>(ex, true);
            }
        }

        /// <summary>
        /// Récupère les tableaux de bord associées aux champs impactés.
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="parametres"></param>
        /// <returns></returns>
        internal static RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailTableauDeBord>> GetDashboardImpactDetails(string dataBasePath, ImpactEtDependanceAnalyseDetailParametres parametres)
        {
            // Same pattern as the distribution details, but for field logs of execution type
            // Distribution matched on dashboard ids.
            try
            {
                using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
                using (var context = LogDbContext.GetDbContext(dataBasePath))
                {
                    List<DetailedFieldLogsEF> logs = new List<DetailedFieldLogsEF>();
                    foreach (var id in parametres.IdChamps)
                    {
                        logs.AddRange(context.DetailedFieldLogs
                            .Where(log => log.ExecutionTypeAudit == EnumTypeExecutionAudit.Distribution
                                && log.ModelId == id.Item1
                                && log.FieldId == id.Item2
                                && parametres.IdsTableauxDeBord.Any(tuple => tuple == log.DashboardId)
                                && log.DatetimeLog >= parametres.DepuisLe)
                            .ToList());
                    }

                    // Company is not part of this key, so rows from different companies on the
                    // same dashboard, distribution, model and field are merged and counted
                    // together.
                    var grouped = logs.GroupBy(log => (log.DashboardId, log.DistributionId, log.ModelId, log.FieldId));

                    // The first ToList materialises the groups and counts while the context is
                    // still open. The outer Select then runs only over that list.
                    return new RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailTableauDeBord>>(
                        grouped.Select(group => (GestionConversion.ConvertToDetailedFieldLogDTO(group), group.Count())).ToList()
                            .Select(d => new ImpactEtDependanceDetailTableauDeBord(d.Item1, d.Item2)));
                }
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailTableauDeBord>>(ex, true);
            }
        }

        /// <summary>
        /// Récupère les classeurs associées aux champs impactés.
        /// </summary>
        /// <param name="dataBasePath"></param>
        /// <param name="parametres"></param>
        /// <returns></returns>
        internal static RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailClasseur>> GetWorkbookImpactDetails(string dataBasePath, ImpactEtDependanceAnalyseDetailParametres parametres)
        {
            // Covers the software and solution execution types and applies no dashboard or
            // distribution filter, only model, field and the DepuisLe start date.
            try
            {
                using (new KeyLocker(ConcurrentDictionaryHelper.GetKeyPath(dataBasePath)))
                using (var context = LogDbContext.GetDbContext(dataBasePath))
                {
                    List<DetailedFieldLogsEF> logs = new List<DetailedFieldLogsEF>();
                    foreach (var id in parametres.IdChamps)
                    {
                        // Only the three listed execution types are read. Distribution and
                        // Processus rows are excluded here.
                        logs.AddRange(context.DetailedFieldLogs
                            .Where(log => (log.ExecutionTypeAudit == EnumTypeExecutionAudit.SoftwareSilent
                                || log.ExecutionTypeAudit == EnumTypeExecutionAudit.SolutionSilent
                                || log.ExecutionTypeAudit == EnumTypeExecutionAudit.SoftwareUser)
                                    && log.ModelId == id.Item1
                                    && log.FieldId == id.Item2
                                    && log.DatetimeLog >= parametres.DepuisLe)
                            .ToList());
                    }

                    // ExecutionGuid is part of the key, so every execution gets its own entry. The
                    // count is the number of rows logged for that field within one execution.
                    var grouped = logs.GroupBy(log => (log.ExecutionGuid, log.DashboardId, log.DistributionId, log.ModelId, log.FieldId, log.CompanyName));

                    // The user for each entry is built from the converted DTO itself, not from a
                    // separate lookup.
                    return new RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailClasseur>>(
                        grouped.Select(group => (GestionConversion.ConvertToDetailedFieldLogDTO(group), group.Count())).ToList()
                            .Select(d => new ImpactEtDependanceDetailClasseur(d.Item1, new AuditUtilisateur(d.Item1), d.Item2)));
                }
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailClasseur>>(ex, true);
            }
        }

        #endregion
    }
}
