#region

using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using MyKernel.Engine.Moteur.Interface;
using MyKernel.BI.BI.Classe;

#endregion

namespace MyKernel.Engine.Moteur.Helper
{
    /// <summary>
    /// Classe regroupant les valeurs en initialisation de toutes les formules dans sont appel ITerminal Helper
    /// </summary>
    public static class RecuperateurValeursVariablesInitialisationHelper
    {
        /// <summary>
        /// Récupérer les valeurs en initialisation de toutes les formules dans sont appel IformuleBase Helper
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="champs">Les champs</param>
        /// <param name="baseDeDonnee">Base de données</param>
        /// <param name="filtreWhere">Filtre Where</param>
        /// <param name="filtreHaving">Filtre Having</param>
        public static void RemplirRecuperateurValeursVariables(
            this IRecuperateurValeursInitialisation recuperateur,
            IEnumerable<IFormuleBI> champs,
            IReadOnlyBaseDeDonnee baseDeDonnee,
            IFiltreGroupeExecution filtreWhere,
            IFiltreGroupeExecution filtreHaving)
        {
            // With no database there are no variables to read, so nothing is recorded and the
            // récupérateur stays as it was.
            if (baseDeDonnee == null)
            {
                return;
            }

            // Both the where and the having filters may be absent. The fields are always scanned,
            // so a null champs throws.
            if (filtreWhere != null)
                recuperateur.Remplir(baseDeDonnee.ReadOnlyVariables, filtreWhere);
            if (filtreHaving != null)
                recuperateur.Remplir(baseDeDonnee.ReadOnlyVariables, filtreHaving);
            // The fields are filtered here and again inside Remplir; the double check has no
            // effect on the result.
            recuperateur.Remplir(baseDeDonnee.ReadOnlyVariables, champs.Where(x => x.FormuleTelbeZa != null));
        }

        /// <summary>
        /// Remplir le récupérateur en initialisation pour les filtres (recherche récursif sur les sous filtres)
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="dictionnaire">Le dictionnaire de toutes les variables de la base de données</param>
        /// <param name="groupe">Le groupe à inspecter</param>
        private static void Remplir(this IRecuperateurValeursInitialisation recuperateur,
                                    IReadOnlyDictionary<string, string> dictionnaire,
                                    IFiltreGroupeExecution groupe)
        {
            // Only leaf filters with a formula take part, matching the walk done in the
            // utilisation helper.
            foreach (var filtre in groupe.Enumerer()
                                         .OfType<IFiltreExecution>().Where(x => x.FormuleTelbeZa != null))
            {
                recuperateur.Remplir(dictionnaire, filtre.FormuleTelbeZa);
            }
        }

        /// <summary>
        /// Remplir le récupérateur en initialisation des formules
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="dictionnaire">Le dictionnaire de toutes les variables de la base de données</param>
        /// <param name="champs">Les champs</param>
        private static void Remplir(this IRecuperateurValeursInitialisation recuperateur,
                                    IReadOnlyDictionary<string, string> dictionnaire,
                                    IEnumerable<IFormuleBI> champs)
        {
            foreach (var champ in champs.Where(x => x.FormuleTelbeZa != null))
            {
                recuperateur.Remplir(dictionnaire, champ.FormuleTelbeZa);
            }
        }

        /// <summary>
        /// Remplir le récupérateur en initialisation d'une formule
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="dictionnaire">Le dictionnaire de toutes les variables de la base de données</param>
        /// <param name="formule">Formule à inspecter</param>
        private static void Remplir(this IRecuperateurValeursInitialisation recuperateur,
                                    IReadOnlyDictionary<string, string> dictionnaire,
                                    FormuleBase formule)
        {
            // Every variable a formula uses gets recorded, even when the database does not define
            // it.
            foreach (var variable in formule.EnumererFormulesVariable())
            {
                // A variable missing from the dictionary falls back to string.Empty, so the
                // utilisation step always has an entry to read. For example, with only "A" defined
                // in the database, the variables A and B are recorded as A and "" respectively.
                var valeur = string.Empty;
                if (dictionnaire.TryGetValue(variable.Identifiant, out var valeurTrouvee))
                    valeur = valeurTrouvee;
                // The same identifier can come from several formulas, so AjouterVariable may be
                // called more than once with the same key.
                recuperateur.AjouterVariable(variable.Identifiant, valeur);
            }
        }
    }
}
