/*
 * Exposes the persistence operations of IPersistanceCenter by forwarding most calls to the static
 * UserAccessRecorder methods, passing the CheminMySystem path from the configuration. That
 * configuration, set once in the constructor, is the only state the class keeps. Most methods turn
 * any thrown exception into a failed RetourAvecErreur rather than letting it escape. The deletion
 * methods first read file GUIDs from the store and combine each one with the
 * CheminDossierDistributionCenterBe folder. They then delete each file under a LockerFichier, and
 * a whole distribution's record is removed only after its files. The favourite methods swallow
 * exceptions: a failed read yields an empty list and a failed write does nothing.
 */
using MyException.FW.Classe;
using MyException.FW.Enumeration;
using GalroVik.FW.Classe.Exception;
using GalroVik.FW.Enumeration;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Helper;
using MyPersistanceCenter.Interface;
using MyPersistanceCenter.Interface.Classes.DTO;
using System.Collections.Generic;
using System.Linq;
using MyFile.Data.Helper;

namespace MyPersistanceCenter.Server
{
    public class PersistanceCenter : IPersistanceCenter
    {
        // La configuration du MySystem
        private readonly ConfigurationMySystemLocal _configuration;

        public PersistanceCenter(ConfigurationMySystemLocal configuration)
        {
            // Every method builds its database path and file folder from this stored
            // configuration.
            _configuration = configuration;
        }

        /// <summary>
        /// Permet de vérifier que l'état de la base de données est valable
        /// </summary>
        /// <returns></returns>
        public RetourAvecErreur VerifierEtatBase()
        {
            // The check consists only of opening a SQLite connection on CheminMySystem. Success
            // means no exception was thrown, and the returned connection is not kept.
            try
            {
                // On créer le client
                UserAccessRecorder.GetSqliteConnection(_configuration.CheminMySystem);

                return RetourAvecErreur.OperationReussie;
            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <inheritdoc />
        public RetourAvecErreur EnregistrerDiffusionCenter(DistributionDTO distribution)
        {
            try
            {
                return UserAccessRecorder.AddOrUpdate(_configuration.CheminMySystem, distribution);
            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <inheritdoc />
        public RetourAvecErreur<DistributionDTO> GetDiffusionCenterById(string distributionId)
        {
            try
            {
                return UserAccessRecorder.GetDiffusionCenterById(_configuration.CheminMySystem, distributionId);
            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur<DistributionDTO>(ex, true);
            }
        }

        /// <inheritdoc />
        public RetourAvecErreur<List<VersionsHistoryCenterDTO>> GetHistoriqueVersionsCenter(string distributionId)
        {
            try
            {
                return UserAccessRecorder.GetHistoriqueOfDistributionCenter(_configuration.CheminMySystem, distributionId);
            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur<List<VersionsHistoryCenterDTO>>(ex, true);
            }
        }

        /// <inheritdoc />
        public RetourAvecErreur SupprimerVersionCenter(string distributionId, bool isExecution, string version, System.Guid? executionGuid)
        {
            try
            {
                // Suppression des fichiers liés à la version
                var retourFichiersDeLaVersion = UserAccessRecorder.GetFichierDeLaVersionCenter(_configuration.CheminMySystem, distributionId, isExecution, version, executionGuid);

                // When the lookup of the version's file GUIDs fails, its error is converted to the
                // non-generic return type and no file is touched.
                if (!retourFichiersDeLaVersion.TryGetRetour(out var fichierGuids))
                {
                    return retourFichiersDeLaVersion.ToRetourAvecErreur();
                }

                // Récupération du chemin
                var cheminFichiers = fichierGuids.Select(fileId => PathHelper.Combiner(_configuration.CheminDossierDistributionCenterBe(), fileId));

                foreach (var chemin in cheminFichiers)
                {
                    // The result of each deletion is ignored, so one failing file does not stop
                    // the others and the method still returns success. Failures are only written
                    // to the Journal by SupprimerFichier. Only files are removed here; no database
                    // row is deleted.
                    SupprimerFichier(chemin);
                }

                return RetourAvecErreur.OperationReussie;

            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Deletes one file if it exists. A missing file counts as success, so calling this twice
        /// on the same path is harmless.
        /// </summary>
        private static RetourAvecErreur SupprimerFichier(string chemin)
        {
            try
            {
                // The lock is held until the end of the try block, so both the existence check and
                // the deletion happen while it is taken.
                using var locker = new LockerFichier(chemin);
                // Si le fichier de version existe
                if (chemin.IsFichierExiste())
                {
                    // On supprime le fichier
                    chemin.SupprimerFichier();
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (System.Exception ex)
            {
                // Callers in this class ignore the returned value, so this log entry is the only
                // trace of a failed deletion.
                Journal.EcrireException(ex);

                return new RetourAvecErreur(ex, true);
            }
        }

        /// <inheritdoc />
        public RetourAvecErreur SupprimerDiffusionCenter(string distributionId)
        {
            try
            {
                var retourDistribution = UserAccessRecorder.GetDiffusionCenterById(
                    _configuration.CheminMySystem, distributionId);

                // If the distribution cannot be loaded, nothing is deleted, neither files nor the
                // database record.
                if (!retourDistribution.TryGetRetour(out var distribution))
                {
                    return retourDistribution.ToRetourAvecErreur();
                }

                // Suppression des fichiers liés à la distribution
                foreach (var fileName in distribution.Executions.SelectMany(execution => execution.Files))
                {
                    SupprimerFichier(PathHelper.Combiner(_configuration.CheminDossierDistributionCenterBe(), fileName.FileGuid));
                }

                // The database deletion runs even if some file deletions failed, and its result
                // becomes the method's result.
                return UserAccessRecorder.DeleteDiffusionInBase(_configuration.CheminMySystem, distributionId);
            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <inheritdoc />
        public RetourAvecErreur<List<DistributionExecutionDTO>> GetDistributionsByUserLogin(string login, string idUserLicence)
        {
            try
            {
                return UserAccessRecorder.GetDistributionOfUser(_configuration.CheminMySystem, login, idUserLicence);
            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur<List<DistributionExecutionDTO>>(ex, true);
            }
        }

        /// <inheritdoc />
        public RetourAvecErreur PasserDiffusionAsRead(string distributionId, string login)
        {
            try
            {
                return UserAccessRecorder.SwitchDistributionToRead(_configuration.CheminMySystem, distributionId, login);
            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <inheritdoc />
        public RetourAvecErreur<string> GetCheminDistributionCenterBe()
        {
            try
            {
                // The plain string path is returned through an implicit conversion to
                // RetourAvecErreur<string>.
                return _configuration.CheminDossierDistributionCenterBe();
            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur<string>(ex, true);
            }
        }

        /// <inheritdoc />
        public RetourAvecErreur<DistributionFileDTO> GetFichierATelecharger(string distributionId, string login, int executionId)
        {
            try
            {
                // On récupère le nom du fichier
                var retourFileDownload = UserAccessRecorder.GetExecutionFileIdForDownload(
                    _configuration.CheminMySystem, distributionId, login, executionId);

                // The first lookup resolves the execution's file for this login and execution. Its
                // failure is wrapped into the generic return type.
                if (!retourFileDownload.TryGetRetour(out var fileDownloadDto))
                {
                    return new RetourAvecErreur<DistributionFileDTO>(retourFileDownload);
                }

                // On récupère les infos du fichier
                var retourFileInfo =
                    UserAccessRecorder.GetFileById(_configuration.CheminMySystem, fileDownloadDto.Id);

                // This second lookup only confirms that the file record exists. Its value is not
                // used, and the name and GUID come from the first lookup.
                if (!retourFileInfo.IsOperationReussie)
                {
                    return new RetourAvecErreur<DistributionFileDTO>(retourFileInfo);
                }

                // A name without an extension gives an empty string instead of null, so the DTO
                // always gets a non-null extension.
                var extension = fileDownloadDto.Nom.GetExtension() ?? string.Empty;
                
                // The download path is the distribution folder combined with the file GUID, not
                // with its display name.
                return new DistributionFileDTO(fileDownloadDto.Nom, extension,
                    PathHelper.Combiner(_configuration.CheminDossierDistributionCenterBe(), fileDownloadDto.Guid));

            }
            catch (System.Exception ex)
            {
                return new RetourAvecErreur<DistributionFileDTO>(ex, true);
            }
        }

        /// <inheritdoc />
        public IEnumerable<string> GetFavoris(string login, string licenceId)
        {
            try
            {
                return UserAccessRecorder.GetFavoris(_configuration.CheminMySystem, login, licenceId);
            }
            catch (System.Exception)
            {
                // Any failure yields an empty list, so callers cannot tell an error apart from a
                // user with no favourites.
                return new List<string>();
            }
        }

        /// <inheritdoc />
        public void AjouterFavori(string elementId, string login, string licenceId)
        {
            // Exceptions are discarded, and the caller gets no signal that the favourite was not
            // saved.
            try
            {
                UserAccessRecorder.SaveFavoriCenter(_configuration.CheminMySystem, elementId, login,
                    licenceId);
            }
            catch (System.Exception)
            {
            }
        }

        /// <inheritdoc />
        public void SupprimerFavori(string elementId, string login, string licenceId)
        {
            // As with adding, a failed deletion is silently ignored.
            try
            {
                UserAccessRecorder.DeleteFavoriCenter(_configuration.CheminMySystem, elementId, login, licenceId);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
