/*
 * Declares the WCF callbacks that a sending service uses to report back: expedition and diffusion
 * launches, state updates, and completion of diffusions and expeditions. Every operation is
 * one-way, so the service does not wait for the client to handle it. Each carries the expedition
 * id, a programmation id and a Jeton, and the Name values set the operation names exposed in the
 * contract.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System;
using System.ServiceModel;

namespace MyMessenger.BI.Service.Interface
{
    public interface IServiceExpeditionCallBack
    {
        /// <summary>
        /// progression is nullable, so a state report can arrive without a progress value. The
        /// three counters give the total, finished and running diffusion counts.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "ExpeditionStateCallback")]
        void CallBack_EtatExpedition(
            int idExpedition,
            string idDiffusion,
            EnumEtatProgression etat,
            int nbDiffusionTotal,
            int nbDiffusionFini,
            int nbDiffusionEnCours,
            string destinataires,
            string erreur,
            int? progression,
            string idProgrammation,
            Jeton jeton);

        [OperationContract(IsOneWay = true, Name = "LaunchExpeditionCallback")]
        void CallBack_LancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, DateTime lancement, string nomExpedition);

        [OperationContract(IsOneWay = true, Name = "CompletedExpeditionCallback")]
        void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation, Jeton jeton);

        [OperationContract(IsOneWay = true, Name = "LaunchDistributionCallback")]
        void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion);

        [OperationContract(IsOneWay = true, Name = "CompletedDistributionCallback")]
        void CallBack_DiffusionTermined(int idExpedition, string idDiffusion, EnumEtatProgression etat, string idProgrammation, Jeton jeton);
    }
}
