using Microsoft.EntityFrameworkCore;
using MyCipher.Database.Helper;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyPersistanceCenter.Server.Entity;

/// <summary>
/// The Center store's reads and writes, each on its own context over the store of a MySystem
/// folder.
/// </summary>
internal static partial class UserAccessRecorder
{
    /// <summary>
    /// Name of the Center store's file in the MySystem folder.
    /// </summary>
    private const string NomFichierBase = "PersistanceCenter.db";

    private static readonly object _FilUnique = new object();

    /// <summary>
    /// Opens the store of the MySystem folder, creating and migrating it when needed. A folder that
    /// does not exist is refused.
    /// </summary>
    internal static PersistanceContext GetSqliteConnection(string cheminMySystem)
    {
        if (!DirectoryHelper.IsDossierExiste(cheminMySystem))
        {
            throw new InterneException(MyTranslation.FW.Traduction.rs_CheminMySystemInvalide);
        }

        var chemin = PathHelper.Combiner(cheminMySystem, NomFichierBase);
        var fichierExiste = FileHelper.IsFichierExiste(chemin);
        var context = new PersistanceContext(chemin);
        var retour = EFMigrationDatabaseHelper.MigrerBaseDeDonnees(context.Database, chemin, _FilUnique, fichierExiste);
        if (!retour.IsOperationReussie)
        {
            context.Dispose();
            throw new InterneException(retour.MessageErreur);
        }

        return context;
    }

    internal static RetourAvecErreur AddOrUpdate(string cheminMySystem, DistributionDTO distribution)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        var distributionEF = ChargerDistributions(context).FirstOrDefault(d => d.DistributionId == distribution.DistributionId);
        if (distributionEF == null)
        {
            distributionEF = new DistributionEF { DistributionId = distribution.DistributionId, Executions = new List<ExecutionEF>() };
            context.Distribution.Add(distributionEF);
        }

        distributionEF.Name = distribution.Name;
        distributionEF.Description = distribution.Description;

        foreach (var execution in distribution.Executions)
        {
            var executionEF = distributionEF.Executions.FirstOrDefault(e => e.ExecutionGuid == execution.ExecutionGuid);
            if (executionEF == null)
            {
                executionEF = new ExecutionEF { ExecutionGuid = execution.ExecutionGuid, Files = new List<FileEF>() };
                distributionEF.Executions.Add(executionEF);
            }

            executionEF.DateExecution = execution.DateExecution ?? DateTime.Now;
            executionEF.IsPublic = execution.IsPublic;
            executionEF.CreateurId = execution.CreateurId ?? string.Empty;

            foreach (var file in execution.Files)
            {
                var fileEF = executionEF.Files.FirstOrDefault(f => f.FileGuid == file.FileGuid);
                if (fileEF == null)
                {
                    fileEF = new FileEF { FileGuid = file.FileGuid, RecipientFiles = new List<RecipientFileEF>() };
                    executionEF.Files.Add(fileEF);
                }

                fileEF.FileName = file.FileName;
                fileEF.PathCenter = file.PathCenter ?? string.Empty;
                fileEF.Version = file.Version;
                fileEF.Description = file.Description;

                foreach (var recipient in file.RecipientFiles)
                {
                    var recipientEF = fileEF.RecipientFiles.FirstOrDefault(r => r.UserId == recipient.UserId);
                    if (recipientEF == null)
                    {
                        recipientEF = new RecipientFileEF { UserId = recipient.UserId, Downloads = new List<DownloadEF>() };
                        fileEF.RecipientFiles.Add(recipientEF);
                    }

                    recipientEF.Login = recipient.Login;
                    recipientEF.IsNew = recipient.IsNew;
                }
            }
        }

        context.SaveChanges();
        return RetourAvecErreur.OperationReussie;
    }

    internal static RetourAvecErreur<DistributionDTO> GetDiffusionCenterById(string cheminMySystem, string distributionId)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        var distributionEF = ChargerDistributions(context).AsNoTracking().FirstOrDefault(d => d.DistributionId == distributionId);
        if (distributionEF == null)
        {
            return DistributionInconnue<DistributionDTO>(distributionId);
        }

        var distribution = new DistributionDTO(distributionEF.Name, distributionEF.Description, distributionEF.DistributionId) { Id = distributionEF.Id };
        foreach (var executionEF in distributionEF.Executions)
        {
            var execution = new ExecutionDTO(executionEF.Id, executionEF.DistributionId, executionEF.DateExecution, executionEF.ExecutionGuid, executionEF.CreateurId, executionEF.IsPublic);
            foreach (var fileEF in executionEF.Files)
            {
                var file = new FileDTO(fileEF.Id, fileEF.ExecutionId, fileEF.FileGuid, fileEF.FileName, fileEF.PathCenter, fileEF.Description, fileEF.Version);
                foreach (var recipientEF in fileEF.RecipientFiles)
                {
                    var recipient = new RecipientFileDTO(recipientEF.Id, recipientEF.FileId, recipientEF.UserId, recipientEF.Login, recipientEF.IsNew);
                    recipient.Downloads.AddRange(recipientEF.Downloads.Select(d => d.ToDTO()));
                    file.RecipientFiles.Add(recipient);
                }

                execution.Files.Add(file);
            }

            distribution.Executions.Add(execution);
        }

        return distribution;
    }

    /// <summary>
    /// The versions of a distribution's files, each with the executions that delivered it, oldest
    /// first.
    /// </summary>
    internal static RetourAvecErreur<List<VersionsHistoryCenterDTO>> GetHistoriqueOfDistributionCenter(string cheminMySystem, string distributionId)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        var fichiers = context.File.AsNoTracking().Include(f => f.Execution).ThenInclude(e => e.Distribution)
            .Where(f => f.Execution.Distribution.DistributionId == distributionId).ToList();

        return fichiers.OrderBy(f => f.Execution.DateExecution).GroupBy(f => f.Version).Select(version =>
        {
            var historique = new VersionsHistoryCenterDTO(version.Key, version.First().Description);
            historique.Executions.AddRange(version.Select(f => f.Execution).Distinct()
                .Select(e => new ExecutionsHistoryCenterDTO(e.ExecutionGuid, e.DateExecution)));
            return historique;
        }).ToList();
    }

    /// <summary>
    /// Removes a version from the store, in one execution or in the whole distribution, and gives
    /// the identifiers of its files so that the caller deletes them. An execution left without
    /// files goes too.
    /// </summary>
    internal static RetourAvecErreur<List<string>> GetFichierDeLaVersionCenter(string cheminMySystem, string distributionId, bool isExecution, string version, Guid? executionGuid)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        var fichiers = context.File.Include(f => f.Execution).ThenInclude(e => e.Files)
            .Where(f => f.Execution.Distribution.DistributionId == distributionId && f.Version == version)
            .Where(f => !isExecution || f.Execution.ExecutionGuid == executionGuid).ToList();

        context.File.RemoveRange(fichiers);
        context.Execution.RemoveRange(fichiers.Select(f => f.Execution).Distinct().Where(e => e.Files.All(fichiers.Contains)));
        context.SaveChanges();

        return fichiers.Select(f => f.FileGuid).ToList();
    }

    internal static RetourAvecErreur DeleteDiffusionInBase(string cheminMySystem, string distributionId)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        var distributionEF = ChargerDistributions(context).FirstOrDefault(d => d.DistributionId == distributionId);
        if (distributionEF == null)
        {
            return DistributionInconnue<bool>(distributionId);
        }

        context.Distribution.Remove(distributionEF);
        context.SaveChanges();
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// The distributions whose files the user receives or that are public, each with those files;
    /// the user's access is recorded on the way.
    /// </summary>
    internal static RetourAvecErreur<List<DistributionExecutionDTO>> GetDistributionOfUser(string cheminMySystem, string login, string idUserLicence)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        UpdateUserCenterAccessRecord(login, idUserLicence, cheminMySystem, context, DateTime.Now);
        var favoris = GetFavoris(context, login, idUserLicence);

        var resultat = new List<DistributionExecutionDTO>();
        foreach (var distributionEF in ChargerDistributions(context).AsNoTracking().ToList())
        {
            var fichiers = distributionEF.Executions.SelectMany(e => e.Files.Select(f => (Execution: e, File: f, Recipient: f.RecipientFiles.FirstOrDefault(r => r.UserId == login))))
                .Where(x => x.Recipient != null || x.Execution.IsPublic).OrderBy(x => x.Execution.DateExecution).ToList();
            if (fichiers.Count == 0)
            {
                continue;
            }

            var distribution = new DistributionExecutionDTO(distributionEF.DistributionId, distributionEF.Name, distributionEF.Description, fichiers[^1].File.PathCenter, fichiers.Any(x => x.Execution.IsPublic))
            {
                IsFavori = favoris.Contains(distributionEF.DistributionId),
                Createurs = fichiers.Select(x => x.Execution.CreateurId).Distinct().ToList()
            };
            distribution.FileExecutionsDTO.AddRange(fichiers.Select(x => new FileExecutionDTO(x.Recipient?.IsNew ?? false, x.File.FileName, x.File.Version, x.File.Description, x.Execution.DateExecution, x.Execution.Id, x.Execution.CreateurId)));
            resultat.Add(distribution);
        }

        return resultat;
    }

    internal static RetourAvecErreur SwitchDistributionToRead(string cheminMySystem, string distributionId, string login)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        foreach (var recipient in context.RecipientFile.Where(r => r.UserId == login && r.IsNew && r.File.Execution.Distribution.DistributionId == distributionId))
        {
            recipient.IsNew = false;
        }

        context.SaveChanges();
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// The file of an execution that the user may download (a recipient of it, or the execution
    /// is public); a recipient's download is recorded.
    /// </summary>
    internal static RetourAvecErreur<FileDownloadDTO> GetExecutionFileIdForDownload(string cheminMySystem, string distributionId, string login, int executionId)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        var fichier = context.File.Include(f => f.Execution).Include(f => f.RecipientFiles)
            .Where(f => f.ExecutionId == executionId && f.Execution.Distribution.DistributionId == distributionId)
            .AsEnumerable()
            .FirstOrDefault(f => f.Execution.IsPublic || f.RecipientFiles.Any(r => r.UserId == login));
        if (fichier == null)
        {
            return DistributionInconnue<FileDownloadDTO>(distributionId);
        }

        var recipient = fichier.RecipientFiles.FirstOrDefault(r => r.UserId == login);
        if (recipient != null)
        {
            context.Download.Add(new DownloadEF { RecipientFileId = recipient.Id, DateDownload = DateTime.Now });
            context.SaveChanges();
        }

        return new FileDownloadDTO(fichier.Id, fichier.FileName, fichier.FileGuid);
    }

    internal static RetourAvecErreur<FileDTO> GetFileById(string cheminMySystem, int id)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        var fileEF = context.File.AsNoTracking().FirstOrDefault(f => f.Id == id);
        if (fileEF == null)
        {
            return new RetourAvecErreur<FileDTO>(null, false, $"File {id}");
        }

        return new FileDTO(fileEF.Id, fileEF.ExecutionId, fileEF.FileGuid, fileEF.FileName, fileEF.PathCenter, fileEF.Description, fileEF.Version);
    }

    internal static IEnumerable<string> GetFavoris(string cheminMySystem, string login, string licenceId)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        return GetFavoris(context, login, licenceId);
    }

    internal static void SaveFavoriCenter(string cheminMySystem, string elementId, string login, string licenceId)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        UpdateUserCenterAccessRecord(login, licenceId, cheminMySystem, context, DateTime.Now);
        var user = context.UserCenter.Include(u => u.Favoris).First(u => u.Login == login && u.LicenceId == licenceId);
        if (user.Favoris.All(f => f.ElementId != elementId))
        {
            user.Favoris.Add(new FavorisCenterEF { ElementId = elementId, CreateDate = DateTime.Now });
            context.SaveChanges();
        }
    }

    internal static void DeleteFavoriCenter(string cheminMySystem, string elementId, string login, string licenceId)
    {
        using var context = GetSqliteConnection(cheminMySystem);
        context.FavorisCenter.RemoveRange(context.FavorisCenter.Where(f => f.ElementId == elementId && f.User.Login == login && f.User.LicenceId == licenceId));
        context.SaveChanges();
    }

    private static List<string> GetFavoris(PersistanceContext context, string login, string licenceId)
        => context.FavorisCenter.Where(f => f.User.Login == login && f.User.LicenceId == licenceId).Select(f => f.ElementId).ToList();

    private static IQueryable<DistributionEF> ChargerDistributions(PersistanceContext context)
        => context.Distribution.Include(d => d.Executions).ThenInclude(e => e.Files).ThenInclude(f => f.RecipientFiles).ThenInclude(r => r.Downloads).AsSplitQuery();

    private static RetourAvecErreur<T> DistributionInconnue<T>(string distributionId)
        => new RetourAvecErreur<T>(default, false, $"Distribution {distributionId}");
}
