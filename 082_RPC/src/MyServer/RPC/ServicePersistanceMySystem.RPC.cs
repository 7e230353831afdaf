using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using MyBuilder.BI.BI.Classe;
using VelmeRex.Server.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;
using MyServer.Service;
using MyServer.Service.Classe.Scan;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyHelper = MyServer.Service.MyHelper;

namespace MyServer.RPC;

public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
{
    public override async Task<RetourAvecErreurProto> ViderCacheMyExtension(Empty request, ServerCallContext context)
    {
        try
        {
            var projet = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).ObtenirConfigurationMySystemLocal();
            ProjetDashboardHelper.ViderCacheExtension();
            return await Task.FromResult(new RetourAvecErreurProto(DispatcherCenterAPIHelper.ViderCacheProjetAsync(projet.NomProjet).Result.ToProto()));
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return await Task.FromResult(new RetourAvecErreurProto(new RetourAvecErreur(ex).ToProto()));
        }
    }
    public override async Task<RetourAvecListErreurProto> ActualiserTokensConnexions(NomProjetProtoRequest request, ServerCallContext context)
    {
        var retour = await ControleurActionsQuotidiennes.ActualiserTokensConnexions(request.Nom);
        var retourProto = new RetourAvecListErreurProto
        {
            Erreurs = { retour.Select(x => x.ToProto()) }
        };
        return retourProto;
    }
    public override async Task<RetourListeLogHistoriqueLancementProto> GetHistoriqueLancementsFromLog(GetHistoriqueLancementsFromLogRequest request, ServerCallContext context)
    {
        try
        {
            var retour = await PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().GetHistoriqueLancementsFromLogAsync(request.TypeLog.ToEnum(), request.IdFilter);
            if (!retour.TryGetRetour(out var logs))
                return new RetourListeLogHistoriqueLancementProto
                {
                    Erreur = retour.ToProto()
                };
            return new RetourListeLogHistoriqueLancementProto
            {
                Retour = { logs.Select(x => x.ToProto()) },
                Erreur = retour.ToProto()
            };
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourListeLogHistoriqueLancementProto
            {
                Erreur = new RetourAvecErreur<List<LogHistoriqueLancement>>(ex).ToProto()
            };
        }
    }
#if HORS_BUILD
    public override async Task<RetrouverAlertesResponse> RetrouverAlertes(RetrouverAlertesRequest request, ServerCallContext context)
    {
        try
        {
            var key = MyGrpcHelper.GetCleSession(context);
            var configuration = PersistanceSessionRegistry.GetCallBackHandler(key).ObtenirConfigurationMySystemLocal();
            var jeton = PersistanceSessionRegistry.GetCallBackHandler(key).GetJeton();
            var groupePersistant = request.GpIdentifiantConnexion.ToGroupePersistantBinaire();
            return await Task.Factory.StartNew(() =>
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                var resultats = TableurBase.ObtenirAlertesMinimum(request.Query.Select(q => (EnumAlerteAvanced) q));

                var alerteOnFly = MyHelper.ObtenirAlertesOnFly(jeton.NomProjet, request.Query, configuration, groupePersistant);
                if (alerteOnFly != null)
                    resultats = resultats.And(alerteOnFly);
                stopwatch.Stop();
                Journal.EcrireLigneAsyncOutput($"Temps de récupération des alertes:{stopwatch.Elapsed}");
                return new RetrouverAlertesResponse
                {
                    Id = { resultats?.Select(x => x.Id) ?? [] },
                    HasMore = false
                };
            });
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return await Task.Run(() => new RetrouverAlertesResponse { });
        }
    }
#endif
    public override async Task<RetourAvecErreurProto> EnregistrerPalettesProjet(EnregistrerPalettesProjetProtoRequest request, ServerCallContext context)
    {
        try
        {
            var jeton = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetJeton();
            var oldPalettes = request.PalettesManager.ToGroupePersistantBinaire();
            var palettes = new VelmeRex.BI.Classe.Theme.PalettesManager();
            palettes.Charger(oldPalettes);
            var oldTheme = request.ThemeProjet.ToGroupePersistantBinaire();
            var theme = new VelmeRex.BI.Classe.Theme.ThemeProjet(palettes);
            theme.Charger(oldTheme);
            var servicePersistanceMySystemFichierBase = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();
            var retour = await servicePersistanceMySystemFichierBase.EnregistrerPalettesProjet(oldPalettes, oldTheme, jeton);
            var retourProjet = ProjectServerCache.GetProjet(jeton.NomProjet);
            if (!retourProjet.TryGetRetour(out var projet))
                return retourProjet.ToProto();
            projet.OnEnregistrerPalettesProjet(palettes, theme, servicePersistanceMySystemFichierBase);
            return retour.ToProto();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex).ToProto();
        }
    }
    public override async Task<RetourGroupePersistantBinaireProto> GetProjetMySystem(Empty request, ServerCallContext context)
    {
        try
        {
            var retour = await ProjectServerCache.GroupePersistantBinaireProjetAsync(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetJeton().NomProjet);
            return retour.ToProto();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex).ToProto();
        }
    }
#if DOUBLON
    public override async Task<RetourAvecErreurProto> LogUndoRedo(LogUndoRedoRequest request, ServerCallContext context)
    {
        try
        {
            var session = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context));
            var jeton = session.GetJeton();
            return (await Task.Factory.StartNew(() =>
            {
                var ps = MyServerHelper.GetProjetLocalServeur(jeton.NomProjet);
                lock (ps)
                {
                    var utilisationModele = new UtilisationModele(ps.PgGestionnaireDefinition);
                    DispatcherCenterAPIHelper.AddInConfigurationDefinition(request.ToObjectBase(), session.ObtenirConfigurationMySystemLocal(), ps, out var pgModification);
                    var pgInitial = ps.PgGestionnaireDefinition;
                    ps.PgGestionnaireDefinition = pgModification;
                    try
                    {
                        DispatcherCenterAPIHelper.Reconstruction(utilisationModele, true, request.RunSynchrone);
                    }
                    finally
                    {
                        ps.PgGestionnaireDefinition = pgInitial;
                    }
                }
                return new RetourAvecErreur().ToProto();
            }));
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return await Task.Run(() => new RetourAvecErreur(ex).ToProto());
        }
    }
#endif
#if DOUBLON
    public override async Task<RetourAvecErreurProto> TesterAlerte(TesterAlerteRequest request, ServerCallContext context)
    {
        try
        {
            var nomProjet = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetJeton().NomProjet;
            var jeton = request.Jeton.ToJeton();
            return (await Task.Factory.StartNew(() =>
            {
                var ps = MyServerHelper.GetProjetLocalServeur(nomProjet);
                var groupePersistant = GestionnaireDefinition.NePasEnregistrer(request.Alerte);
                var alerte = new Alerte().Charger(groupePersistant, ps.PersistanceSessionMaitre);
                var retourEvaluation = alerte.Evaluer(request.IdContextCalcul, jeton.NomModeleSelectionne, jeton.NomVue);
                if (!retourEvaluation.TryGetRetour(out _))
                    return retourEvaluation.ToProto();
                return new RetourAvecErreurProto();
            }));
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return await new RetourAvecErreur(ex).ToProtoAsync();
        }
    }
#endif
}
