/*
 * Implements the shipment callback contract with empty bodies, so every status, start and end
 * notification received through it is accepted and ignored.
 */
using System;
using System.ServiceModel;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyMessenger.BI.Service.Interface;

namespace MyMessenger.RUI.Helper;
/// <summary>
/// Callbacks are not marshalled to the caller's synchronization context. They run on the thread
/// that delivers them, which an empty body can tolerate.
/// </summary>
[CallbackBehavior(UseSynchronizationContext = false)]
public sealed class ServiceExpeditionCallBackBouchon : IServiceExpeditionCallBack
{
    /// <summary>
    /// Progress counters, errors and the token are all ignored.
    /// </summary>
    public void CallBack_EtatExpedition(int idExpedition, string idDiffusion, EnumEtatProgression etat, int nbDiffusionTotal,
        int nbDiffusionFini, int nbDiffusionEnCours, string destinataires, string erreur, int? progression,
        string idProgrammation, Jeton jeton)
    {
    }

    public void CallBack_LancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, DateTime lancement, string nomExpedition)
    {
    }

    public void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation,Jeton jeton)
    {
    }

    public void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion)
    {
    }

    public void CallBack_DiffusionTermined(int idExpedition, string idDiffusion, EnumEtatProgression etat, string idProgrammation, Jeton jeton)
    {
    }
}
