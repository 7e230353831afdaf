/*
 * Receives ETL progress callbacks and passes each one on to the matching static notification of
 * ControleurETL, so reports from a running ETL reach that controller. The class keeps no state of
 * its own. Each method is a single forwarding call that keeps the arguments it received.
 */
using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service.Interface;
using MyServer.RPC.ServiceETL;
using Jeton = MyKernel.BI.Classe.Jeton;

internal sealed class EtlCallBackForwarder : IServiceETLCallBack
{
    #region methods
    /// <summary>
    /// Reports an ETL's state change with its progress, line count and error count, plus an
    /// optional error detail that may be null.
    /// </summary>
    public void CallBack_EtatETL(int idEtl, string nomEtl, string nomModele, EnumEtatProgression etat, int progression, int nombreLignes, int nombreErreurs, Jeton jeton, string message, LogDetailErreur? logDetailErreur)
    {
        ControleurETL.NotifyEtlState(idEtl, nomEtl, nomModele, etat, progression, nombreLignes, nombreErreurs, jeton, message, logDetailErreur);
    }

    /// <summary>
    /// Per-model line counts are forwarded separately as read, written, rejected, ignored and
    /// total.
    /// </summary>
    public void CallBack_MettreAJourNombreLigne(int idEtl, string nomEtl, string nomModele, MessageRessource messageRessource, int nombreLignesLues, int nombreLignesEcrites, int nombreLignesRejetees, int nombreLignesIgnorees, int nombreLignesTotal, string message, Jeton jeton)
    {
        ControleurETL.NotifyModelRowCount(idEtl, nomEtl, nomModele, messageRessource, nombreLignesLues, nombreLignesEcrites, nombreLignesRejetees, nombreLignesIgnorees, nombreLignesTotal, message, jeton);
    }

    /// <summary>
    /// Start of a whole ETL: the launching user and start date go along with its token.
    /// </summary>
    public void CallBack_LancerETL(int idEtl, string nomEtl, Jeton jeton, string utilisateur, DateTime dateLancement, string message)
    {
        ControleurETL.NotifyEtlLaunched(idEtl, nomEtl, jeton, utilisateur, dateLancement, message);
    }

    public void CallBack_ETLTermined(int idEtl, string nomEtl, Jeton jeton, string message, EnumEtatProgression etat)
    {
        ControleurETL.NotifyEtlTerminated(idEtl, nomEtl, jeton, message, etat);
    }

    /// <summary>
    /// Unlike the ETL launch, this takes the date before the user, and the token last.
    /// </summary>
    public void CallBack_LancerModele(int idEtl, string nomEtl, string nomModele, DateTime dateLancement, string utilisateur, string message, Jeton jeton)
    {
        ControleurETL.NotifyModelLaunched(idEtl, nomEtl, nomModele, dateLancement, utilisateur, message, jeton);
    }

    public void CallBack_ModeleTermined(int idEtl, string nomEtl, string nomModele, EnumEtatProgression etat, string message, Jeton jeton)
    {
        ControleurETL.NotifyModelTerminated(idEtl, nomEtl, nomModele, etat, message, jeton);
    }

    /// <summary>
    /// Start of an index update for one model; no token or message is passed.
    /// </summary>
    public void CallBack_LancerMiseAJourIndex(int idEtl, string nomEtl, string nomModele, string nomIndex)
    {
        ControleurETL.NotifyIndexUpdateStarted(idEtl, nomEtl, nomModele, nomIndex);
    }

    /// <summary>
    /// The end of an index update carries its final state plus a message and details.
    /// </summary>
    public void CallBack_MiseAJourIndexTermined(int idEtl, string nomEtl, string nomModele, EnumEtatProgression etat, string nomIndex, string message, string details)
    {
        ControleurETL.NotifyIndexUpdateEnded(idEtl, nomEtl, nomModele, etat, nomIndex, message, details);
    }
    #endregion
}
