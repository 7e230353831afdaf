using System;
using System.Collections.Generic;
using MyTranslation.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyBuilder.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Fabrique d'objets de type ChampReport
    /// </summary>
    public static class FabriqueChampReport
    {
        #region Attributs

        /// <summary>
        /// Five separate registries, one per constructor signature, keyed by category. A category
        /// registered for one signature is not available through the others.
        /// </summary>
        private static readonly Dictionary<EnumCategorieChampReport, Func<ChampReport>> _dicSansParametre = new Dictionary<EnumCategorieChampReport, Func<ChampReport>>();
        private static readonly Dictionary<EnumCategorieChampReport, Func<ReportExecutableBase, ChampReport>> _dicAvecChampReport = new Dictionary<EnumCategorieChampReport, Func<ReportExecutableBase, ChampReport>>();
        private static readonly Dictionary<EnumCategorieChampReport, Func<Champ, ReportExecutableBase, ChampReport>> _dicChampReport = new Dictionary<EnumCategorieChampReport, Func<Champ, ReportExecutableBase, ChampReport>>();
        /// <summary>
        /// Holds the constructors that take a report and a key qualification.
        /// </summary>
        private static readonly Dictionary<EnumCategorieChampReport, Func<ReportExecutableBase, EnumQualification, ChampReport>> _dicChampReportryptee = new Dictionary<EnumCategorieChampReport, Func<ReportExecutableBase, EnumQualification, ChampReport>>();
        private static readonly Dictionary<EnumCategorieChampReport, Func<Champ, ReportExecutableBase, EnumLangue, ChampReport>> _dicChampReportLangue = new Dictionary<EnumCategorieChampReport, Func<Champ, ReportExecutableBase, EnumLangue, ChampReport>>();

        #endregion

        #region Public

        /// <summary>
        /// Associe un constructeur sans paramètre pour une catégorie donnée du champ report.
        /// </summary>
        /// <param name="categorie">Catégorie du champ report</param>
        /// <param name="constructeur">Constructeur sans paramètre associé.</param>
        public static void Initialiser(EnumCategorieChampReport categorie, Func<ChampReport> constructeur)
        {
            // Only the first registration for a category counts; a later one with the same
            // signature is silently ignored.
            if (!_dicSansParametre.ContainsKey(categorie))
                _dicSansParametre.Add(categorie, constructeur);
        }

        /// <summary>
        /// Associe un constructeur avec un report pour une catégorie donnée du champ report.
        /// </summary>
        /// <param name="categorie">Catégorie du champ report</param>
        /// <param name="constructeur">Constructeur avec un report associé.</param>
        public static void Initialiser(EnumCategorieChampReport categorie, Func<ReportExecutableBase, ChampReport> constructeur)
        {
            if (!_dicAvecChampReport.ContainsKey(categorie))
                _dicAvecChampReport.Add(categorie, constructeur);
        }

        /// <summary>
        /// Associe un constructeur avec un champ et un report pour une catégorie donnée du champ report.
        /// </summary>
        /// <param name="categorie">Catégorie du champ report</param>
        /// <param name="constructeur">Constructeur avec un champ et un report associé.</param>
        public static void Initialiser(EnumCategorieChampReport categorie, Func<Champ, ReportExecutableBase, ChampReport> constructeur)
        {
            if (!_dicChampReport.ContainsKey(categorie))
                _dicChampReport.Add(categorie, constructeur);
        }

        /// <summary>
        /// Associe un constructeur avec un report et une qualification de clé pour une catégorie donnée du champ report.
        /// </summary>
        /// <param name="categorie">Catégorie du champ report</param>
        /// <param name="constructeur">Constructeur avec un report associé pour une qualification donnée.</param>
        public static void Initialiser(EnumCategorieChampReport categorie, Func<ReportExecutableBase, EnumQualification, ChampReport> constructeur)
        {
            if (!_dicChampReportryptee.ContainsKey(categorie))
                _dicChampReportryptee.Add(categorie, constructeur);
        }

        /// <summary>
        /// Associe un constructeur avec un champ, un report et une langue pour une catégorie donnée du champ report.
        /// </summary>
        /// <param name="categorie">Catégorie du champ report</param>
        /// <param name="constructeur">Constructeur avec un champ, un report et une langue associé.</param>
        public static void Initialiser(EnumCategorieChampReport categorie, Func<Champ, ReportExecutableBase, EnumLangue, ChampReport> constructeur)
        {
            if (!_dicChampReportLangue.ContainsKey(categorie))
                _dicChampReportLangue.Add(categorie, constructeur);
        }

        /// <summary>
        /// Méthode permettant de récuperer une instance d'un objet de type ChampReport sans passer d'instance de report.
        /// </summary>
        /// <typeparam name="T">Type à récupérer.</typeparam>
        /// <param name="categorie">Catégorie du champ (calcul, temporalité etc...).</param>
        /// <returns>Instance de type ChampReport.</returns>
        public static T Fabriquer<T>(EnumCategorieChampReport categorie) where T : ChampReport
        {
            // An unregistered category throws KeyNotFoundException, and a wrong result type makes
            // the cast throw InvalidCastException; the same holds for every Fabriquer overload.
            return (T)_dicSansParametre[categorie]();
        }

        /// <summary>
        /// Méthode permettant de récuperer une instance d'un objet de type ChampReport à partir d'une instance de report.
        /// </summary>
        /// <typeparam name="T">Type à récupérer.</typeparam>
        /// <param name="report">Instance de report</param>
        /// <returns>Instance de type ChampReport.</returns>
        public static T Fabriquer<T>(ReportExecutableBase report) where T : ChampReport
        {
            // The category is taken from the report, not the caller, so every field built for a
            // given report comes from the same constructor.
            return (T)_dicAvecChampReport[report.GetCategorieChampReport()](report);
        }

        /// <summary>
        /// Méthode permettant de récuperer une instance d'un objet de type ChampReport à partir d'une instance de report et d'un champ.
        /// </summary>
        /// <typeparam name="T">Type à récupérer.</typeparam>
        /// <param name="champ">Champ</param>
        /// <param name="report">Instance de report</param>
        /// <returns>Instance de type ChampReport.</returns>
        public static T Fabriquer<T>(Champ champ, ReportExecutableBase report) where T : ChampReport
        {
            return (T)_dicChampReport[report.GetCategorieChampReport()](champ, report);
        }

        /// <summary>
        /// Méthode permettant de récuperer une instance d'un objet de type ChampReport à partir d'une instance de report et d'une qualification de clé.
        /// </summary>
        /// <typeparam name="T">Type à récupérer.</typeparam>
        /// <param name="report">Instance de report</param>
        /// <param name="qualification">Qualification de clé</param>
        /// <returns>Instance de type ChampReport.</returns>
        public static T Fabriquer<T>(ReportExecutableBase report, EnumQualification qualification) where T : ChampReport
        {
            return (T)_dicChampReportryptee[report.GetCategorieChampReport()](report, qualification);
        }

        /// <summary>
        /// Méthode permettant de récuperer une instance d'un objet de type ChampReport à partir d'une instance de report.
        /// </summary>
        /// <typeparam name="T">Type à récupérer.</typeparam>
        /// <param name="champ">Champ</param>
        /// <param name="report">Instance de report</param>
        /// <param name="langue">Langue</param>
        /// <returns>Instance de type ChampReport.</returns>
        public static T Fabriquer<T>(Champ champ, ReportExecutableBase report, EnumLangue langue) where T : ChampReport
        {
            return (T)_dicChampReportLangue[report.GetCategorieChampReport()](champ, report, langue);
        }

        #endregion
    }
}
