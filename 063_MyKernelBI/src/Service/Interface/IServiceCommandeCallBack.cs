using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System;
using System.ServiceModel;

namespace MyKernel.BI.Service.Interface
{
    /// <summary>
    /// The Name values are the wire operation names, and the same names are also declared in
    /// IServiceProgrammationCallBack, so both must be kept in step.
    /// </summary>
    public interface IServiceCommandeCallBack
    {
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
    }



}
