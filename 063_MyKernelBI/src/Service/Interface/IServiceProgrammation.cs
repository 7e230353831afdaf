/*
 * WCF contract for the scheduling service, extending Ping. It launches schedules; cancels
 * schedules, ETLs, distributions and reports; and reports the operations in progress or the detail
 * of one. Initialiser is marked IsInitiating and one-way, so it may open a session. Fermer is also
 * one-way, so callers receive no reply or fault from either call. Launch and cancel calls return
 * tasks.
 */
using MyPersistance.FW.Persistance.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System.ServiceModel;
using System.Threading.Tasks;
using MyException.FW.Classe;

namespace MyKernel.BI.Service.Interface
{
    public interface IServiceProgrammation : IServicePing
    {
        /// <summary>
        /// Permet d'initialiser le gestionnaire de programmation
        /// </summary>
        [OperationContract(IsInitiating = true, IsOneWay = true, Name = "Initialize")]
        void Initialiser(bool isAbonnerCallback);
        [OperationContract(Name = "GetVersion")]
        string GetVersion();
        [OperationContract(IsOneWay = true, Name = "Close")]
        void Fermer();
        /// <summary>
        /// The schedule travels as a binary persisted group, together with the launcher's id and
        /// name.
        /// </summary>
        [OperationContract(Name = "LaunchSchedule")]
        Task<RetourAvecErreur> LancerProgrammation(string nomProjet, GroupePersistantBinaire programmation, string launcherId, string launcherName);
        [OperationContract(Name = "IsOperationRunning")]
        RetourAvecErreur<OperationsEnCours> IsOperationsEnCours();
        [OperationContract(Name = "CancelSchedule")]
        Task<RetourAvecErreur> AnnulerProgrammation(string idProgrammation, Jeton jetonAnnulation);
        [OperationContract(Name = "CancelETL")]
        Task<RetourAvecErreur> AnnulerETL(int idEtl, Jeton jetonAnnulation);
        [OperationContract(Name = "CancelDistribution")]
        Task<RetourAvecErreur> AnnulerDiffusion(int idExpedition, string idDiffusion);
        /// <summary>
        /// Reports are cancelled by token rather than by id, with a second token for the
        /// cancellation.
        /// </summary>
        [OperationContract(Name = "CancelReport")]
        Task<RetourAvecErreur> AnnulerReport(Jeton jeton, Jeton jetonAnnulation);
        [OperationContract(Name = "DetailSchedule")]
        RetourAvecErreur<OperationsEnCours> DetailProgrammation(string idProgrammation);
        [OperationContract(Name = "DetailETL")]
        RetourAvecErreur<OperationsEnCours> DetailETL(int idETL);
        [OperationContract(Name = "DetailExpedition")]
        RetourAvecErreur<OperationsEnCours> DetailExpedition(int idExpedition);
    }
}
