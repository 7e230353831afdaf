#region In Direct usings
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace MyKernel.BI.Execution.Helper
{
    /// <inheritdoc/>
    public static partial class FabriqueFormuleExecution
    {
        /// <summary>
        /// crée les formules d'exécution des champs utilisés par les filtres <see cref="IFormuleOnlyBI" /> d'un groupe
        /// </summary>
        /// <param name="groupeFiltres">le groupe de filtres source</param>
        /// <returns>les formules d'exécution des champs</returns>
        public static IEnumerable<IFormuleExecutionBI<Champ>> CreerEnsembleFormuleSupportChampFormuleExecutionBI(IMyGroupe<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>> groupeFiltres)
        {
            // A null group yields an empty sequence rather than throwing, so callers can always
            // enumerate the result.
            if (groupeFiltres == null)
            {
                yield break;
            }

            // Only filters carrying a formula with at least one non-null field are kept; a filter
            // whose formula has no field produces nothing.
            foreach (IFiltreExecution FiltreExecution in groupeFiltres.Enumerer().OfType<IFiltreExecution>().Where(p => p is IFormuleOnlyBI formuleOnlyBI && formuleOnlyBI.FormuleTelbeZa != null && formuleOnlyBI.FormuleTelbeZa.EnumererFormulesChamp().Select(f => f.Champ).Any(c => c != null)))
            {
                // Every field formula of a kept filter whose field is non-null is visited; the filter
                // only requires that one field be non-null, so null fields are skipped here.
                foreach (FormuleChamp formuleChamp in ((IFormuleOnlyBI)FiltreExecution).FormuleTelbeZa.EnumererFormulesChamp().Where(f => f.Champ != null))
                {

                    IFormuleExecutionBI<Champ> formuleOperationExe = CreerChampFormuleExecutionBI(formuleChamp.Champ, formuleChamp.Champ.Calcul);


                    // Each field formula takes the aggregation of the filter it came from, so the
                    // same field used by two filters yields two formulas with different
                    // aggregations.
                    formuleOperationExe.SetAgregation(FiltreExecution.Agregation);


                    yield return formuleOperationExe;
                }
            }
        }

        /// <summary>
        /// crée les formules d'exécution des champs utilisés par les filtres <see cref="IFormuleOnlyBI" /> d'un groupe
        /// </summary>
        /// <param name="groupeFiltres">le groupe de filtres source</param>
        /// <returns>les formules d'exécution des champs</returns>
        public static IEnumerable<IFormuleExecutionBI<Champ>> CreerEnsembleFormuleChampFormuleExecutionBI(IMyGroupe<IFiltreExecutionBase, IFiltreGroupeExecution, IReadOnlyList<IFiltreExecutionBase>> groupeFiltres)
        {
            // Same contract as the method above: a null group gives an empty sequence.
            if (groupeFiltres == null)
            {
                yield break;
            }

            // The selection rule matches the one above; the two methods currently produce the same
            // formulas for the same group.
            foreach (IFiltreExecution FiltreExecution in groupeFiltres.Enumerer().OfType<IFiltreExecution>().Where(p => p is IFormuleOnlyBI formuleOnlyBI && formuleOnlyBI.FormuleTelbeZa != null && formuleOnlyBI.FormuleTelbeZa.EnumererFormulesChamp().Select(f => f.Champ).Any(c => c != null)))
            {
                foreach (FormuleChamp formuleChamp in ((IFormuleOnlyBI)FiltreExecution).FormuleTelbeZa.EnumererFormulesChamp().Where(f => f.Champ != null))
                {

                    IFormuleExecutionBI<Champ> formuleOperationExe = CreerChampFormuleExecutionBI(formuleChamp.Champ, formuleChamp.Champ.Calcul);

                    // The aggregation comes from the owning filter, not from the field itself.
                    formuleOperationExe.SetAgregation(FiltreExecution.Agregation);

                    yield return formuleOperationExe;


                }
            }
        }
    }
}
