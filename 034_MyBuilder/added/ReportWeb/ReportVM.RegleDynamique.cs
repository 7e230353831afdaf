using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Interface;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// The report's dynamic-formula rule and the selection step that ends its construction.
    /// </summary>
    public partial class ReportVM
    {
        /// <summary>
        /// A model read through a fixed SQL text takes no value given at run time: none of the report's field
        /// formulas may then hold a zone, attribute or variable element. The failure carries the message and the
        /// cancel flag that the rule hands in.
        /// </summary>
        internal RetourAvecErreur RegleDynamiqueModeleValide(string message, bool isAnnule)
        {
            if (ObjetBinded.Modele is not Modele modele || modele.IsTexteSQLDynamique)
                return RetourAvecErreur.OperationReussie;
            var generateur = new ContainerGenerateurIdentifiantChamp(ObjetBinded);
            bool isDynamique = ObjetBinded.GetChampsReport(true, true, true)
                .Where(c => c.TexteFormule != null && !c.TexteFormule.IsFormuleVide())
                .Select(c => Interpreteur.Interpreter(c.TexteFormule, false, generateur, ObjetBinded, null, null, null))
                .Any(r => r.IsOperationReussie && r.Retour.EnumererFormuleDynamique().Any());
            return isDynamique ? new RetourAvecErreur(false, isAnnule, message) : RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The report's field selection is played again once the view state is set: the filters, the sparkline
        /// and the dossier rules follow the field that is selected.
        /// </summary>
        private void OnSelectionChanged() => OnChampReportSelectionChanged(SelecteurChampReport, null);

        /// <summary>
        /// Everything is deselected: the filters, the model's fields and the report's fields.
        /// </summary>
        public void DeselectionnerTout() => DeselectionnerTout(true);

        /// <summary>
        /// A total's queries are prepared with the distinct counts cleared, as the multi-query display does, and
        /// the counts are set back afterwards.
        /// </summary>
        private static bool IsFormuleExecutionAPreparer(IFormuleExecutionBI<Champ> formule) => formule.IsDistinct;

        private static void PreparerFormuleExecution(IFormuleExecutionBI<Champ> formule) => formule.IsDistinct = false;

        private static void RestaurerFormuleExecution(IFormuleExecutionBI<Champ> formule) => formule.IsDistinct = true;
    
        /// <summary>
        /// The field whose grouping a removal breaks, and the totals of the other fields that are grouped on it.
        /// </summary>
        private sealed class ChampReportTotalContextC
        {
            public ChampReport ChampReport;

            public IEnumerable<Total> GetTotals(ChampReport champ) => champ.SousTotal.Totaux.Where(t => t.ReadOnlyParentesTotaux.Contains(ChampReport.Identifiant));
        }
    }
}
