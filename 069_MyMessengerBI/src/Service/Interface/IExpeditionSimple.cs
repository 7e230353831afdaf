/*
 * Defines the operations of a sending service. It covers setup with a Jeton, preparing a numbered
 * expedition from serialized configuration groups, and adding FTP servers, OneDrive targets and
 * diffusions to that expedition. It also covers launching, pausing, resuming and cancelling
 * expeditions, testing and browsing FTP servers, analysing file contents, and closing. Results and
 * errors come back through RetourAvecErreur-style wrappers.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service;
using MyPersistance.FW.Persistance.Classe;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MyMessenger.BI.Service.Interface
{
    public interface IExpeditionSimple
    {
        void Initialiser(Jeton jeton, bool isPourExpedition);
        string GetVersion();
        IEnumerable<string> GetNomsDiffusions();
        RetourAvecErreur AbonnerEcouteur();
        void Desabonner();

        /// <summary>
        /// Returns an int wrapped in RetourAvecErreur, and the later expedition operations take an
        /// idExpedition. schedulesStartDateTime is nullable, so the call can be made without a
        /// start time.
        /// </summary>
        RetourAvecErreur<int> InitialiserExpedition(int idExpedition, EnumParallelisation parallelisation, GroupePersistantBinaire gpConfiguration,
            GroupePersistantBinaire gpInfoCompte, GroupePersistantBinaire serveurSmtpDico, GroupePersistantBinaire identifiantConnexionDico, string cheminCenter, string launcherId, string schedulesId, string schedulesName, DateTime? schedulesStartDateTime, string cheminLogErreurSecondaire, bool isAvecBOM, Jeton jeton, Guid auditGuid);
        RetourAvecErreur AjouterServeurFTP(GroupePersistantBinaire serveurFtpDico);
        RetourAvecErreur AjouterOneDrive(GroupePersistantBinaire oneDriveDico);
        /// <summary>
        /// Ajout d'une diffusion
        /// </summary>
        /// <param name="nom">le nom de la diffusion</param>
        /// <param name="diffusionDico">le dictionnaire représentant la diffusion : seules les données modifiées sont a indiquer </param>
        /// <param name="parents">la hiérarchie des parents de la diffusion</param>
        /// <param name="isSimulation">=true pour ne pas exécuter la diffusion</param>
        RetourAvecErreur AjouterDiffusion(string nom, GroupePersistantBinaire diffusionDico, List<string> parents, bool isSimulation);

        /// <summary>
        /// Pause, Reprendre and Annuler take an idDiffusion as well as the expedition id, so they
        /// address a diffusion within an expedition. All four operations are asynchronous.
        /// </summary>
        Task<RetourAvecErreur> LancerAsync(int idExpedition);
        Task<RetourAvecErreur> Pause(int idExpedition, string idDiffusion);
        Task<RetourAvecErreur> Reprendre(int idExpedition, string idDiffusion);
        Task<RetourAvecErreur> Annuler(int idExpedition, string idDiffusion);
        RetourAvecErreur<List<int>> ExpeditionIdPrecedentes();
        RetourWelcomeFTP TesterConnexionFTP(GroupePersistantBinaire serveur);
        RetourAvecErreur<List<string>> ListDirectoryFTP(GroupePersistantBinaire serveur, string cheminDossier);
        /// <summary>
        /// This is the only member that takes a CancellationToken, so only this analysis can be
        /// stopped by the caller while it runs.
        /// </summary>
        Task<RetourAvecListErreur<ScanInfoClasseur>> LancerAnalyseContenuFichier(string dossierDiffusion, GroupePersistantBinaire fichier, string identifiantLangue, bool isExport, GroupePersistantBinaire configuration, Jeton jeton, GroupePersistantBinaire identifiantConnexionDico, bool isCalculedModelesEtChampsUtilised, CancellationToken token);
        /// <summary>
        /// Unlike the analysis above, this takes the file as a plain string and runs synchronously.
        /// </summary>
        RetourAvecListErreur<int> CompterNombreGrapheAvecProblemeDiffusion(string dossierDiffusion, string fichier, string identifiantLangue, GroupePersistantBinaire configuration, Jeton jeton);
        RetourAvecErreur<OperationsEnCours> IsOperationEnCours();
        RetourAvecErreur Fermer();
    }
}
