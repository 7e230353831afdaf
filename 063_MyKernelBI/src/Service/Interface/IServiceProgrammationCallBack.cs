using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System;
using System.ServiceModel;

namespace MyKernel.BI.Service.Interface
{
    /// <summary>
    /// The full callback set for a scheduled run. It repeats the ETL and command callbacks with the
    /// same wire names, so a change made here has to be made in the other contracts as well.
    /// </summary>
    public interface IServiceProgrammationCallBack
    {
        /// <summary>
        /// Callback indiquant qu'une programmation a été lancée
        /// </summary>
        /// <param name="idProgrammation"></param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        /// <param name="lancement"></param>
        /// <param name="nomProgrammation"></param>
        [OperationContract(IsOneWay = true, Name = "LaunchScheduleCallback")]
        void CallBack_LancerProgrammation(string idProgrammation, Jeton jeton, DateTime lancement, string nomProgrammation);
        /// <summary>
        /// Callback indiquant qu'une programmation est terminée
        /// </summary>
        /// <param name="idProgrammation"></param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        [OperationContract(IsOneWay = true, Name = "CompletedScheduleCallback")]
        void CallBack_ProgrammationTermined(string idProgrammation, Jeton jeton);
        /// <summary>
        /// Callback indiquant que l'état d'une ETL a été modifié
        /// </summary>
        /// <param name="idETL">L'id unique de l'ETL</param>
        /// <param name="programId">L'id externe de l'ETL</param>
        /// <param name="idModele">L'id du modèle dont l'état a changé</param>
        /// <param name="etat">Etat du modèle</param>
        /// <param name="nbModeleTotal">Nombre total de modèle</param>
        /// <param name="nbModeleFini">Nombre de modèle terminé</param>
        /// <param name="nbModeleEnCours">Nombre de modèle en cours</param>
        /// <param name="jeton">Le jeton permettant d'indiquer qui catch l'annulation</param>
        /// <param name="logDetailErreur">le détail d'une erreur dans le cas d'une erreur renvoyé par le serveur</param>
        [OperationContract(IsOneWay = true, Name = "ETLStateCallback")]
        void CallBack_EtatETL(int idETL, string programId, string idModele, EnumEtatProgression etat, int nbModeleTotal, int nbModeleFini, int nbModeleEnCours, Jeton jeton, string idProgrammation, LogDetailErreur? logDetailErreur);


        /// <summary>
        /// Callback indiquant que le nombre de lignes d'un modèle a été modifié
        /// </summary>
        /// <param name="idETL">L'id unique de l'ETL</param>
        /// <param name="programId">L'id externe de l'ETL</param>
        /// <param name="idModele">L'id du modèle ayant alimenté les données</param>
        /// <param name="message">message d'information sur le type de donnée modifié</param>
        /// <param name="nbAjouted">Nombre de lignes ajoutées</param>
        /// <param name="nbModified">Nombre de lignes modifiées</param>
        /// <param name="nbSupprimed">Nombre de lignes supprimées</param>
        /// <param name="nbtErreur">Nombre d'erreurs</param>
        /// <param name="nbWarning">Nombre d'avertissements</param>
        /// <param name="jeton">Le jeton permettant d'indiquer qui catch l'annulation</param>
        [OperationContract(IsOneWay = true, Name = "UpdateRecordsCountCallback")]
        void CallBack_MettreAJourNombreLigne(int idETL, string programId, string idModele, MessageRessource message, int nbAjouted, int nbModified,
            int nbSupprimed, int nbtErreur, int nbWarning, string idProgrammation, Jeton jeton);
        /// <summary>
        /// Callback permettant d'indiquer qu'un ETL a commence son execution
        /// </summary>
        /// <param name="idETL">L'id unique de l'ETL</param>
        /// <param name="programId">L'id externe de l'ETL</param>
        /// <param name="jeton">Le jeton permettant d'indiquer qui catch l'annulation</param>
        [OperationContract(IsOneWay = true, Name = "LaunchETLCallback")]
        void CallBack_LancerETL(int idETL, string programId, Jeton jeton, string idProgrammation, DateTime lancement, string nomETL);
        /// <summary>
        /// Callback permettant d'indiquer qu'un ETL est fini de s'exécuter
        /// </summary>
        /// <param name="idETL">L'id unique de l'ETL</param>
        /// <param name="programId">L'id externe de l'ETL</param>
        /// <param name="jeton">Le jeton permettant d'indiquer qui catch l'annulation</param>
        [OperationContract(IsOneWay = true, Name = "CompletedETLCallback")]
        void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl);
        /// <summary>
        /// Callback permettant d'indiquer qu'un modèle est en train de s'exécuter
        /// </summary>
        /// <param name="idETL">L'id unique de l'ETL</param>
        /// <param name="programId">L'id externe de l'ETL</param>
        /// <param name="idModele">l'id du modèle qui est en train de s'exécuter</param>
        /// <param name="jeton">Le jeton permettant d'indiquer qui catch l'annulation</param>
        [OperationContract(IsOneWay = true, Name = "LaunchModelCallback")]
        void CallBack_LancerModele(int idETL, string programId, string idModele, DateTime lancement, string idProgrammation, string nomModele, Jeton jeton);
        /// <summary>
        /// Callback permettant d'indiquer qu'un modèle est fini de s'exécuter
        /// </summary>
        /// <param name="idETL">L'id unique de l'ETL</param>
        /// <param name="programId">L'id externe de l'ETL</param>
        /// <param name="jeton">Le jeton permettant d'indiquer qui catch l'annulation</param>
        [OperationContract(IsOneWay = true, Name = "CompletedModelCallback")]
        void CallBack_ModeleTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, Jeton jeton);
        /// <summary>
        /// Callback permettant d'indiquer que la mise à jour des index d'un modèle a commencé
        /// </summary>
        /// <param name="idETL">L'id unique de l'ETL</param>
        /// <param name="programId">L'id externe de l'ETL</param>
        [OperationContract(IsOneWay = true, Name = "LaunchUpdateIndexCallback")]
        void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation);
        /// <summary>
        /// Callback permettant d'indiquer que la mise à jour des index d'un modèle est terminée
        /// </summary>
        /// <param name="idETL">L'id unique de l'ETL</param>
        /// <param name="programId">L'id externe de l'ETL</param>
        [OperationContract(IsOneWay = true, Name = "CompletedUpdateIndexCallback")]
        void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, string message, string detail);
        /// <summary>
        /// Callback indiquant qu'une exécution est en cours
        /// </summary>
        /// <param name="idExpedition">L'id unique de l'expedition (Donné au lancement)</param>
        /// <param name="etat">L'état d'avancée de l'expedition</param>
        /// <param name="nbDiffusionTotal">Le nombre total de diffusion</param>
        /// <param name="nbDiffusionFini">Le nombre de diffusion déjà terminé</param>
        /// <param name="nbDiffusionEnCours">Le nombre de diffusion en cours</param>
        /// <param name="destinataires"></param>
        /// <param name="erreur"></param>
        /// <param name="progression">Le nombre d'item envoyé pour une diffusion</param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        [OperationContract(IsOneWay = true, Name = "ExpeditionStateCallback")]
        void CallBack_EtatExpedition(int idExpedition, string idDiffusion, EnumEtatProgression etat, int nbDiffusionTotal, int nbDiffusionFini,
            int nbDiffusionEnCours, string destinataires, string erreur, int? progression, string idProgrammation, Jeton jeton);
        /// <summary>
        /// Callback indiquant qu'une expedition a été lancée
        /// </summary>
        /// <param name="idExpedition">L'id unique de l'expedition (Donné au lancement)</param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        /// <param name="nomExpedition"></param>
        /// <param name="idProgrammation"></param>
        /// <param name ="lancement"></param>
        [OperationContract(IsOneWay = true, Name = "LaunchExpeditionCallback")]
        void CallBack_LancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, DateTime lancement, string nomExpedition);
        /// <summary>
        /// Callback indiquant qu'une expedition est terminée
        /// </summary>
        /// <param name="idExpedition">L'id unique de l'expedition (Donné au lancement)</param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        [OperationContract(IsOneWay = true, Name = "CompletedExpeditionCallback")]
        void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation, Jeton jeton);
        /// <summary>
        /// Callback indiquant qu'une diffusion a été lancée
        /// </summary>
        /// <param name="idExpedition">L'id unique de l'expedition (Donné au lancement)</param>
        /// <param name="idDiffusion">L'id unique de la diffusion de l'expedition</param>
        /// <param name="lancement"></param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        /// <param name="nomDiffusion"></param>
        /// <param name="idProgrammation"></param>
        [OperationContract(IsOneWay = true, Name = "LaunchDistributionCallback")]
        void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion);
        /// <summary>
        /// Callback indiquant qu'une diffusion est terminée
        /// </summary>
        /// <param name="idExpedition">L'id unique de l'expedition (Donné au lancement)</param>
        /// <param name="idDiffusion">L'id unique de la diffusion de l'expedition</param>
        /// <param name="etat">L'état de fin de la diffusion</param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        [OperationContract(IsOneWay = true, Name = "CompletedDistributionCallback")]
        void CallBack_DiffusionTermined(int idExpedition, string idDiffusion, EnumEtatProgression etat, string idProgrammation, Jeton jeton);
        /// <summary>
        /// Callback indiquant qu'une commande a été lancée
        /// </summary>
        /// <param name="programId"></param>
        /// <param name="idProgrammation"></param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        /// <param name="lancement"></param>
        /// <param name="nomCommande"></param>
        [OperationContract(IsOneWay = true, Name = "LaunchCommandCallback")]
        void CallBack_LancerCommande(string programId, string idProgrammation, Jeton jeton, DateTime lancement, string nomCommande);
        /// <summary>
        /// Callback indiquant qu'une commande est terminée
        /// </summary>
        /// <param name="programId"></param>
        /// <param name="etat"></param>
        /// <param name="idProgrammation"></param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        [OperationContract(IsOneWay = true, Name = "CompletedCommandCallback")]
        void CallBack_CommandeTermined(string programId, EnumEtatProgression etat, string idProgrammation, Jeton jeton);
        /// <summary>
        /// Callback indiquant que la création des tableaux a été lancée
        /// </summary>
        /// <param name="lancement"></param>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        [OperationContract(IsOneWay = true, Name = "CreateReportCallback")]
        void CallBack_CreerTableau(Jeton jeton, DateTime lancement);
        /// <summary>
        /// Callback de demande d'annulation de création de tableau
        /// </summary>
        /// <param name="jeton"></param>
        [OperationContract(IsOneWay = true, Name = "ReportCreationCancellationCallback")]
        void CallBack_AnnulationCreation(Jeton jeton);
        /// <summary>
        /// Callback indiquant que la création du tableau est terminé
        /// </summary>
        /// <param name="jeton">Le jeton a partir duquel l'annulation sera controlée</param>
        [OperationContract(IsOneWay = true, Name = "EndReportCallback")]
        void CallBack_TableauTermined(Jeton jeton);
    }
}
