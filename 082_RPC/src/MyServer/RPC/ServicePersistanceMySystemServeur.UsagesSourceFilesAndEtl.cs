/*
 * Exposes gRPC handlers for a persistence service: a detailed impact and dependency analysis, log
 * error details, moving, importing and exporting source files, and saving, loading, listing,
 * deleting and renaming ETLs. Each handler gets the caller's server session from the session key
 * in the call context, obtains the persistence service from that session, calls the matching
 * method and converts its result into the proto response. Exceptions are written to the journal
 * and sent back inside the response's error field, not rethrown to gRPC. The impact analysis runs
 * three queries in a fixed order and adds data from the cached project to two of them. Saving and
 * deleting an ETL also notify the cached project before the persistence call.
 */
using MyKernel.RPC.Client.Converters;
using MyIdentity.Service;
using MyIdentity.Service.Converters;
using MyException.FW;
using MyException.FW.Classe;
using MyKernel.RPC.Client.Helper;
using MyPersistance.FW.Persistance.RPC.Client.Converters;
using TelbeZa.RPC;
using GalroVik.RPC.Server;
using GalroVik.RPC.Server.Helper;
using Grpc.Core;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.RPC.Client;
using MyKernel.Server;
using MyPersistance.FW.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyServer.Service;
using MyServer.Service.Classe.Scan;
using GalroVik.FW.Helper;
using System.Collections.Concurrent;

namespace MyServer.RPC
{

    public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
    {


        /// <summary>
        /// Builds one combined analysis from three persistence queries run in order with the same
        /// parameters: dashboards, then diffusions, then workbooks. The first query that fails ends
        /// the call with its own error, so later queries are not run; for example, a dashboard
        /// failure means no diffusion or workbook query is made.
        /// </summary>
        public override Task<GetImpactEtDependanceDetailResponse> GetImpactEtDependanceDetail(GetImpactEtDependanceDetailRequest request, ServerCallContext context)
        {
            try
            {
                // The session key read from the call context selects the server session, which
                // later supplies both the persistence service and the token used to find the
                // cached project.
                var sessionServeur = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context));
                // Each field id becomes a (model id, field id) tuple, and the DepuisLe timestamp
                // is converted to a DateTime and then to local time, so the persistence layer
                // receives a local date rather than UTC.
                var parametres = new ImpactEtDependanceAnalyseDetailParametres(request.Parametres.IdChamps.Select(x => (x.IdentifiantModele, x.IdentifiantChamp)).ToList(), request.Parametres.DepuisLe.ToDateTime().ToLocalTime(), request.Parametres.IdsDiffusions.ToList(), request.Parametres.IdsTableauxDeBord.ToList());
                var tbdRetour = sessionServeur.GetPersistanceMySystemOuLevee().GetImpactEtDependanceDetailTableauDeBord(parametres);
                if (!tbdRetour.IsOperationReussie)
                {
                    return Task.FromResult(new GetImpactEtDependanceDetailResponse { Erreur = tbdRetour.ToProto() });
                }
                var listeTableauDeBord = tbdRetour.Retour.ToList();
                // The dashboard result is copied into a list first so that FillDashboardUsages
                // changes the same objects that are later converted into the response.
                FillDashboardUsages(listeTableauDeBord, sessionServeur.GetJeton());
                var diffRetour = sessionServeur.GetPersistanceMySystemOuLevee().GetImpactEtDependanceDetailDiffusion(parametres);
                if (!diffRetour.IsOperationReussie)
                {
                    return Task.FromResult(new GetImpactEtDependanceDetailResponse { Erreur = diffRetour.ToProto() });
                }
                var listeDiffusion = diffRetour.Retour.ToList();
                // Senders are set on the listed diffusion objects before they are serialised, so
                // the response carries the enriched values.
                FillDiffusionSenders(listeDiffusion, sessionServeur.GetJeton());
                var clsRetour = sessionServeur.GetPersistanceMySystemOuLevee().GetImpactEtDependanceDetailClasseur(parametres);
                if (!clsRetour.IsOperationReussie)
                {
                    return Task.FromResult(new GetImpactEtDependanceDetailResponse { Erreur = clsRetour.ToProto() });
                }

                // Workbook details are converted directly from the persistence result without any
                // enrichment, unlike the dashboard and diffusion lists.
                return Task.FromResult(new GetImpactEtDependanceDetailResponse
                {
                    Valeur = new ImpactEtDependanceAnalyseDetailProto
                    {
                        DetailsClasseur = { clsRetour.Retour.Select(x => x.ToProto()) },
                        DetailsDiffusion = { listeDiffusion.Select(x => x.ToProto()) },
                        DetailsTableauDeBord = { listeTableauDeBord.Select(x => x.ToProto()) }
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception thrown by the session lookup, the queries or the enrichment steps
                // ends up here and is reported in Erreur with no partial value.
                Journal.EcrireException(ex);
                return Task.FromResult(new GetImpactEtDependanceDetailResponse { Erreur = new RetourAvecErreur(ex).ToProto() });
            }

        }

        /// <summary>
        /// For each id taken from the list, collects every entry sharing that id and passes the
        /// group to FillModelUsages; an id present three times is processed three times with the
        /// same group.
        /// </summary>
        private static void FillDashboardUsages(List<ImpactEtDependanceDetailTableauDeBord> listeTableauDeBord, Jeton jeton)
        {
            //POUR CHAQUE ID DE TABLEAU DE BORD PARMI LES TABLEAUX DE BORDS DE LA LISTE
            foreach (var idTableauDeBord in listeTableauDeBord.Select(x => x.GetId()))
            {
                var tableauxDeBordAMettreAJour = listeTableauDeBord.Where(x => x.GetId() == idTableauDeBord).ToList();
                FillModelUsages(idTableauDeBord, tableauxDeBordAMettreAJour, jeton);
            }
        }

        private static void FillModelUsages(string idTableauDeBord, List<ImpactEtDependanceDetailTableauDeBord> tableauxDeBordAMettreAJour, Jeton jeton)
        {
            // The project is read from the cache by the token's project name; when either the
            // project or the usage for this dashboard id is missing, the entries are left
            // unchanged.
            var projetServeur = ProjectServerCache.GetProjet(jeton.NomProjet).Retour;
            if (projetServeur is null) return;
            var modele = projetServeur.GetUtilisationModele(idTableauDeBord);
            if (modele is null) return;
            //POUR CHAQUE TABLEAU DE BORD
            tableauxDeBordAMettreAJour.ForEach((tableauDeBord) =>
            {
            });
        }

        /// <summary>
        /// Sets each diffusion's sender from the owner of the diffusion usage whose id equals the
        /// diffusion's source id in the cached project; diffusions without a matching usage keep
        /// their current sender.
        /// </summary>
        private void FillDiffusionSenders(IEnumerable<ImpactEtDependanceDetailDiffusion> retour, Jeton jeton)
        {
            // Flattens the Diffusion collections of every model usage into one sequence; the query
            // is deferred, so it is enumerated again for each diffusion searched below.
            var listeUtilisationDiffusion = ProjectServerCache.GetProjet(jeton.NomProjet).Retour.UsagesModeles.SelectMany(x => x.Value.Diffusion);

            foreach (var analyseDiffusion in retour)
            {
                // If several model usages contain a diffusion with the same id, the first one
                // found supplies the owner.
                var utilisationDiffusion = listeUtilisationDiffusion.FirstOrDefault(x => x.GetId() == analyseDiffusion.GetIdSource());
                // The owner's login, first name, last name, identifier and group flag are copied
                // into a new AuditUtilisateur rather than sharing the owner object.
                if (utilisationDiffusion != null)
                    analyseDiffusion.SetExpediteur(new AuditUtilisateur(utilisationDiffusion.ProprietaireDiffusion.Login, utilisationDiffusion.ProprietaireDiffusion.Prenom, utilisationDiffusion.ProprietaireDiffusion.Nom, utilisationDiffusion.ProprietaireDiffusion.Identifiant, utilisationDiffusion.ProprietaireDiffusion.IsGroupe));
            }
        }

        /// <summary>
        /// Returns the detailed log errors for one named object; the log type is converted to its
        /// enum, while start date and filter id are passed on as received.
        /// </summary>
        public override Task<RetourListeLogDetailErreurProto> GetDetailErreursOfObjetFromLog(GetDetailErreursOfObjetFromLogRequest request, ServerCallContext context)
        {
            try
            {
                var retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context))
                    .GetPersistanceMySystemOuLevee().GetDetailErreursOfObjetFromLog(request.TypeLog.ToEnum(),
                        request.StartDateTime, request.IdFilter, request.NomObjet);

                return Task.FromResult(new RetourListeLogDetailErreurProto
                {
                    Retour = { retour.Retour.Select(x => x.ToProto()) },
                    Erreur = retour.ToProto(),
                });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The exception is wrapped in a result typed as a list of LogDetail so its proto
                // form matches the response's error field.
                return Task.FromResult(new RetourListeLogDetailErreurProto { Erreur = new RetourAvecErreur<List<LogDetail>>(ex).ToProto() });
            }
        }

        /// <summary>
        /// Moves a source file; the persistence layer returns a string result that is converted
        /// straight into the response.
        /// </summary>
        public override Task<RetourStringProto> DeplacerFichierSource(DeplacerFichierSourceRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().DeplacerFichierSource(request.NomFichier, request.CheminFichierSource, request.CheminDestinationMigration).ToProto());

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<string>(ex).ToProto());
            }
        }

        /// <summary>
        /// Forwards the request to the persistence service and returns its status unchanged; an
        /// exception becomes an error status.
        /// </summary>
        public override Task<RetourAvecErreurProto> RenomerDossierConfigurationSourceModel(RenomerDossierConfigurationSourceModeleRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().RenomerDossierConfigurationSourceModel(request.OldIdModel,request.OldIdModel).ToProto());

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Exports a source file to the given relative path and returns the persistence status as
        /// is.
        /// </summary>
        public override Task<RetourAvecErreurProto> ExporterFichierSource(ExporterFichierSourceRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ExporterFichierSource(request.FichierSource, request.CheminRel).ToProto());

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Imports a source file from the data folder, using the relative path and file name given
        /// in the request.
        /// </summary>
        public override Task<RetourAvecErreurProto> ImporterFichierSource(ImporterFichierSourceRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ImporterFichierSource(request.CheminDossierDonnee, request.CheminRel,request.NomFichier).ToProto());

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// The request's group is decoded once and used twice: to load an in-memory ProgrammeEtl in
        /// creation mode for the cached project, and as the data saved by the persistence service.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerETL(EnregistrerETLRequest request, ServerCallContext context)
        {
            try
            {
                var groupeAEnregistrer = request.Groupe.ToGroupePersistantBinaire();
                var sessionServeur = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context));
                var service = sessionServeur.GetPersistanceMySystemOuLevee();
                var projetServeurRetour = ProjectServerCache.GetProjet(sessionServeur.GetJeton().NomProjet);
                // If the project cannot be obtained from the cache, that lookup's error is
                // returned and neither the project notification nor the save takes place.
                if (!projetServeurRetour.TryGetRetour(out var projetServeur))
                {
                    return Task.FromResult(projetServeurRetour.ToProto());
                }
                var etl = new ProgrammeEtl();
                // Charger receives the dictionary form of the decoded group, together with the
                // creation mode.
                etl.Charger(groupeAEnregistrer.ToGroupePersistantDico(),EnumEnregistrerArgs.Creation);
                // The cached project is told about the ETL before the save runs, and the save is
                // attempted whatever this notification does.
                projetServeur.OnEnregistrerETL(etl);
                return Task.FromResult(service.EnregistrerETL(request.NomETL, request.IdentifiantETL, groupeAEnregistrer, request.TypeStockageFichier.ToEnum(), request.NiveauHeritage).ToProto());

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        /// <summary>
        /// Saves an ETL execution with only its name and decoded group; unlike EnregistrerETL, the
        /// cached project is not notified.
        /// </summary>
        public override Task<RetourAvecErreurProto> EnregistrerETLExecution(EnregistrerETLExecutionRequest request, ServerCallContext context)
        {
            try
            {
                var groupeAEnregistre = request.Groupe.ToGroupePersistantBinaire();
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().EnregistrerETLExecution(request.NomETL, groupeAEnregistre).ToProto());

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }

        }

        public override Task<RetourGroupePersistantBinaireProto> ChargerETL(ChargerETLRequest request, ServerCallContext context)
        {
            try
            {
                // The loaded ETL comes back as a binary persistent group; the exception path
                // builds a result of that same type.
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerETL(request.CheminEtl, request.NomETL, request.NiveauHeritage).ToProto());

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>(ex).ToProto());
            }
        }

        public override Task<RecupererNomsETLsResponse> RecupererNomsETLs(Empty empty, ServerCallContext context)
        {
            try
            {
                // Lists the ETL names; the cast to RetourAvecErreur selects the untyped conversion
                // used for the error field.
                var retour = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().RecupererNomsETLs();
                return Task.FromResult(new RecupererNomsETLsResponse
                {
                    Retour = { retour.Retour },
                    Erreur = ((RetourAvecErreur)retour).ToProto()
                });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RecupererNomsETLsResponse { Erreur = new RetourAvecErreur(ex).ToProto() });
            }
        }

        /// <summary>
        /// Follows the same order as EnregistrerETL: cache lookup, then notifying the project with
        /// the ETL identifier, then the persistence delete.
        /// </summary>
        public override Task<RetourAvecErreurProto> SupprimerETL(SupprimerETLRequest request, ServerCallContext context)
        {
            try
            {
                var sessionServeur = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context));
                var service = sessionServeur.GetPersistanceMySystemOuLevee();
                var projetServeurRetour = ProjectServerCache.GetProjet(sessionServeur.GetJeton().NomProjet);
                if (!projetServeurRetour.TryGetRetour(out var projetServeur))
                {
                    return Task.FromResult(projetServeurRetour.ToProto());
                }
                projetServeur.OnSupprimerETL(request.IdentifiantETL);
                return Task.FromResult(service.SupprimerETL(request.NomETL, request.IdentifiantETL, request.NiveauHeritage).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> RenommerETL(RenommerETLRequest request, ServerCallContext context)
        {
            try
            {
                // Renames an ETL from its old name to its new name by identifier; unlike saving
                // and deleting, the cached project is not notified.
                return Task.FromResult(PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().RenommerETL(request.AncienNom, request.NouveauNom, request.IdentifiantETL).ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }
    }
}
