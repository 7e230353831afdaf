/*
 * Serves dashboard-related data for a server: it lists a login's Center projects, resolves users
 * by licence id, filters a project's dashboard tree down to what a user may publish, looks up one
 * dashboard and pushes extension data into its report sources, adds creator names to distribution
 * executions, and reads a distribution file into memory for download. The extension list for each
 * project name is fetched through Authentification by LoadExtensions, wrapped with Memoiser in the
 * static constructor, and shared by FindDashboard and GenererInfoExtension. ViderCacheExtension
 * rebuilds that wrapper. Each method that needs Authentification creates, initialises and disposes
 * its own instance.
 */
using MyBuilder.BI.BI.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.Engine.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.Server;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.ProjetPageFW;
using MyKernel.BI.Securite.Classe;
using MyPersistanceCenter.Interface;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyTranslation.FW;

namespace VelmeRex.Server.Helper
{
    public static class ProjetDashboardHelper
    {
        /// <summary>
        /// Delegate keyed by project name, shared by FindDashboard and GenererInfoExtension;
        /// InitMemoizedLoader replaces it as a whole rather than editing it.
        /// </summary>
        private static System.Func<string, RetourAvecErreur<System.Collections.Generic.IReadOnlyList<ExtensionDTO>>> MemoizedExtensionsLoader;
        /// <summary>
        /// Runs before any member is used, so MemoizedExtensionsLoader is never null when
        /// FindDashboard or GenererInfoExtension call it.
        /// </summary>
        static ProjetDashboardHelper()
        {
            InitMemoizedLoader();
        }

        /// <summary>
        /// A new wrapper is built on every call, so results held by the previous wrapper can no
        /// longer be reached through the field.
        /// </summary>
        private static void InitMemoizedLoader()
        {
            MemoizedExtensionsLoader = new System.Func<string, RetourAvecErreur<System.Collections.Generic.IReadOnlyList<ExtensionDTO>>>(LoadExtensions).Memoiser();
        }
        /// <summary>
        /// Four lookups run in order (account name, account info, licence user, projects), and each
        /// needs the previous result. The first failure returns a one-entry list of the form
        /// login+message+detail instead of the project list.
        /// </summary>
        public static RetourAvecErreur<System.Collections.Generic.List<string>> GetProjects(string login, int idCompte, int idUserLicence)
        {
            using var authentification = new Authentification();
            authentification.Initialiser();
            var resultNomCompte = authentification.GetNomCompteById(idCompte);
            if (!resultNomCompte.IsOperationReussie)
            {
                return new List<string> { login + "+" + resultNomCompte.MessageErreur + "+" + resultNomCompte.DetailErreur };
            }
            var nomCompte = resultNomCompte.Retour;
            using var interfaceLicence = FabriquePersistanceLicence.Fabriquer();
            var infoCompteResult = authentification.GetInfoCompteStatic(nomCompte, login, interfaceLicence);
            if(!infoCompteResult.IsOperationReussie)
            {
                return new List<string> { login + "+" + infoCompteResult.MessageErreur + "+" + infoCompteResult.DetailErreur };
            }
            var resultUserLicence = authentification.GetUserById(idUserLicence);
            if (!resultUserLicence.IsOperationReussie )
            { 
                return new List<string> { login + "+" + resultUserLicence.MessageErreur + "+" + resultUserLicence.DetailErreur };
            }
            var userLicence = resultUserLicence.Retour;
            // Projects are requested for the Center product; when the licence user is null, an
            // empty Sid is passed.
            var resultListeProjet = authentification.GetProjets(infoCompteResult.Retour!, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Center, idUserLicence, login, userLicence?.Sid ?? string.Empty);
            if (!resultListeProjet.IsOperationReussie)
            {
                return new List<string> { login + "+" + resultListeProjet.MessageErreur + "+" + resultListeProjet.DetailErreur };
            }
            var result = new List<string>();
            var listProjet = resultListeProjet.Retour;
            if(listProjet != null)
            {
                // Only projects flagged IsCenter are kept, each formatted as IdSain~Nom, e.g.
                // IdSain "p1" and Nom "Sales" give "p1~Sales". A null project list yields an empty
                // result.
                result.AddRange(from p in listProjet where p.IsCenter select p.IdSain + "~" + p.Nom);
            }
            return result;
        }

        public static RetourAvecErreur<UserLicenceDTO> GetUtilisateurByIdLicence(int idUserLicence)
        {
            using var authentification = new Authentification();
            authentification.Initialiser();
            var result = authentification.GetUserById(idUserLicence);
            return result;
        }

        public static RetourAvecCodeErreur<System.Collections.Generic.List<DashboardBase>> GetAllDashboards(ProjetPage projet, Utilisateur utilisateurLogged)
        {
            return CreateDashboardEnumerable(projet.Dashboards, projet.GestionUtilisateurs, utilisateurLogged).ToList();
        }

        /// <summary>
        /// Walks the dashboard tree lazily and recursively. A leaf is kept only if IsPubliable
        /// passes for the user. A group is kept only when at least one descendant survives, so
        /// empty or fully hidden groups disappear. Example: a group holding two dashboards, one
        /// publishable, comes back as a copy holding that one.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<DashboardBase> CreateDashboardEnumerable(System.Collections.Generic.IEnumerable<DashboardBase> listes, GestionUtilisateurs gu, Utilisateur ut)
        {
            foreach (var d in listes)
            {
                if (d is DashboardGroupe dg)
                {
                    var childs = CreateDashboardEnumerable(dg.Liste, gu, ut).ToList();
                    if (childs.Any())
                    {
                        // The returned group is a copy whose Liste is refilled with the filtered
                        // children only.
                        var copy = MyKernel.BI.BI.Helper.Cloneur.Cloner(dg);
                        copy.Liste.Clear();
                        copy.Liste.AddRange(childs);
                        yield return copy;
                    }
                }
                else if (d.IsPubliable(gu, ut))
                {
                    yield return d;
                }
            }
        }

        /// <summary>
        /// Rebuilding the loader must come first so that later extension requests go through a new
        /// wrapper; the authentication base is then reinitialised.
        /// </summary>
        public static void ViderCacheExtension()
        {
            InitMemoizedLoader();
            using var authentification = new Authentification();
            authentification.Initialiser();
            authentification.InitialiserBase();
        }

        /// <summary>
        /// Embedded mode matches by Nom against dashboardEmbeddedId; otherwise the lookup is by
        /// identifier against dashboardId, over the flattened dashboard tree.
        /// </summary>
        private static RetourAvecCodeErreur<Dashboard> FindDashboard(ProjetPage projet, string dashboardId, Utilisateur utilisateurLogged, bool isEmbedded, string dashboardEmbeddedId)
        {
            Dashboard dashboard;
            if (isEmbedded) dashboard = NomHelper.GetByNomOrDefault(projet.Dashboards.EnumererDashboardBase().OfType<Dashboard>(), dashboardEmbeddedId, d => d.Nom);
            else dashboard = IdentifiableHelper.GetByIdentifiant(projet.Dashboards.EnumererDashboardBase().OfType<Dashboard>(), dashboardId);

            if (dashboard is null)
            {
                return new RetourAvecCodeErreur<Dashboard>(nameof(ProjetDashboardHelper), string.Format(MyTranslation.FW.Traduction.rs_LeDashboardXpasRetrouve, dashboardId, projet.Nom), null);
            }

            // Access is granted without a check when there is no logged user or the call is
            // embedded. Otherwise the project's user rules decide.
            bool isPubliable = utilisateurLogged is null|| isEmbedded || dashboard.IsPubliable(projet.GestionUtilisateurs, utilisateurLogged);
            // Extensions are loaded before the access result is acted on; a load failure returns
            // an error result with no message text.
            var resultExtension = MemoizedExtensionsLoader(projet.Nom);
            if (!resultExtension.IsOperationReussie)
            {
                return new RetourAvecCodeErreur<Dashboard>(nameof(ProjetDashboardHelper), null, null);
            }

            foreach (var reportCenter in dashboard.EnumererReportsEtConditions())
            {
                // Covers every report and sub-report under the dashboard's reports and conditions;
                // items that are not IModeleSource become null and fail the pattern test below.
                foreach (var source in reportCenter.GetReportEtSousReports().Select(r => r as IModeleSource))
                {
                    if (source is IInfoExtension iInfo)
                    {
                        iInfo.SetProprietesInside(resultExtension.Retour);
                    }
                }
            }
            // Reaching this branch means utilisateurLogged is not null, since a null user makes
            // isPubliable true, so reading Login is valid here.
            if (!isPubliable)
            {
                return new RetourAvecCodeErreur<Dashboard>(nameof(ProjetDashboardHelper), string.Format(MyTranslation.FW.Traduction.rs_UserXPasAccessDashboardYProjetZ, utilisateurLogged.Login, dashboard.Nom, projet.Nom), null);
            }
            return dashboard;
        }

        /// <summary>
        /// On success the dashboard is returned directly; on failure a new result copies the
        /// success flag, error code, message and detail from the FindDashboard result.
        /// </summary>
        public static RetourAvecCodeErreur<Dashboard> GetDashboardById(ProjetPage projet, Utilisateur utilisateur, bool isEmbedded, string dashboardId, string dashboardEmbeddedId)
        {
            var retour = FindDashboard(projet, dashboardId, utilisateur, isEmbedded, dashboardEmbeddedId);
            if (retour.TryGetRetour(out var dashboard))
            {
                return dashboard;
            }
            else
            {
                return new RetourAvecCodeErreur<Dashboard>(null, retour.IsOperationReussie, retour.CodeErreur, retour.MessageErreur, retour.DetailErreur, false);
            }
        }

        /// <summary>
        /// The target of the memoized wrapper; a failed lookup keeps its error information through
        /// ToRetour.
        /// </summary>
        private static RetourAvecErreur<System.Collections.Generic.IReadOnlyList<ExtensionDTO>> LoadExtensions(string nomProjet)
        {
            using var authentification = new Authentification();
            authentification.Initialiser();
            var extensionsResult = authentification.GetExtensions(nomProjet);

            if (!extensionsResult.IsOperationReussie)
            {
                return extensionsResult.ToRetour<System.Collections.Generic.IReadOnlyList<ExtensionDTO>>();
            }
            return extensionsResult.Retour;
        }

        /// <summary>
        /// Changes the DTOs returned by persistence in place. A file's creator display name is set
        /// only when it is non-empty, the distribution has a Createurs list, and the name is not
        /// already in it. Example: with Createurs ["Ann"], a file created by Ann is left unchanged,
        /// and one created by Bob gets NomCreateur "Bob".
        /// </summary>
        public static RetourAvecCodeErreur<System.Collections.Generic.List<MyPersistanceCenter.Interface.Classes.DTO.DistributionExecutionDTO>> GetDistributionsByUserLogin(ProjetPage projet, MyPersistanceCenter.Interface.IPersistanceCenter persistanceCenter, string login, string idLicence)
        {
            string nomCreateur;

            var retourDistributions = persistanceCenter.GetDistributionsByUserLogin(login, idLicence);
            if (!retourDistributions.TryGetRetour(out var distributionExecutionsDTO))
            {
                return retourDistributions.ToRetour<System.Collections.Generic.List<MyPersistanceCenter.Interface.Classes.DTO.DistributionExecutionDTO>>(nameof(ProjetDashboardHelper));
            }
            foreach (var distribution in distributionExecutionsDTO)
            {
                foreach (var fileExecution in distribution.FileExecutionsDTO)
                {
                    nomCreateur = GestionUtilisateursHelper.GetNomAffichedModulable(projet.GestionUtilisateurs.GetUtilisateurByIdentifiant(fileExecution.CreateurId), false, true);
                    if (!string.IsNullOrEmpty(nomCreateur) && distribution.Createurs != null && !distribution.Createurs.Contains(nomCreateur))
                    {
                        fileExecution.NomCreateur = nomCreateur;
                    }
                }
            }
            return distributionExecutionsDTO;
        }
        /// <summary>
        /// Looks up the file record for the distribution, login and execution, then copies the
        /// whole file at its stored path into memory. It returns the stream, the extension mapped
        /// by WindowsToGoogle, and a file name with its variables resolved.
        /// </summary>
        public static RetourAvecErreur<(MemoryStream, string, string)> TelechargerFichierDistribution(ProjetPage projet, MyPersistanceCenter.Interface.IPersistanceCenter persistanceCenter, string login, string idUserLicence, int executionId, string distributionId)
        {
            var memoryStream = new MemoryStream();

            var resultFileDownload = persistanceCenter.GetFichierATelecharger(distributionId, login, executionId);
            if (!resultFileDownload.TryGetRetour(out var fileDownload))
            {
                return new RetourAvecErreur<(MemoryStream, string, string)>(resultFileDownload);
            }
            // The user found by login is the one whose values fill the variables in the stored
            // file name.
            var utilisateurLogged = UtilisateurHelper.GetByLogin(projet.GestionUtilisateurs.Utilisateurs, login);
            var nomDeFichier = BuildDownloadFileName(fileDownload, utilisateurLogged);
            // The file stream is disposed when the method returns; the copied MemoryStream goes to
            // the caller.
            using var stream = new FileStream(fileDownload.Chemin, FileMode.Open, FileAccess.Read);
            stream.CopyTo(memoryStream);
            var retourResult = (memoryStream, fileDownload.Extension.WindowsToGoogle(), nomDeFichier);
            return retourResult;
        }

        private static string BuildDownloadFileName(MyPersistanceCenter.Interface.Classes.DTO.DistributionFileDTO fileDownload, Utilisateur user)
        {
            // Variables in the name are resolved against the current local time and the given
            // user. All other context arguments are empty.
            var nomDeFichier = EnumVariablesHelper.TraiterChaineAvecVariables(fileDownload.Nom, user, string.Empty, string.Empty, string.Empty, System.DateTime.Now, false, string.Empty, null, string.Empty, string.Empty, new List<EnumVariables>());
            return nomDeFichier;
        }

        /// <summary>
        /// Builds the extension status shown for an item. IsExtension is true when the item has a
        /// commercial licence, is locked, or inherits a lock. The licence state comes from checking
        /// the item against the project's cached extensions, and an extension load failure is
        /// passed on.
        /// </summary>
        public static RetourAvecErreur<CenterInfoExtension> GenererInfoExtension(string nomProjet, IInfoExtension item)
        {
            var infoExtension = new CenterInfoExtension
            {
                IdExtension = item.InfoExtension.IdExtension,
                IsExtension = item.InfoExtension.IsLicenceCommerciale || item.InfoExtension.IsVerrouilled || item.InfoExtension.Heritage.IsItemVerrouilled,
                Name = item.InfoExtension.NomExtension,
                IsLicenseCommercial = item.InfoExtension.IsLicenceCommerciale,
                ContactExtension = item.InfoExtension.CoordonneesContactExtension

            };

            var resultLicenceCommerciale = MemoizedExtensionsLoader(nomProjet);
            if (!resultLicenceCommerciale.IsOperationReussie)
            {
                return resultLicenceCommerciale.ToRetour<CenterInfoExtension>();
            }

            // A valid extension clears IsLicenseInactive. When the check fails but still outputs
            // an extension DTO, the rental-expiry flag is copied from that DTO.
            if (item.HasExtensionValide(resultLicenceCommerciale.Retour).TryGetRetour(out var extensionDTO))
            {
                infoExtension.IsLicenseInactive = false;
            }
            else
            {
                infoExtension.IsLicenseInactive = true;
                if (extensionDTO is not null)
                {
                    infoExtension.IsLicenceLocativeExpired = extensionDTO.IsLocationExpired;
                }
            }
            return infoExtension;
        }
    }
}
