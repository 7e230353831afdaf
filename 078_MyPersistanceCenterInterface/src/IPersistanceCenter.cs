/*
 * Declares the operations a persistence center offers: checking the state of the store, and
 * saving, reading and deleting distributions and their versions. It also lists distributions for a
 * login, fetches a file to download, marks a distribution as read and manages favorites. Instances
 * are obtained from FabriquePersistanceCenter.Fabriquer.
 */
using System;
using System.Collections.Generic;
using MyException.FW.Classe;
using MyPersistanceCenter.Interface.Classes.DTO;

namespace MyPersistanceCenter.Interface
{
    public interface IPersistanceCenter
    {

        RetourAvecErreur VerifierEtatBase();
        RetourAvecErreur SupprimerVersionCenter(string distributionId, bool isExecution, string version, Guid? executionGuid);
        RetourAvecErreur EnregistrerDiffusionCenter(DistributionDTO distribution);
        RetourAvecErreur<DistributionDTO> GetDiffusionCenterById(string distributionId);
        RetourAvecErreur<List<VersionsHistoryCenterDTO>> GetHistoriqueVersionsCenter(string distributionId);
        RetourAvecErreur<List<DistributionExecutionDTO>> GetDistributionsByUserLogin(string login,string idUserLicence);
        RetourAvecErreur<DistributionFileDTO> GetFichierATelecharger(string distributionId, string login, int executionId);
        RetourAvecErreur SupprimerDiffusionCenter(string distributionId);
        RetourAvecErreur PasserDiffusionAsRead(string distributionId, string login);
        RetourAvecErreur<string> GetCheminDistributionCenterBe();
        /// <summary>
        /// Unlike the other members, the favorite operations return a plain value or nothing at all
        /// rather than a RetourAvecErreur wrapper.
        /// </summary>
        IEnumerable<string> GetFavoris(string login, string licenceId);
        void AjouterFavori(string elementId, string login, string licenceId);
        void SupprimerFavori(string elementId, string login, string licenceId);
    }
}
