/*
 * Exposes gRPC endpoints that check whether spreadsheet reports carry alert conditions, read and
 * change audit settings and the active project's version, copy data folders, and lock or unlock
 * diffusions and dashboards. Alert checks resolve a workbook path in one of two ways: absolute
 * paths are opened while impersonating the caller's connection identity, and relative paths are
 * joined under the data folder and project name and must stay inside that folder. Most other
 * endpoints look up the server session by the call's session key and delegate to its active
 * project or to PersistanceSessionRegistry. They convert the result to its proto form, and most
 * log any exception and return it as an error result.
 */
using MyIdentity.Service.Converters;
using Grpc.Core;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Interface;
using MyException.FW.Interface;
using Google.Protobuf;
using TelbeZa.RPC;
using MyServer.Common;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Interface;
using MyMessenger.Engine.Processus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Converter = MyIdentity.Service.Converters.ConverterIdentityHelper;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Processus;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.RPC.Server.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RPC.Client.Converters;
using MyKernel.Server.Engine;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyFile.Data;
using MyFile.Data.Helper;
using MyServer.Common.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyTranslation.FW;
using MyKernel.Server.Classe;

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
    {
        /// <summary>
        /// Builds one ClasseurDTO per workbook in donnees that has at least one alert-bearing
        /// sheet, and stops at the first workbook whose check fails, returning that failure instead
        /// of a partial list.
        /// </summary>
        private RetourAvecErreur<List<ClasseurDTO>> CollectClasseursFromFolders(string nomProjetDistant, IEnumerable<string> donnees, GroupePersistantBinaire persistance, ConfigurationMySystemLocal configMySystem, Jeton jeton)
        {
            try
            {
                // The source project, report manager, result list and connection identity are
                // created once and shared by every entry in donnees.
                var sourceProjet = new SourceProjetServeur(configMySystem, jeton.NomProjet);
                var execution = new ManagerReportExpedition(sourceProjet);
                var rangesDTO = new List<ClasseurDTO>();
                var idConnexion = new IdentifiantConnexion();
                // An empty persisted group leaves the identity at its defaults, and impersonation
                // then runs with that unloaded identity.
                if (!persistance.IsEmpty())
                    idConnexion.Charger(persistance);

                foreach (var donnee in donnees)
                {
                    IRetourAvecErreur retour;

                    // Absolute paths run under impersonation; the trailing () invokes the wrapped
                    // delegate straight away.
                    if (PathHelper.IsCheminAbsolu(donnee))
                        retour = Impersonator.Impersonner(() => AddAlertClasseur(donnee, execution, rangesDTO), idConnexion)();
                    else
                    {
                        // Relative entries are resolved as data folder / nomProjetDistant / entry,
                        // and no impersonation is applied to them.
                        string chemin = PathHelper.Combiner(configMySystem.CheminDossierDonneeMessenger(), nomProjetDistant, donnee);
                        // Rejects paths that climb out of the data folder, for example
                        // "..\\..\\x.xlsx", and reports them as a missing file rather than opening
                        // them.
                        if (IsCheminDansDossier(configMySystem.CheminDossierDonneeMessenger(), chemin))
                            retour = AddAlertClasseur(chemin, execution, rangesDTO);
                        else
                            retour = new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, PathHelper.GetNomFichier(chemin, true)));
                    }

                    // The first failure ends the loop, so later entries are never checked.
                    if (!retour.IsOperationReussie)
                        return retour.ToRetour<List<ClasseurDTO>>();
                }

                // An empty donnees, or workbooks with no alerting sheets, give a successful result
                // with an empty list.
                return RetourAvecErreurHelper.Create(rangesDTO);
            }
            catch (Exception ex)
            {
                // Any exception, including one raised inside the impersonated call, is logged and
                // returned as a failed result instead of being thrown to the gRPC layer.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<ClasseurDTO>>(ex);
            }
        }

        /// <summary>
        /// Returns true only when chemin, once fully resolved, lies under dossierBase; the
        /// comparison ignores case.
        /// </summary>
        private static bool IsCheminDansDossier(string dossierBase, string chemin)
        {
            // An empty or null base folder falls back to the current directory.
            string baseComplet = System.IO.Path.GetFullPath(string.IsNullOrEmpty(dossierBase) ? "." : dossierBase);
            // Forcing exactly one trailing separator stops a sibling folder from matching: with
            // base "C:\\data", the path "C:\\data2\\a.xlsx" fails because it does not start with
            // "C:\\data\\".
            baseComplet = System.IO.Path.TrimEndingDirectorySeparator(baseComplet) + System.IO.Path.DirectorySeparatorChar;
            string cheminComplet = System.IO.Path.GetFullPath(chemin);
            // GetFullPath has already collapsed "." and ".." segments, so "C:\\data\\p\\..\\..\\x"
            // becomes "C:\\x" and fails the check.
            return cheminComplet.StartsWith(baseComplet, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The first argument is the workbook path despite its name; a workbook is added to
        /// rangesDto only when the alert lookup succeeds and finds at least one sheet.
        /// </summary>
        private static IRetourAvecErreur AddAlertClasseur(string nomProjetDistant, IManagerReport execution, ICollection<ClasseurDTO> rangesDto)
        {
            // The lookup result is returned as is, so a failed lookup becomes the caller's failure
            // even though nothing is added.
            var retour = RetrouveurAlerte.RangesReportPossedeAlerte(execution, nomProjetDistant);
            if (retour.TryGetRetour(out var rangesDTO) && rangesDTO.Feuilles.Count > 0)
                rangesDto.Add(rangesDTO);
            return retour;
        }

        /// <summary>
        /// Checks whether the report covering the requested cell range of a sheet has an alert
        /// condition that can drive highlighting, and returns the outcome as a success flag with a
        /// message.
        /// </summary>
        public override Task<RetourAvecErreurProto> TesterAlerte(TesterAlerteRequest request, ServerCallContext context)
        {
            string nomProjetDistant = request.FichierCode;
            string nomFichier = request.ClasseurLib;
            string nomFeuille = request.FeuilleLib;
            string adresseCellulesAlerteDistantes = request.CelluleLib;
            // The serialized connection identity is only used when the workbook path is absolute
            // and impersonation is needed.
            GroupePersistantBinaire groupe = request.GpIdentifiantConnexion.ToGroupePersistantBinaire();
            // The session, its configuration and its token are read outside any try block, so a
            // failure here is not turned into an error result.
            var session = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context));
            ConfigurationMySystemLocal configMySystem = session.ObtenirConfigurationMySystemLocal();
            Jeton jeton = session.GetJeton();

            RetourAvecErreur retour = ProcessReportPath(nomProjetDistant, nomFichier, nomFeuille, adresseCellulesAlerteDistantes, groupe, configMySystem, jeton);
            return Task.FromResult(retour.ToProto());
        }

        /// <summary>
        /// Same path resolution as CollectClasseursFromFolders, but for a single workbook and with
        /// the result passed through ValidateAlertReport.
        /// </summary>
        private static RetourAvecErreur ProcessReportPath(string nomProjetDistant, string nomFichier, 
            string nomFeuille, string adresseCellulesAlerteDistantes, GroupePersistantBinaire persistance, 
            ConfigurationMySystemLocal configMySystem, Jeton jeton)
        {
            try
            {
	            SourceProjetServeur sourceProjet = new SourceProjetServeur(configMySystem, jeton.NomProjet);
	            ManagerReportExpedition execution = new ManagerReportExpedition(sourceProjet);
	            IdentifiantConnexion idConnexion = new IdentifiantConnexion();

                // Loads the caller's identity only when one was sent; otherwise impersonation uses
                // a default IdentifiantConnexion.
                if (!persistance.IsEmpty())
                    idConnexion.Charger(persistance);

                IRetourAvecErreur retour;

                // Only absolute workbook paths run under the caller's identity.
                if (PathHelper.IsCheminAbsolu(nomFichier))
                    retour = Impersonator.Impersonner(() => ValidateAlertReport(execution, nomFichier, nomFeuille, adresseCellulesAlerteDistantes), idConnexion)();
                else
                {
                    // Relative names resolve to data folder / project name / file name, and
                    // anything escaping that folder is reported as a missing file.
                    string chemin = PathHelper.Combiner(configMySystem.CheminDossierDonneeMessenger(), nomProjetDistant, nomFichier);
                    if (IsCheminDansDossier(configMySystem.CheminDossierDonneeMessenger(), chemin))
                        retour = ValidateAlertReport(execution, chemin, nomFeuille, adresseCellulesAlerteDistantes);
                    else
                        retour = new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, PathHelper.GetNomFichier(chemin, true)));
                }

                // Converts the interface result to the concrete RetourAvecErreur the RPC returns.
                return retour.ToRetourAvecErreur();
            }
			catch (Exception ex)
			{
				// Exceptions, including those thrown while opening the workbook, are logged and
				// become a failed result.
				Journal.EcrireException(ex);
				return new RetourAvecErreur(ex);
			}
        }

        /// <summary>
        /// Validation runs in a fixed order and returns at the first failure: the file exists, the
        /// workbook opens, a report covers the selection, the report and its table structure build
        /// from the cell comment, the structure has no breaks, and one active field uses a
        /// highlight alert action.
        /// </summary>
        private static IRetourAvecErreur ValidateAlertReport(IManagerReport execution, string nomFichier,
            string nomFeuille, string adresseCellulesAlerteDistantes)
        {
            // Checks existence before opening so that a missing file gives a readable message
            // instead of a workbook-opening error.
            if (!FileHelper.IsFichierExiste(nomFichier))
                return new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, PathHelper.GetNomFichier(nomFichier, true)));

            // The using declaration disposes the opened workbook on every return path below.
            using var retourOuverture = FabriqueTableur.OuvrirClasseur(TableurApplication.TableurSecondaire, nomFichier, false, true, EnumFiger.DeclencheManuellement, false);

            if (!retourOuverture.IsOperationReussie)
                return retourOuverture.ToRetourAvecErreur();

            var classeur = retourOuverture.Retour;

            // Resolves the requested sheet and address into a range, then lists the absolute cell
            // addresses of every report found in it by reading cell comments.
            var rangesDTO = classeur.GetRange(nomFeuille, adresseCellulesAlerteDistantes);
            // A null result from GetReportRange leaves an empty address list, so no report can
            // match and the call ends with rs_AucunReportDansSelection.
            var adressesReports = classeur.GetReportRange(rangesDTO, new CommentaireReader())?.SelectMany(f => f.Cellules).Select(c => c.AdresseAbsolue).ToList() ?? new List<string>();
            // Keeps only reports on the same sheet whose absolute address is one of the collected
            // cells.
            var retourRanges = ProcessusReporting.GetReportsClasseur(classeur, range => RetourAvecErreurHelper.Create(range.NomFeuille == rangesDTO.NomFeuille && adressesReports.Contains(range.AdresseAbsolue)), nomFeuille, null);

            if (!retourRanges.IsOperationReussie)
                return retourRanges.ToRetourAvecErreur();

            // When several reports match, only the first is validated.
            var range = retourRanges.Retour.FirstOrDefault();

            if (range is null)
                return new RetourAvecErreur(false, Traduction.rs_AucunReportDansSelection);

            // The report definition is rebuilt from the range's comment text, with an empty string
            // as the last argument.
            var retourReport = FabriqueReport.CreerFromCommentaire(range.Commentaire, execution, string.Empty);

            if (!retourReport.TryGetRetour(out ReportBuilder report))
                return retourReport;

            // A second parse of the same comment gives the table structure, which is needed only
            // for the break check.
            var retourStructure = FabriqueReport.CreerStructureTableauFromCommentaire(range.Commentaire);

            if (!retourStructure.IsOperationReussie)
                return retourStructure;

            // Reports with breaks are rejected outright, whatever their fields hold.
            if (retourStructure.Retour.HasRupture)
                return new RetourAvecErreur(false, Traduction.rs_RupturesIncompatibleConditionAlerte);

            // actions is the set of alert actions that count as highlight conditions.
            var actions = EnumAlerteAvancedHelper.GetAlertesSurbrillanceCondition();
            IEnumerable<ChampReport> champs = null;

            // Each report type keeps its fields in its own collection; any type not listed leaves
            // champs null, and the result is then false.
            switch (report.TypeReport)
            {
                case EnumTypeReport.Indicateur:
                case EnumTypeReport.IndicateurDynamique:
                    champs = report.ChampIndicateurs.GetListActifs();
                    break;
                case EnumTypeReport.Listing:
                case EnumTypeReport.ListingDynamique:
                    champs = report.ChampListings.GetListActifs();
                    break;
                case EnumTypeReport.Texte:
                    champs = report.ChampCellules.GetListActifs();
                    break;
            }

            // Succeeds when any active field's ActionAlerte is in the highlight set; the
            // no-condition message is attached whatever the flag.
            return new RetourAvecErreur(champs is not null && champs.Any(c => actions.Contains(c.ActionAlerte)), Traduction.rs_ReportSelectedSansAletreCondition);
        }
        /// <summary>
        /// Maps the active project's version to its proto enum, or returns the project's error
        /// result unchanged.
        /// </summary>
        public override Task<GetVersionProjetResponse> GetVersionProjet(Empty empty, ServerCallContext context)
        {
            try
            {
                // A failed lookup is sent back as the error field, with no version set.
                RetourAvecErreur<EnumVersionProjet> retour = PersistanceSessionRegistry.GetServeurSession(MyGrpcHelper.GetCleSession(context)).GetProjetActif().GetVersionProjet();
                if (!retour.IsOperationReussie)
                    return Task.FromResult(new GetVersionProjetResponse { Erreur = Converter.ToProto(retour) });
                // Only Gray and Pink map across; any other value throws, which the catch below
                // turns into an error response.
                EnumVersionProjetProto retourProto = retour.Retour switch
                {
                    EnumVersionProjet.Gray => EnumVersionProjetProto.Gray,
                    EnumVersionProjet.Pink => EnumVersionProjetProto.Pink,
                    _ => throw new ArgumentOutOfRangeException()
                };
                return Task.FromResult(new GetVersionProjetResponse { Version = retourProto });
            }
            catch (Exception ex)
            {
                // On exception only Erreur is filled, so clients must check it before reading
                // Version.
                Journal.EcrireException(ex);
                return Task.FromResult(new GetVersionProjetResponse
                {
                    Erreur = new RetourAvecErreur<EnumVersionProjet>(ex).ToProto()
                });
            }
        }
        /// <summary>
        /// Reads the active project's audit flag for the caller's session and returns it with its
        /// success or error state.
        /// </summary>
        public override Task<RetourBoolProto> GetIsAuditActived(Empty empty, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetServeurSession(MyGrpcHelper.GetCleSession(context)).GetProjetActif().GetIsAuditActived().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<bool>(ex).ToProto());
            }
        }
        /// <summary>
        /// Switches auditing on or off for the session's active project; the project's own result
        /// decides success.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetIsAuditActived(SetIsAuditActivedRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetServeurSession(MyGrpcHelper.GetCleSession(context)).GetProjetActif().SetIsAuditActived(request.IsActived)
                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }
        /// <summary>
        /// Returns the audit retention length in days for the active project.
        /// </summary>
        public override Task<RetourIntProto> GetAuditDureeConservationEnJours(Empty empty, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetServeurSession(MyGrpcHelper.GetCleSession(context)).GetProjetActif().GetAuditDureeConservationEnJours()
                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<int>(ex).ToProto());
            }
        }
        /// <summary>
        /// Stores the requested audit retention length; any range check on the value happens in the
        /// project, not here.
        /// </summary>
        public override Task<RetourAvecErreurProto> SetAuditDureeConservationEnJours(SetAuditDureeConservationEnJoursRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetServeurSession(MyGrpcHelper.GetCleSession(context)).GetProjetActif().SetAuditDureeConservationEnJours(request.DureeConservation)
                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }
        /// <summary>
        /// Asks the active project to copy data files from the source unique data folder name to
        /// the destination one.
        /// </summary>
        public override Task<RetourAvecErreurProto> CopierFichiersDonneesPourModeleFichier(CopierFichiersDonneesPourModeleFichierRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(PersistanceSessionRegistry.GetServeurSession(MyGrpcHelper.GetCleSession(context)).GetProjetActif().CopierFichiersDonneesPourModeleFichier(request.NomDossierDataUniqueSource, request.NomDossierDataUniqueDest)
                    .ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }
        /// <summary>
        /// Registers a diffusion or folder under its id and parent id for the caller's token and
        /// persisted group.
        /// </summary>
        public override Task<RetourAvecErreurProto> AjouterDiffusionPersistanceMySystem(AjouterDiffusionPersistanceMySystemRequest request, ServerCallContext context)
        {
            try
            {
                // The request's group and token are converted before the registry call, so a
                // conversion error is caught and returned like any other failure.
                var persistance = request.Groupe.ToGroupePersistantBinaire();
                var jeton = Converter.ToJeton(request.Jeton);
                // The registry call returns nothing here, so success means only that no exception
                // was thrown.
                PersistanceSessionRegistry
                    .AjouterDiffusionPersistanceMySystem(request.TypeDiffusion.ToEnum(), request.IsDossier,
                        request.Id,
                        request.IdParent, jeton, persistance);

                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }
        /// <summary>
        /// Locks a diffusion on behalf of the token's owner; success is reported when the registry
        /// call does not throw.
        /// </summary>
        public override Task<RetourAvecErreurProto> VerrouillerDiffusion(VerrouillerDiffusionRequest request, ServerCallContext context)
        {
            try
            {
                var jeton = Converter.ToJeton(request.Jeton);
                PersistanceSessionRegistry
                    .VerrouillerDiffusion(request.IdDiffusion, jeton);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }
        /// <summary>
        /// Releases a diffusion lock for the given token; as with locking, only an exception
        /// produces an error.
        /// </summary>
        public override Task<RetourAvecErreurProto> DeverrouillerDiffusion(DeverrouillerDiffusionRequest request, ServerCallContext context)
        {
            try
            {
                var jeton = Converter.ToJeton(request.Jeton);
                PersistanceSessionRegistry
                    .DeverrouillerDiffusion(request.IdDiffusion, jeton);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }
        /// <summary>
        /// Locks a dashboard by id for the caller's token, converting any exception into an error
        /// result.
        /// </summary>
        public override Task<RetourAvecErreurProto> VerrouillerDashboard(VerrouillerDashboardRequest request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = Converter.ToJeton(request.Jeton);
                PersistanceSessionRegistry
                    .VerrouillerDashBoard(request.IdDashboard, jeton);

	            return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
			}
			catch (Exception ex)
			{
                Journal.EcrireException(ex);
				return Task.FromResult(new RetourAvecErreur(ex).ToProto());
			}
        }
        /// <summary>
        /// Unlocks a dashboard by id for the caller's token, converting any exception into an error
        /// result.
        /// </summary>
        public override Task<RetourAvecErreurProto> DeverrouillerDashboard(DeverrouillerDashboardRequest request, ServerCallContext context)
        {
            try
            {
                Jeton jeton = Converter.ToJeton(request.Jeton);
                PersistanceSessionRegistry
                    .DeverrouillerDashBoard(request.IdDashboard, jeton);

                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }
        /// <summary>
        /// Returns the registry's locked diffusions, each key paired with the token that holds it.
        /// </summary>
        public override Task<GetDiffusionsVerrouilledResponse> GetDiffusionsVerrouilled(Empty empty, ServerCallContext context)
        {
            try
            {
                var diffusionsVerrouillees = PersistanceSessionRegistry
                    .GetDiffusionsVerrouillees();

                var response = new GetDiffusionsVerrouilledResponse();
                // Each Jeton value is converted to its proto form while the keys are copied
                // unchanged.
                response.Retour.Add(diffusionsVerrouillees.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToProto()));
                // Erreur is set to success explicitly, so clients can read it the same way as on
                // failure.
                response.Erreur = RetourAvecErreur.OperationReussie.ToProto();

                return Task.FromResult(response
);			}
			catch (Exception ex)
			{
                Journal.EcrireException(ex);
				// On exception the map is left empty and only the error is sent.
				return Task.FromResult(new GetDiffusionsVerrouilledResponse
				{
					Erreur = new RetourAvecErreur<Dictionary<string, Jeton>>(ex).ToProto()
				});
            }
        }
	}
}
