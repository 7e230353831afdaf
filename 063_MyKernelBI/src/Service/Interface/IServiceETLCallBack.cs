using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System;
using System.ServiceModel;

namespace MyKernel.BI.Service.Interface
{
    /// <summary>
    /// These callbacks are one-way: the server does not wait for them or see client errors, so they
    /// cannot slow a job or make it fail.
    /// </summary>
    public interface IServiceETLCallBack
    {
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
    }
}
