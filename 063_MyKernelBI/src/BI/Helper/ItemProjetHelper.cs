/*
 * Extension methods that flatten a tree of project items and filter the flattened sequence by item
 * type or by product key. Every method starts from EnumererArbreItemProjet, which hands the
 * traversal to EnumererArbre with Dossier and List<ItemProjetBase> as type arguments, and then
 * narrows the result with OfType, a type test or FiltrerElementsExtension.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;


namespace MyKernel.BI.BI.Helper
{
    public static class ItemProjetHelper
    {

        public static IEnumerable<ItemProjetBase> EnumererArbreItemProjet(this IEnumerable<ItemProjetBase> enumere)
            => enumere.EnumererArbre<ItemProjetBase, Dossier, List<ItemProjetBase>>();

        public static IEnumerable<T> EnumererArbreOfType<T>(this IEnumerable<ItemProjetBase> enumere)
                    => enumere.EnumererArbreItemProjet().OfType<T>();

        /// <summary>
        /// Obtenir uniquement les modèles
        /// </summary>
        public static IEnumerable<Modele> EnumererArbreModele(this IEnumerable<ItemProjetBase> enumere)
            => enumere.EnumererArbreItemProjet().Where(x => x is Modele).Cast<Modele>();


        public static IEnumerable<ConnexionBase> EnumererArbreConnexionBase(this IEnumerable<ItemProjetBase> enumere)
            => enumere.EnumererArbreItemProjet().OfType<ConnexionBase>();

        /// <summary>
        /// Two-stage filter: first ConnexionBase, then the database subtype;
        /// EnumererArbreConnexionWebService does the same for web services.
        /// </summary>
        public static IEnumerable<ConnexionBaseDeDonnee> EnumererArbreConnexionBaseDeDonnee(this IEnumerable<ItemProjetBase> enumere)
            => enumere.EnumererArbreConnexionBase().OfType<ConnexionBaseDeDonnee>();

        public static IEnumerable<ConnexionWebService> EnumererArbreConnexionWebService(this IEnumerable<ItemProjetBase> enumere)
            => enumere.EnumererArbreConnexionBase().OfType<ConnexionWebService>();

        /// <summary>
        /// Enumerer l'arbre des dossiers
        /// </summary>
        public static IEnumerable<Dossier> EnumererArbreDossier(this IEnumerable<ItemProjetBase> enumere)
            => enumere.EnumererArbreItemProjet().Where(x => x is Dossier).Cast<Dossier>();


        /// <summary>
        /// Filtering by cleProduit is left to FiltrerElementsExtension and is applied to the whole
        /// flattened tree.
        /// </summary>
        public static IEnumerable<ItemProjetBase> EnumererArbreItemProjetExtension(this IEnumerable<ItemProjetBase> enumere, string cleProduit)
                    => enumere.EnumererArbreItemProjet().FiltrerElementsExtension(cleProduit);

        /// <summary>
        /// Yields only the Dossier items, giving the same sequence as EnumererArbreDossier;
        /// connection items are not included.
        /// </summary>
        public static IEnumerable<Dossier> EnumererArbreDossierEtConnexion(this IEnumerable<ItemProjetBase> enumere)
            => enumere.EnumererArbreItemProjet().OfType<Dossier>();


    }
}
