using System.Collections.Generic;
using System.Linq;
using MyAdministrator.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyMessenger.BI.BI.Classe;
using VelmeRex.BI.Classe;

namespace MyAdministrator.BI.Helpers
{
    /// <summary>
    /// Représente la classe des helpers pour la suppression d'un extension
    /// </summary>
    public static class ExtensionSupprimerHelper
    {
        #region Méthodes publiques
        /// <summary>
        /// Récupérer les éléments à supprimer de l'extension selon;
        /// </summary>
        /// <param name="extensionASupprimer">L'extension a supprimé.</param>
        /// <param name="projetAdministrator">Le projet adminstrator</param>
        /// <param name="projetExtension">Le projet extension souche</param>
        public static void RecupererElementsASupprimer(this ExtensionASupprimer extensionASupprimer, ProjetAdministrator projetAdministrator, ProjetExtension projetExtension)
        {
            // Each list holds only items that carry the extension's product key and also match an
            // item of the source extension project by identifier, name or profile id, with case
            // ignored under the current culture.
            extensionASupprimer.ListeModelesASupprimed         = GetListeModelesASupprimer(projetAdministrator, projetExtension);
            extensionASupprimer.ListeDashboardASupprimed       = GetListeDashboardsASupprimer(projetAdministrator, projetExtension);
            extensionASupprimer.ListeDiffusionASupprimed       = GetListeDuffusionASupprimer(projetAdministrator, projetExtension);
            extensionASupprimer.ListeEtlASupprimed             = GetListeEtlASupprimer(projetAdministrator, projetExtension);
            extensionASupprimer.ListeProgrammationsASupprimed  = GetListeProgrammationsASupprimer(projetAdministrator, projetExtension);
#if AUTRE_VERSION_PROJET
            extensionASupprimer.ListeGroupesASupprimed         = GetListeUtilisateurGroupesASupprimer(projetAdministrator, projetExtension);
            extensionASupprimer.ListeAttributsASupprimed       = GetListeAttributsASupprimer(projetAdministrator, projetExtension);
#endif
        }

        /// <summary>
        /// Méthode permetttant de récupérer les élements a supprimer selon
        /// un cle produit
        /// </summary>
        public static void RecupererElementsASupprimer(this ExtensionASupprimer extensionASupprimer, ProjetAdministrator projetAdministrator, string cleProduit)
        {
            // This overload matches on the product key alone, so every item carrying that key is
            // selected, even one that has no counterpart in an extension project.
            extensionASupprimer.ListeModelesASupprimed         = ItemProjetHelper.EnumererArbreModele(projetAdministrator.Liste).Where(modele => string.Equals(modele.InfoExtension?.CleProduit, cleProduit)).ToList();
            extensionASupprimer.ListeDashboardASupprimed       = projetAdministrator.ProjetPage.Dashboards.EnumererDashboards().Where(dashboard => string.Equals(dashboard.InfoExtension?.CleProduit, cleProduit)).ToList();
            extensionASupprimer.ListeDiffusionASupprimed       = projetAdministrator.ProjetMessenger.Diffusions.EnumererDiffusionOfType<DiffusionCenterBE>().Where(diffusion => string.Equals(diffusion.InfoExtension?.CleProduit, cleProduit)).ToList();
            extensionASupprimer.ListeEtlASupprimed             = projetAdministrator.ProgrammesETLs.Where(etl => string.Equals(etl.InfoExtension?.CleProduit, cleProduit)).ToList();
            extensionASupprimer.ListeProgrammationsASupprimed  = projetAdministrator.Programmations.Where(prg => string.Equals(prg.InfoExtension?.CleProduit, cleProduit)).ToList();
            extensionASupprimer.ListeGroupesASupprimed         = projetAdministrator.GestionUtilisateurs.Groupes.Where(gr => string.Equals(gr.InfoExtension?.CleProduit, cleProduit)).ToList();
#if AUTRE_VERSION_PROJET
            extensionASupprimer.ListeAttributsASupprimed       = projetAdministrator.Attributs.Where(att => string.Equals(att.InfoExtension?.CleProduit, cleProduit)).ToList();
#endif
        }

        /// <summary>
        /// Récupérer les modèles à supprimée de l'extension
        /// </summary>
        /// <param name="projetAdministrator">Le projet adminstrator</param>
        /// <param name="projetExtension">Le projet extension souche</param>
        private static List<Modele> GetListeModelesASupprimer(ProjetAdministrator projetAdministrator, ProjetExtension projetExtension)
        {
            // The extension tree is flattened once into a list, so the Any below doesn't enumerate
            // it again for each candidate.
            List<Modele> listeModeles = ItemProjetHelper.EnumererArbreModele(projetExtension.ListeModeles).ToList();

            // Filters by product key first, then by identifier. An empty extension tree gives an
            // empty result.
            return ItemProjetHelper.EnumererArbreModele(projetAdministrator.Liste).Where(modele => string.Equals(modele.InfoExtension?.CleProduit, projetExtension.CleProduit)).Where(modele => listeModeles.Any(modele1 => string.Equals(modele1.Identifiant, modele.Identifiant, System.StringComparison.CurrentCultureIgnoreCase))).ToList();
        }

        /// <summary>
        /// Récupérer les liste de dashboards à supprimée de l'extension
        /// </summary>
        /// <param name="projetAdministrator">Le projet adminstrator</param>
        /// <param name="projetExtension">Le projet extension souche</param>
        private static List<Dashboard> GetListeDashboardsASupprimer(ProjetAdministrator projetAdministrator, ProjetExtension projetExtension)
        {
            // The extension's dashboards are materialised once for the same reason as the models.
            List<Dashboard> listeDashboards = projetExtension.ListeDashboards.EnumererDashboards().ToList();

            return projetAdministrator.ProjetPage.Dashboards.EnumererDashboards().Where(dashboard => string.Equals(dashboard.InfoExtension?.CleProduit, projetExtension.CleProduit)).Where(dashboard => listeDashboards.Any(dashboard1 => string.Equals(dashboard1.Identifiant, dashboard.Identifiant, System.StringComparison.CurrentCultureIgnoreCase))).ToList();
        }

        /// <summary>
        /// Récupérer la liste de diffusion à supprimer de l'extension
        /// </summary>
        /// <param name="projetAdministrator">Le projet adminstrator</param>
        /// <param name="projetExtension">Le projet extension souche</param>
        private static List<DiffusionCenterBE> GetListeDuffusionASupprimer(ProjetAdministrator projetAdministrator, ProjetExtension projetExtension)
        {
            // Only diffusions of type DiffusionCenterBE are considered, matched to the extension's
            // local diffusions by name rather than identifier.
            List<DiffusionLocal> listeDiffusions = projetExtension.ListeDiffusions.EnumererDiffusion().ToList();

            return projetAdministrator.ProjetMessenger.Diffusions.EnumererDiffusionOfType<DiffusionCenterBE>().Where(diffusion => string.Equals(diffusion.InfoExtension?.CleProduit, projetExtension.CleProduit)).Where(diffusion => listeDiffusions.Any(diffusion1 => string.Equals(diffusion1.Nom, diffusion.Nom, System.StringComparison.CurrentCultureIgnoreCase))).ToList();
        }

        /// <summary>
        /// Récupérer la liste des ETLs à supprimée de l'extension
        /// </summary>
        /// <param name="projetAdministrator">Le projet adminstrator</param>
        /// <param name="projetExtension">Le projet extension souche</param>
        private static List<ProgrammeEtl> GetListeEtlASupprimer(ProjetAdministrator projetAdministrator, ProjetExtension projetExtension)
        {
            // Matched by name. projetExtension.ListeETL is enumerated again for each candidate
            // ETL.
            return projetAdministrator.ProgrammesETLs.Where(etl => string.Equals(etl.InfoExtension?.CleProduit, projetExtension.CleProduit)).Where(etl => projetExtension.ListeETL.Any(etl1 => string.Equals(etl1.Nom, etl.Nom, System.StringComparison.CurrentCultureIgnoreCase))).ToList();
        }

        /// <summary>
        /// Récupérer la liste des programmations à supprimée de l'extension
        /// </summary>
        /// <param name="projetAdministrator">Le projet adminstrator</param>
        /// <param name="projetExtension">Le projet extension souche</param>
        private static List<Programmation> GetListeProgrammationsASupprimer(ProjetAdministrator projetAdministrator, ProjetExtension projetExtension)
        {
            return projetAdministrator.Programmations.Where(pg => string.Equals(pg.InfoExtension?.CleProduit, projetExtension.CleProduit)).Where(pg => projetExtension.ListeProgrammations.Any(pg1 => string.Equals(pg1.Nom, pg.Nom, System.StringComparison.CurrentCultureIgnoreCase))).ToList();
        }

#if AUTRE_VERSION_PROJET
        /// <summary>
        /// Récupérer la liste des groupes d'utilisateurs à supprimée de l'extension
        /// </summary>
        /// <param name="projetAdministrator">Le projet adminstrator</param>
        /// <param name="projetExtension">Le projet extension souche</param>
        private static List<UtilisateurGroupe> GetListeUtilisateurGroupesASupprimer(ProjetAdministrator projetAdministrator, ProjetExtension projetExtension)
        {
            // Groups are matched by IdProfil, not by name.
            return projetAdministrator.GestionUtilisateurs.Groupes.Where(gr => string.Equals(gr.InfoExtension?.CleProduit, projetExtension.CleProduit)).Where(gr => projetExtension.UtilisateurGroupes.Any(gr1 => string.Equals(gr1.IdProfil, gr.IdProfil, System.StringComparison.CurrentCultureIgnoreCase))).ToList();
        }

        /// <summary>
        /// Récupérer la liste des attributs a supprimée de l'extension
        /// </summary>
        /// <param name="projetAdministrator">Le projet adminstrator</param>
        /// <param name="projetExtension">Le projet extension souche</param>
        private static List<Attribut> GetListeAttributsASupprimer(ProjetAdministrator projetAdministrator, ProjetExtension projetExtension)
        {
            // Attributes are matched by name. Attributes with the same product key but other names
            // are kept.
            return projetAdministrator.Attributs.Where(att => string.Equals(att.InfoExtension?.CleProduit, projetExtension.CleProduit)).Where(att => projetExtension.ListeAttributs.Any(att1 => string.Equals(att1.Nom, att.Nom, System.StringComparison.CurrentCultureIgnoreCase))).ToList();
        }
#endif
        #endregion
    }
}
