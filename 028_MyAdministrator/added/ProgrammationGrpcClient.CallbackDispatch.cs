using MyETL.Service.RPC.Client.Converters;
using MyIdentity.Service.Converters;
using MyKernel.BI.Service.Interface;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

internal sealed partial class ProgrammationGrpcClient
{
    /// <summary>
    /// Hands an ETL message of the schedule's stream to the matching callback; launch times arrive in UTC and go on in local time.
    /// </summary>
    private static void ReponseIdentityErreur(IServiceProgrammationCallBack callBack, CallBackResponseETL action)
    {
        switch (action.RetourCase)
        {
            case CallBackResponseETL.RetourOneofCase.EtatETL:
                callBack.CallBack_EtatETL(action.EtatETL.IdETL, action.EtatETL.ProgramId, action.EtatETL.IdModele, action.EtatETL.Etat.ToEnumEtatProgression(), action.EtatETL.NbModeleTotal, action.EtatETL.NbModeleFini, action.EtatETL.NbModeleEnCours, action.EtatETL.Jeton.ToJeton(), action.EtatETL.IdProgrammation, action.EtatETL.LogDetailErreurProto.ToLogDetailErreur());
                break;
            case CallBackResponseETL.RetourOneofCase.MettreAJourNombreLigne:
                var ligne = action.MettreAJourNombreLigne;
                callBack.CallBack_MettreAJourNombreLigne(ligne.IdETL, ligne.ProgramId, ligne.IdModele, ConverterMessageRessourceHelper.ToMessageRessource(ligne.Message), ligne.NbAjouted, ligne.NbModified, ligne.NbSupprimed, ligne.NbtErreur, ligne.NbWarning, ligne.IdProgrammation, ligne.Jeton.ToJeton());
                break;
            case CallBackResponseETL.RetourOneofCase.LancerETL:
                callBack.CallBack_LancerETL(action.LancerETL.IdETL, action.LancerETL.ProgramId, action.LancerETL.Jeton.ToJeton(), action.LancerETL.IdProgrammation, action.LancerETL.Lancement.ToDateTime().ToLocalTime(), action.LancerETL.NomETL);
                break;
            case CallBackResponseETL.RetourOneofCase.ETLTermined:
                callBack.CallBack_ETLTermined(action.ETLTermined.IdETL, action.ETLTermined.ProgramId, action.ETLTermined.Jeton.ToJeton(), action.ETLTermined.IdProgrammation, action.ETLTermined.EtatProgressionEtl.ToEnumEtatProgression());
                break;
            case CallBackResponseETL.RetourOneofCase.LancerModele:
                callBack.CallBack_LancerModele(action.LancerModele.IdETL, action.LancerModele.ProgramId, action.LancerModele.IdModele, action.LancerModele.Lancement.ToDateTime().ToLocalTime(), action.LancerModele.IdProgrammation, action.LancerModele.NomModele, action.LancerModele.Jeton.ToJeton());
                break;
            case CallBackResponseETL.RetourOneofCase.ModeleTermined:
                callBack.CallBack_ModeleTermined(action.ModeleTermined.IdETL, action.ModeleTermined.ProgramId, action.ModeleTermined.IdModele, action.ModeleTermined.Etat.ToEnumEtatProgression(), action.ModeleTermined.IdProgrammation, action.ModeleTermined.Jeton.ToJeton());
                break;
            case CallBackResponseETL.RetourOneofCase.LancerMiseAJourIndex:
                callBack.CallBack_LancerMiseAJourIndex(action.LancerMiseAJourIndex.IdETL, action.LancerMiseAJourIndex.ProgramId, action.LancerMiseAJourIndex.IdModele, action.LancerMiseAJourIndex.IdProgrammation);
                break;
            case CallBackResponseETL.RetourOneofCase.MiseAJourIndexTermined:
                callBack.CallBack_MiseAJourIndexTermined(action.MiseAJourIndexTermined.IdETL, action.MiseAJourIndexTermined.ProgramId, action.MiseAJourIndexTermined.IdModele, action.MiseAJourIndexTermined.Etat.ToEnumEtatProgression(), action.MiseAJourIndexTermined.IdProgrammation, action.MiseAJourIndexTermined.Message, action.MiseAJourIndexTermined.Detail);
                break;
        }
    }

    /// <summary>
    /// Hands a sending message of the schedule's stream to the matching callback; start times go on in local time.
    /// </summary>
    private static void ReponseIdentityErreur(IServiceProgrammationCallBack callBack, CallBackResponseExpedition response)
    {
        switch (response.RetourCase)
        {
            case CallBackResponseExpedition.RetourOneofCase.EtatExpedition:
                var etat = response.EtatExpedition;
                callBack.CallBack_EtatExpedition(etat.IdExpedition, etat.IdDiffusion, etat.Etat.ToEnumEtatProgression(), etat.NbDiffusionTotal, etat.NbDiffusionFini, etat.NbDiffusionEnCours, etat.Destinataires, etat.Erreur, etat.Progression, etat.IdProgrammation, etat.Jeton.ToJeton());
                break;
            case CallBackResponseExpedition.RetourOneofCase.LancerExpedition:
                callBack.CallBack_LancerExpedition(response.LancerExpedition.IdExpedition, response.LancerExpedition.IdProgrammation, response.LancerExpedition.Jeton.ToJeton(), response.LancerExpedition.Lancement.ToDateTime().ToLocalTime(), response.LancerExpedition.NomExpedition);
                break;
            case CallBackResponseExpedition.RetourOneofCase.ExpeditionTermined:
                callBack.CallBack_ExpeditionTermined(response.ExpeditionTermined.IdExpedition, response.ExpeditionTermined.IdProgrammation, response.ExpeditionTermined.Jeton.ToJeton());
                break;
            case CallBackResponseExpedition.RetourOneofCase.LancerDiffusion:
                callBack.CallBack_LancerDiffusion(response.LancerDiffusion.IdExpedition, response.LancerDiffusion.IdDiffusion, response.LancerDiffusion.Lancement.ToDateTime().ToLocalTime(), response.LancerDiffusion.IdProgrammation, response.LancerDiffusion.Jeton.ToJeton(), response.LancerDiffusion.NomDiffusion);
                break;
            case CallBackResponseExpedition.RetourOneofCase.DiffusionTermined:
                callBack.CallBack_DiffusionTermined(response.DiffusionTermined.IdExpedition, response.DiffusionTermined.IdDiffusion, response.DiffusionTermined.Etat.ToEnumEtatProgression(), response.DiffusionTermined.IdProgrammation, response.DiffusionTermined.Jeton.ToJeton());
                break;
        }
    }

    /// <summary>
    /// A table creation inside a schedule: the schedule's callbacks take its cancellation; its progress has no callback there.
    /// </summary>
    private static void ReponseIdentityErreur(IServiceProgrammationCallBack callBack, ServiceCreationTableauCallBackProto reponse)
    {
        if (reponse.CallbackCase == ServiceCreationTableauCallBackProto.CallbackOneofCase.AnnulationCreation)
            callBack.CallBack_AnnulationCreation(reponse.AnnulationCreation.ToJeton());
    }
}
