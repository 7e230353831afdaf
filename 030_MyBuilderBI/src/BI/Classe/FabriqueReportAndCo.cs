/*
 * Registers one constructor delegate per report category and builds reports through it. A category
 * must be registered with Initialiser before Fabriquer can build it. The key-based Fabriquer asks
 * the manager for the category, then delegates to the category-based one.
 */
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using System;

namespace MyBuilder.BI.BI.Classe
{
    public static class FabriqueReportAndCo
    {
        private static readonly System.Collections.Generic.Dictionary<EnumCategorieReport, Func<IManagerReport, string, ReportBase>> constructeurs = [];
        public static void Initialiser(EnumCategorieReport categorie, Func<IManagerReport, string, ReportBase> constructeur)
        {
            // The first registration for a category wins, and later ones are ignored.
            if (!constructeurs.ContainsKey(categorie))
            {
                constructeurs.Add(categorie, constructeur);
            }
        }
        public static T Fabriquer<T>(EnumCategorieReport categorie, IManagerReport managerReport, string idLangue) where T : ReportBase
        {
            // An unregistered category throws KeyNotFoundException, and a mismatched T throws
            // InvalidCastException.
            return (T)constructeurs[categorie](managerReport, idLangue);
        }
        public static T Fabriquer<T>(IManagerReport managerReport, string idLangue, string cle = "") where T : ReportBase
        {
            EnumCategorieReport categorie = managerReport.GetEnumCategorieReport(cle);
            return FabriqueReportAndCo.Fabriquer<T>(categorie, managerReport, idLangue);
        }
    }
}
