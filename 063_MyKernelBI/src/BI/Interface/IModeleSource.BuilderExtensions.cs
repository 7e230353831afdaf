using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Calls of 030's report on its source model (the report reads the model through IModeleSource,
    /// the project and the filters belong to the kernel's Modele; a model of another kind has neither).
    /// </summary>
    public static class IModeleSourceBuilderExtensions
    {
        /// <summary>Le projet du modèle (null pour un modèle hors projet).</summary>
        public static Projet GetProjet(this IModeleSource modele) => (modele as ItemProjetBase)?.GetProjet();

        /// <summary>Filtres where du modèle pour un report : ceux de l'utilisateur et du modèle, sans le filtre d'insertion de l'ETL.</summary>
        public static void RemplirFiltreWherePourSelect(this IModeleSource modele, FiltreGroupe parent, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
            => (modele as Modele)?.RemplirFiltreWherePourSelect(parent, gestionUtilisateurs, utilisateur, false, true);

        public static IEnumerable<Filtre> GetFiltreWherePourSelectAPlat(this IModeleSource modele, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
            => (modele as Modele)?.GetFiltreWherePourSelectAPlat(gestionUtilisateurs, utilisateur, false, true) ?? Enumerable.Empty<Filtre>();

        public static void RemplirFiltreHavingPourSelect(this IModeleSource modele, FiltreGroupe parent)
            => (modele as Modele)?.RemplirFiltreHavingPourSelect(parent);
    }
}
