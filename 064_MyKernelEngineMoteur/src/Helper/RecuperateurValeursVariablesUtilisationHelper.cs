#region

using GalroVik.FW.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Formule;
using MyKernel.Engine.Moteur.Interface;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace MyKernel.Engine.Moteur.Helper
{
    /// <summary>
    /// Classe permettant d'affecter les valeurs des variables en tâche paralléle et en utilisation
    /// </summary>
    public static class RecuperateurValeursVariablesUtilisationHelper
    {
        /// <summary>
        /// Récupérer les valeurs en utilisation des formules dans sont appel IformuleBase Helper
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="filtreWhere">Filtre where</param>
        /// <param name="filtreHaving">Filtre having</param>
        /// <param name="champs">Les champs</param>
        public static void AffecterValeursVariables(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                                    IFiltreGroupeExecution filtreWhere,
                                                    IFiltreGroupeExecution filtreHaving,
                                                    IEnumerable<IFormuleBI> champs)
        {
            // This must follow the order and filtering used at initialisation, so that every
            // variable asked for here was recorded there.
            if (filtreWhere != null)
                recuperateur.Remplir(filtreWhere);
            if (filtreHaving != null)
                recuperateur.Remplir(filtreHaving);
            recuperateur.Remplir(champs);
        }

        /// <summary>
        /// Remplir le récupérateur en utilisation pour les filtres (recherche récursif sur les sous filtres)
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="groupe">Le groupe à inspecter</param>
        private static void Remplir(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                    IFiltreGroupeExecution groupe)
        {
            // Filters with no formula have no variables, so they are skipped.
            foreach (var filtre in groupe.Enumerer()
                                         .OfType<IFiltreExecution>().Where(x => x.FormuleTelbeZa != null))
            {
                recuperateur.Remplir(filtre.FormuleTelbeZa);
            }
        }

        /// <summary>
        /// Remplir le récupérateur en utilisation pour les filtres (recherche récursif sur les sous filtres)
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="champs">Les champs</param>
        private static void Remplir(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                    IEnumerable<IFormuleBI> champs)
        {
            // Fields with no formula are skipped, just as during initialisation.
            foreach (var champ in champs.Where(x => x.FormuleTelbeZa != null))
            {
                recuperateur.Remplir(champ.FormuleTelbeZa);
            }
        }

        /// <summary>
        /// Remplir le récupérateur en utilisation pour une formule
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="formule">Formule à inspecter</param>
        private static void Remplir(this IReadOnlyRecuperateurValeursUtilisation recuperateur, FormuleBase formule)
        {
            // Each variable object in the formula receives its value in place. A variable that was
            // missing from the database arrives here as the empty string recorded at
            // initialisation.
            foreach (var variable in formule.EnumererFormulesVariable())
            {
                var valeur = recuperateur.GetVariable(variable.Identifiant);
                variable.AffecterValeur(valeur);
            }
        }
    }
}
