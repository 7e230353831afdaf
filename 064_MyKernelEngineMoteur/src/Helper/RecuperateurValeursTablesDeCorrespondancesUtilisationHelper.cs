#region

using GalroVik.FW.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Formule;
using FormuleTelbeZa = MyKernel.BI.Execution.Formule.FormuleBase;
using MyKernel.Engine.Moteur.Interface;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace MyKernel.Engine.Moteur.Helper
{
    /// <summary>
    /// Classe permettant d'affecter les tables de correspondances de l'exécution
    /// </summary>
    public static class RecuperateurValeursTablesDeCorrespondancesUtilisationHelper
    {
        /// <summary>
        /// Récupérer les tables de correspondances de ses filtres
        /// </summary>
        /// <param name="recuperateur">Le récupérateur des valeurs</param>
        /// <param name="groupe">Filtres pour les valeurs des tables de correspondances</param>
        /// <param name="groupeHaving">Filtres pour les valeurs des tables de correspondances</param>
        /// <param name="champs">Les champs</param>
        public static void AffecterTableDeCorrespondances(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                                          IFiltreGroupeExecution groupe,
                                                          IFiltreGroupeExecution groupeHaving,
                                                          IEnumerable<IFormuleBI> champs)
        {
            // This runs the same walk as the initialisation helper, in the same order, so every
            // formula that registered a table now gets it back.
            if (groupe != null)
                recuperateur.Filtrer(groupe);
            if (groupeHaving != null)
                recuperateur.Filtrer(groupeHaving);
            recuperateur.Filtrer(champs);
        }

        /// <summary>
        /// Filtrer le récupérateur des valeurs des tables de correspondances
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="groupe">Groupe à inspecter</param>
        private static void Filtrer(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                    IFiltreGroupeExecution groupe)
        {
            // Filters with no formula are skipped, so the cast in AffecterTablesCorrespondance
            // does not meet null from this path.
            recuperateur.AffecterTablesCorrespondance(groupe.Enumerer()
                                                            .OfType<IFiltreExecution>()
                                                            .Where(x => x.FormuleTelbeZa != null));
        }

        /// <summary>
        /// Filtrer le récupérateur des valeurs des tables de correspondances
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="champs">Les champs</param>
        private static void Filtrer(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                    IEnumerable<IFormuleBI> champs)
        {
            // Fields are filtered on a non-null formula for the same reason as the filters above.
            recuperateur.AffecterTablesCorrespondance(champs.Where(x => x.FormuleTelbeZa != null));
        }

        /// <summary>
        /// Affecter aux formules des champs les tables de correspondances du récupérateur
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="champs">Les champs</param>
        private static void AffecterTablesCorrespondance(this IReadOnlyRecuperateurValeursUtilisation recuperateur,
                                                         IEnumerable<IFormuleBI> champs)
        {
            // The formula is cast to FormuleTelbeZa, so a formula of another FormuleBase type
            // throws an InvalidCastException. Each lookup reference is swapped for the table with
            // the same Identifiant held by the récupérateur; if GetByIdentifiant finds none, the
            // result replaces the reference as is. A null table is left untouched, because its
            // Identifiant cannot be read.
            foreach (var formule in champs.SelectMany(x => ((FormuleTelbeZa)x.FormuleTelbeZa)
                                                         .EnumererFormulesBase()).OfType<FormuleCorrespondance>())
                if (formule.TableCorrespondance != null)
                    formule.TableCorrespondance =
                        recuperateur.ReadOnlyTablesCorrespondance.GetByIdentifiant(formule.TableCorrespondance
                                                                                          .Identifiant);
        }
    }
}
