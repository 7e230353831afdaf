using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Grpc.Core;

using MyAdministrator.RPC.Client;

using MyBuilder.RPC.Client;

using VelmeRex.BI.Classe;
using VelmeRex.RPC.Client;

using MyException.FW.Classe;
using MyException.FW.Interface;

using MyExtensionManagerAPI.RPC.Client;

using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;

using MyIdentity.BI.Classe.ObjetMetier;
using MyIdentity.BI.Classe.ObjetMetier.AutoGen;
using MyIdentity.BI.JetonHelper;
using MyIdentity.RPC.Client;
using MyIdentity.Service.Converters;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Test;
using MyKernel.BI.Classe;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Factory;

using MyKernel.Server;

using MyMessenger.RPC.Client;

using MyPersistance.FW.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using MyPersistanceCenter.Interface.Classe;

using TelbeZa.RPC;

using MyTableur.FW;

using MyTranslation.FW.Constante;

using MyServer.RPC.helper.Extension;

#if HORS_BUILD
using static MyServer.RPC.Factory.ConnexionFactoryHelper;
using static MyServer.RPC.Factory.Connexion;
#endif
using MyServer.Service;
using GalroVik.RPC.Server;
using MyIdentity.Server;
using MyServer.Service.Classe;

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
    {
        public override Task<RetourAvecErreurProto> DeplacerDashboard(DeplacerDashboardRequest request, ServerCallContext context)
        {

            try
            {
                Jeton token = request.JetonModificateur.ToJeton();
                RetourAvecErreur retour =PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().DeplacerDashboard(request.NomFichierADeplacer, request.NouveauPathRelatif, request.Identifiant, request.IdentifiantNouveauParent, request.JetonModificateur.ToJeton());

                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(retour.ToProto());
                }
                RetourAvecErreur<ProjetServeur> projetLocal= ProjectServerCache.GetProjet(token.NomProjet);
                if (!projetLocal.TryGetRetour(out ProjetServeur projet))
                {
                    return Task.FromResult(projetLocal.ToProto());
                }
                DashboardBase dashboard = projet.GetByIdentifiantOuNomComplet(request.Identifiant);
                DashboardBase dashboardBase = projet.GetByIdentifiantOuNomComplet(request.IdentifiantNouveauParent);
                if (dashboard is Dashboard)
                {
                    projet.OnDeplacerDashboard(dashboard, (DashboardGroupe)dashboardBase);
                }
                DispatcherCenterAPIHelper.SupprimerCacheDashboardAsync(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceExterneService().NomProjet, request.Identifiant);
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex,true).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> DeplacerDossierDashboard(DeplacerDossierDashboardRequest request, ServerCallContext context)
        {
            try
            {
                Jeton token = request.JetonModificateur.ToJeton();
                RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().DeplacerDossierDashboard(request.NomDossierADeplacer, request.NouveauPathRelatif, request.Identifiant, request.IdentifiantNouveauParent, request.JetonModificateur.ToJeton());

                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(retour.ToProto());
                }
                RetourAvecErreur<ProjetServeur> projetLocal = ProjectServerCache.GetProjet(token.NomProjet);


                if (!projetLocal.TryGetRetour(out ProjetServeur projet))
                {
                    return Task.FromResult(projetLocal.ToProto());
                }
                projet.OnDeplacerDashboardGroupe(request.Identifiant, request.IdentifiantNouveauParent);
                DispatcherCenterAPIHelper.ViderCacheProjetAsync(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceExterneService().NomProjet);

                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> MettreAJourIdDashboard(MettreAJourIdDashboardRequest request, ServerCallContext context)
        {
            try
            {
                ProjectServerCache.MettreAJourIdDashboard(request.JetonModificateur.ToJeton().NomProjet, request.AncienIdentifiant, request.NouvelIdentifiant, request.NomDashboard);
                return Task.FromResult(new RetourAvecErreur(true,string.Empty, string.Empty, false).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true).ToProto());
            }

        }

        public override Task<RetourAvecErreurProto> BackUpGestionUtilisateurs(Empty empty, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur retour= PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().BackUpGestionUtilisateurs();
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true).ToProto());
            }
        }


        public override async Task<RetourAvecErreurProto> ViderCacheProjet(Empty empty, ServerCallContext context)
        {
            RetourAvecErreur retour =await Task.Run(() => ProjectServerCache.ViderCacheProjets());
            DispatcherCenterAPIHelper.ViderTousCachesClientsPourTousProjetsAsync();
            return retour.ToProto();
            
        }

        public override Task<RetourAvecErreurProto> EnregistrerAuditChamp(EnregistrerAuditChampRequest request, ServerCallContext context)
        {
            try
            {

                RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerAuditChamp(request.ListeDetailedFieldLogsDTOProto.Select(x => x.ToObjet()).ToList());
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true).ToProto());
            }
        }  
        
        public override Task<RetourAvecErreurProto> EnregistrerAuditDiffusionProgrammation(EnregistrerAuditDiffusionProgrammationRequest request, ServerCallContext context)
        {
            try
            {

                RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerAuditDiffusionProgrammation(request.ListeDetailedDistributionLogsDTOProto.Select(x => x.ToObjet()).ToList());
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true).ToProto());
            }
        }  
        
        public override Task<RetourAvecErreurProto> EnregistrerAuditDashboard(EnregistrerAuditDashboardRequest request, ServerCallContext context)
        {
            try
            {
                List<DetailedDashboardLogsDTO> listeDashboardLog = request.ListeDetailedDashboardLogsDTOProto.Select(x => x.ToObjet()).ToList();
                RetourAvecErreur retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerAuditDashboard(listeDashboardLog);
                
                return Task.FromResult(retour.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true).ToProto());
            }
        }

        public override Task<RetourListeGroupePersistantBinaireProto> ListerDossiersDashboards(ListerDossiersDashboardsRequest request, ServerCallContext context)
        {
            try
            {
                GroupePersistantBinaire gpIdentifiantConnexion = request.GpIdentifiantConnexion.ToGroupePersistantBinaire();
                RetourAvecErreur<List<GroupePersistantBinaire>> RetourDossiers = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ListerDossiersDashboards(gpIdentifiantConnexion, request.CheminRelatif);

                return Task.FromResult(RetourDossiers.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<List<GroupePersistantBinaire>>(ex, true).ToProto());
            }
        }

#if DOUBLON
        public override async Task<RetourAvecListErreurProto> ActualiserTokensConnexions(NomProjetProtoRequest request, ServerCallContext context)
        {
            string nomProjet= request.Nom;

            RetourAvecListErreur retourActualiserConnexions = await Task.Run(() => PersistanceSessionRegistry.GetCallBackHandler(nomProjet).GetPersistanceMySystemOuLevee().ActualiserTokensConnexions());

            if (!retourActualiserConnexions.IsOperationReussie)
            {
                return retourActualiserConnexions.ToProto();
            }
            return retourActualiserConnexions.ToProto();

        }
#endif

#if HORS_BUILD
        public override async Task<RetourAvecErreurProto> VerifierObsolescenceElements(NomProjetProtoRequest request, ServerCallContext context)
        {
            RetourAvecErreur retourObsolence = await Task.Run(() => PersistanceSessionRegistry.GetCallBackHandler(request.Nom).GetPersistanceMySystemOuLevee().VerifierObsoletesModeles());
            RetourAvecErreur retourPkObsolete = await Task.Run(() => PersistanceSessionRegistry.GetCallBackHandler(request.Nom).GetPersistanceMySystemOuLevee().VerifierPkIncoherentes());
            if (retourObsolence.Obsolescence.Count > 0 || retourPkObsolete.Retour is Dictionary<Relation, bool> dicRelationObsolete && dicRelationObsolete.Any(x => x.Value))
            {
                return new RetourAvecErreur(false, MessageTraduitHelper.GetTraduitDepuisConstante(ConstanteTraduction.MessageErreurIncoherenceReportGenerationRetry)).ToProto();
            }
            return new RetourAvecErreur(true).ToProto();
        }
#endif

        public override Task<RetourGroupePersistantBinaireProto> GetFichierConfigExport(Empty empty, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<GroupePersistantBinaire> retour2 = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().GetFichierConfigExport();
                return Task.FromResult(retour2.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> EnregistrerAttribut(EnregistrerAttributRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur retour2 = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerAttribut(request.NomAttribut, request.Groupe.ToGroupePersistantBinaire(), request.TypeStockageFichier.ToEnum(), request.NiveauHeritage);
                return Task.FromResult(retour2.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> ExporterFichierDiffused(ExporterFichierDiffusedRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur retour2 = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ExporterFichierDiffused(request.FichierSource, request.CheminRel);
                return Task.FromResult(retour2.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true).ToProto());
            }

        }

        public override Task<RetourAvecErreurProto> ImporterFichierDiffused(ImporterFichierDiffusedRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur retour2 = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ImporterFichierDiffused(request.CheminDossierMessenger, request.CheminRel, request.NomFichier);
                return Task.FromResult(retour2.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex, true).ToProto()); ;
            }
        }

        public override Task<RecupererNomsAttributsResponse> RecupererNomsAttributs(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<List<string>> retourAvecErreur = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().RecupererNomsAttributs();
                return Task.FromResult(new RecupererNomsAttributsResponse() { Retour = { retourAvecErreur.Retour }, Erreur = ((RetourAvecErreur)retourAvecErreur).ToProto() });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RecupererNomsAttributsResponse() { Erreur = new RetourAvecErreur(ex, true).ToProto() });

            }
        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerAttribut(ChargerAttributRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<GroupePersistantBinaire> retourAvecErreur = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerAttribut(request.NomAttribut, request.NiveauHeritage);
                return Task.FromResult(retourAvecErreur.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex, true).ToProto());
            }
        }

#if HORS_BUILD
        public override Task<RetourAvecErreurProto> MiseAJourIdentifiantModele(NomProjetProtoRequest request, ServerCallContext context)
        {
            Jeton jetonSystem = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).CreateJetonSystemPersVersDbLocal();
            return Task.FromResult(ModeleFilters.MiseAJourIdentifiantModele(request.Nom, jetonSystem).ToProto());
        }
#endif

#if HORS_BUILD
        public override Task<RetourBoolProto> GetModelsToUpdate(NomProjetProtoRequest request, ServerCallContext context)
        {
            return Task.FromResult(ModeleFilters.GetModelsToUpdate(request.Nom).ToProto());
        }
#endif

        public override Task<RetourAvecErreurProto> DeclarerFinImportExtension(DeclarerFinImportExtensionRequest request, ServerCallContext context)
        {
            try
            {
                PersistanceSessionRegistry.ViderCacheProjet(request.NomProjet, request.JetonModificateur.ToJeton(), EnumProjetOrigineModification.ImportExtension);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                return Task.FromResult(new RetourAvecErreur(ex, false, ex.Message).ToProto());
            }
        }  
        
        public override Task<RetourAvecErreurProto> DeclarerFinSuppressionExtension(DeclarerFinSuppressionExtensionRequest request, ServerCallContext context)
        {
            try
            {
                PersistanceSessionRegistry.ViderCacheProjet(request.NomProjet, request.JetonModificateur.ToJeton(), EnumProjetOrigineModification.SuppressionExtension);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                return Task.FromResult(new RetourAvecErreur(ex, false, ex.Message).ToProto());
            }
        }

#if DOUBLON
        public override async Task<RetourAvecErreurProto> PurgeLog(Empty request, ServerCallContext context)
        {
            RetourAvecErreur retour = await PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().PurgerJournaux(ConstantesPurgeLog.CdeType, ConstantesPurgeLog.UserId, ConstantesPurgeLog.NomLog, ConstantesPurgeLog.HostMachine);
            return retour.ToProto();
        }
#endif

#if DOUBLON
        public override async Task<RetourAvecErreurProto> EnregistrerPalettesProjet(EnregistrerPalettesProjetProtoRequest request, ServerCallContext context)
        {
            var palettes = request.ListeSerie.Select(x => x.ToSeriePalette()).ToList();
            var persistance = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee();

            RetourAvecErreur retour = await persistance.EnregistrerPalettesProjet(new RequestParam() ,palettes, request.JetonModificateur.ToJeton());
            return retour.ToProto();
        }
#endif

#if DOUBLON
        public override async Task<ChargerPalettesProjetResponse> ChargerPalettesProjet(Empty request, ServerCallContext context)
        {
            RetourAvecErreur<List<SeriePalette>> retour = await PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerPalettesProjet(new RequestParam());
            return new ChargerPalettesProjetResponse() { Retour = { retour.Retour.Select(x => x.ToProto()) }, Erreur = retour.ToProto() };
        }
#endif


    }


}
