using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using Grpc.Core;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Processus;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using TelbeZa.RPC;

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur
    {
        /// <summary>
        /// The workbooks of a diffusion whose reports carry a highlight alert (65's RetrouverAlertesAsync): each file named
        /// in the diffusion's folder of the project's Messenger data, or at its absolute path under the connection's identity.
        /// </summary>
        public override async Task<RetrouverAlertesResponse> RetrouverAlertes(RetrouverAlertesRequest request, ServerCallContext context)
        {
            try
            {
                var session = PersistanceSessionRegistry.GetCallBackHandler(MyGrpcHelper.GetCleSession(context));
                var retour = await Task.Run(() => CollectClasseursFromFolders(request.NomDiffusion, request.ListeFichiersExcel,
                    request.GpIdentifiantConnexion.ToGroupePersistantBinaire(), session.ObtenirConfigurationMySystemLocal(), session.GetJeton()));
                if (!retour.TryGetRetour(out var classeurs))
                    return new RetrouverAlertesResponse { Erreur = ConverterIdentityHelper.ToProto(retour) };
                return new RetrouverAlertesResponse { Classeurs = new ClasseursProto { Liste = { classeurs.Select(c => c.ToProto()) } } };
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetrouverAlertesResponse { Erreur = ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)) };
            }
        }

        /// <summary>
        /// The alert finder: a workbook's reports whose fields carry a highlight alert, as the alert test reads them, by sheet
        /// (the report's cell and name).
        /// </summary>
        private static class RetrouveurAlerte
        {
            internal static RetourAvecErreur<ClasseurDTO> RangesReportPossedeAlerte(IManagerReport execution, string cheminClasseur)
            {
                if (!FileHelper.IsFichierExiste(cheminClasseur))
                    return new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, PathHelper.GetNomFichier(cheminClasseur, true))).ToRetour<ClasseurDTO>();

                using var ouverture = FabriqueTableur.OuvrirClasseur(TableurApplication.TableurSecondaire, cheminClasseur, false, true, EnumFiger.DeclencheManuellement, false);
                if (!ouverture.IsOperationReussie)
                    return ouverture.ToRetourAvecErreur().ToRetour<ClasseurDTO>();

                var ranges = ProcessusReporting.GetReportsClasseur(ouverture.Retour, range => RetourAvecErreurHelper.Create(true));
                if (!ranges.IsOperationReussie)
                    return ranges.ToRetourAvecErreur().ToRetour<ClasseurDTO>();

                var classeur = new ClasseurDTO(PathHelper.GetNomFichier(cheminClasseur, true));
                var actions = EnumAlerteAvancedHelper.GetAlertesSurbrillanceCondition().ToList();
                foreach (var range in ranges.Retour)
                {
                    if (!FabriqueReport.CreerFromCommentaire(range.Commentaire, execution, string.Empty).TryGetRetour(out ReportBuilder report)
                        || !GetChampsAlerte(report).Any(c => actions.Contains(c.ActionAlerte)))
                        continue;

                    FeuilleDTO feuille = classeur.Feuilles.Find(f => f.Nom == range.NomFeuille);
                    if (feuille == null)
                        classeur.Feuilles.Add(feuille = new FeuilleDTO(range.NomFeuille));
                    feuille.Cellules.Add(new CelluleDTO(range.Adresse, report.Nom));
                }

                return RetourAvecErreurHelper.Create(classeur);
            }

            private static IEnumerable<ChampReport> GetChampsAlerte(ReportBuilder report) => report.TypeReport switch
            {
                EnumTypeReport.Indicateur or EnumTypeReport.IndicateurDynamique => report.ChampIndicateurs.GetListActifs(),
                EnumTypeReport.Listing or EnumTypeReport.ListingDynamique => report.ChampListings.GetListActifs(),
                EnumTypeReport.Texte => report.ChampCellules.GetListActifs(),
                _ => []
            };
        }
    }
}
