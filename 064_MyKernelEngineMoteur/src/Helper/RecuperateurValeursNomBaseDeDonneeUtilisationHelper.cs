/*
 * Writes a database name into every database-name string formula found in the WHERE filters, the
 * HAVING filters and the field formulas. Only the filters kept by GetActifs are used, and items
 * with IsAttributeNotSet set are skipped. The name is assigned to each FormuleString's Element in
 * place, so later runs with another name overwrite it.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Formule;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.Engine.Moteur.Helper
{
    public static class RecuperateurValeursNomBaseDeDonneeUtilisationHelper
    {
        public static void RecupererValeursNomBaseDeDonnee(string nomBaseDeDonnee,
            IFiltreGroupeExecution? filtreWhere, IFiltreGroupeExecution? filtreHaving, IEnumerable<IFormuleBI> champs)
        {
            if (filtreWhere is not null)
            {
                RecupererValeursNomBaseDeDonnee(nomBaseDeDonnee, filtreWhere.Enumerer().OfType<Filtre>().GetActifs().Where(f1 => !f1.IsAttributeNotSet));
            }
            if (filtreHaving is not null)
            {
                RecupererValeursNomBaseDeDonnee(nomBaseDeDonnee, filtreHaving.Enumerer().OfType<Filtre>().GetActifs().Where(f1 => !f1.IsAttributeNotSet));
            }

            RecupererValeursNomBaseDeDonnee(nomBaseDeDonnee, champs);
        }

        private static void RecupererValeursNomBaseDeDonnee(string nomBaseDeDonnee, IEnumerable<IFiltreExecution> filtre)
        {
            // IsAttributeNotSet is checked here again, so callers passing filters directly still
            // have those items skipped.
            foreach (FormuleString formuleString in filtre.Where(f1 => !f1.IsAttributeNotSet).SelectMany(f1 => f1.FormuleTelbeZa.EnumererFormulesDatabaseName()))
            {
                formuleString.Element = nomBaseDeDonnee;
            }
        }

        private static void RecupererValeursNomBaseDeDonnee(string nomBaseDeDonnee, IEnumerable<IFormuleBI> champs)
        {
            // Every database-name string formula of each kept field receives the same name.
            foreach (FormuleString formuleString in champs.Where(f1 => !f1.IsAttributeNotSet).SelectMany(f1 => f1.FormuleTelbeZa.EnumererFormulesDatabaseName()))
            {
                formuleString.Element = nomBaseDeDonnee;
            }
        }
    }
}
