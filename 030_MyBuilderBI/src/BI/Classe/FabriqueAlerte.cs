using System;
using System.Collections.Generic;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Fabrique d'objets de type Alerte.
    /// </summary>
    public static class FabriqueAlerte
    {
        #region Attributs

        /// <summary>
        /// One registry per constructor signature, keyed by alert category. The registries are
        /// static and unsynchronised, so registration should finish before Fabriquer is used.
        /// </summary>
        private static readonly Dictionary<MyEnum.EnumCategorieTypeAlerte, Func<Alerte>> _dicSansParametre = new Dictionary<MyEnum.EnumCategorieTypeAlerte, Func<Alerte>>();
        private static readonly Dictionary<MyEnum.EnumCategorieTypeAlerte, Func<ChampReport, Alerte>> _dicAvecChampReport = new Dictionary<MyEnum.EnumCategorieTypeAlerte, Func<ChampReport, Alerte>>();

        #endregion

        #region Public

        /// <summary>
        /// Associe un constructeur sans paramètre pour une catégorie donnée du champ report.
        /// </summary>
        /// <param name="categorie">Catégorie du champ report</param>
        /// <param name="constructeur">Constructeur sans paramètre associé.</param>
        public static void Initialiser(MyEnum.EnumCategorieTypeAlerte categorie, Func<Alerte> constructeur)
        {
            // Only the first registration for a category counts; later ones are ignored without
            // any error.
            if (!_dicSansParametre.ContainsKey(categorie))
                _dicSansParametre.Add(categorie, constructeur);
        }

        /// <summary>
        /// Associe un constructeur avec une instance de champ report pour une catégorie donnée du champ report.
        /// </summary>
        /// <param name="categorie">Catégorie du champ report</param>
        /// <param name="constructeur">Constructeur avec une instance de champ report associé.</param>
        public static void Initialiser(MyEnum.EnumCategorieTypeAlerte categorie, Func<ChampReport, Alerte> constructeur)
        {
            if (!_dicAvecChampReport.ContainsKey(categorie))
                _dicAvecChampReport.Add(categorie, constructeur);
        }

        /// <summary>
        /// Méthode permettant de récuperer une instance d'un objet de type Alerte sans passer d'instance de champ reporte.
        /// </summary>
        /// <typeparam name="T">Type à récupérer.</typeparam>
        /// <param name="categorie">Catégorie d'alerte</param>
        /// <returns>Instance de type Alerte.</returns>
        public static T Fabriquer<T>(MyEnum.EnumCategorieTypeAlerte categorie) where T : Alerte
        { 
            // An unregistered category throws KeyNotFoundException. A constructor whose result is
            // not T makes the cast throw InvalidCastException.
            return (T)_dicSansParametre[categorie]();
        }

        /// <summary>
        /// Méthode permettant de récuperer une instance d'un objet de type Alerte à partir d'une instance de champ report.
        /// </summary>
        /// <typeparam name="T">Type à récupérer.</typeparam>
        /// <param name="champ">Instance de champ report</param>
        /// <returns>Instance de type Alerte.</returns>
        public static T Fabriquer<T>(ChampReport champ) where T : Alerte
        {
            // The category comes from the field itself, so the caller cannot choose a constructor.
            return (T)_dicAvecChampReport[champ.GetCategorieTypeAlerte()](champ);
        }

        #endregion
    }
}
