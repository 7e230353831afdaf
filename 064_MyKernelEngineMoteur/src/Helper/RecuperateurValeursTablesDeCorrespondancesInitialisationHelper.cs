#region

using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Formule;
using MyKernel.Engine.Moteur.Interface;

#endregion

namespace MyKernel.Engine.Moteur.Helper
{
    /// <summary>
    /// Classe contenant les extensions des valeurs des tables de correspondances pour le récupérateur des valeurs en initialisation
    /// </summary>
    public static class RecuperateurValeursTablesDeCorrespondancesInitialisationHelper
    {
        /// <summary>
        /// Récupérer les valeurs des tables de correspondances en initialisation
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="champs">Les champs</param>
        /// <param name="groupe">Filtres pour les valeurs des tables de correspondances</param>
        /// <param name="groupeHaving">Filtres pour les valeurs des tables de correspondances</param>
        public static void RemplirTableDeCorrespondances(this IRecuperateurValeursInitialisation recuperateur,
                                                         IEnumerable<IFormuleBI> champs,
                                                         IFiltreGroupeExecution groupe,
                                                         IFiltreGroupeExecution groupeHaving)
        {
            // Where and having filters are optional, but the fields are always read, so a null
            // champs throws here and not in the filter branches.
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
        private static void Filtrer(this IRecuperateurValeursInitialisation recuperateur,
                                    IFiltreGroupeExecution groupe)
        {
            // Only leaf filters that carry a formula count; a filter with no formula adds nothing
            // to the lookup tables.
            recuperateur.AjouterTablesCorrespondance(groupe.Enumerer()
                                                           .OfType<IFiltreExecution>()
                                                           .Where(x => x.FormuleTelbeZa != null));
        }

        /// <summary>
        /// Filtrer le récupérateur des valeurs des tables de correspondances
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="champs">Les champs</param>
        private static void Filtrer(this IRecuperateurValeursInitialisation recuperateur,
                                    IEnumerable<IFormuleBI> champs)
        {
            // Fields with no formula are skipped here, so AjouterTablesCorrespondance never sees a
            // null FormuleTelbeZa from this path.
            recuperateur.AjouterTablesCorrespondance(champs.Where(x => x.FormuleTelbeZa != null));
        }

        /// <summary>
        /// Ajouter au récupérateur les tables de correspondances des champs
        /// </summary>
        /// <param name="recuperateur">Le récupérateur</param>
        /// <param name="champs">Les champs</param>
        private static void AjouterTablesCorrespondance(this IRecuperateurValeursInitialisation recuperateur,
                                                        IEnumerable<IFormuleBI> champs)
        {
            // The Contains check keeps each lookup table once even when several formulas, filters
            // or fields use it, so the list has no duplicates. Equality is whatever Contains uses
            // for the table type.
            foreach (var formule in champs.SelectMany(x => x.EnumererFormulesBase())
                                          .OfType<FormuleCorrespondance>())
                if (!recuperateur.TablesCorrespondance.Contains(formule.TableCorrespondance))
                    recuperateur.TablesCorrespondance.Add(formule.TableCorrespondance);
        }
    }
}
