/*
 * Two rules report obsolete elements, one for a block's bound report and one for a condition's
 * bound object. Each resets to respected, asks its target for NombreElementsObsoletes, and fails
 * when the count is positive. It uses a singular message for one element and a formatted plural
 * message otherwise.
 */
using MyKernel.RUI.VueModele;

namespace MyPage.RUI.VueModele.Regles
{
    public sealed class RegleObsolescenceBlocVM : RegleBase
    {
        private readonly BlocVM blocVM;
        public RegleObsolescenceBlocVM(BlocVM blocVM) => this.blocVM = blocVM;
        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;
            // Récupérer le report à partir du bloc
            if (blocVM.ObjetBinded.Report is not VelmeRex.BI.Classe.ReportCenter report) return;
            int nbElementsObsoletes = report.NombreElementsObsoletes();
            if (nbElementsObsoletes > 0)
            {
                IsRespected = false;
                // For example, 3 obsolete elements give the plural text with 3 in its placeholder,
                // and 1 gives the singular text.
                Description = nbElementsObsoletes > 1
                    ? string.Format(MyTranslation.FW.Traduction.rs_CeReportContient0ElementsObsoletes, nbElementsObsoletes)
                    : MyTranslation.FW.Traduction.rs_CeReportContientUnElementObsolete;
            }
        }
    }

    public sealed class RegleObsolescenceConditionVM : RegleBase
    {
        private readonly ConditionVM conditionVM;
        internal RegleObsolescenceConditionVM(ConditionVM conditionVM)
        {
            this.conditionVM = conditionVM;
        }
        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;
            // A count of zero or less leaves the condition respected.
            int nbElementsObsoletes = conditionVM.ObjetBinded.NombreElementsObsoletes();
            if (nbElementsObsoletes > 0)
            {
                IsRespected = false;
                Description = nbElementsObsoletes > 1
                    ? string.Format(MyTranslation.FW.Traduction.rs_ConditionContient0ElementsObsoletes, nbElementsObsoletes)
                    : MyTranslation.FW.Traduction.rs_ConditionContientUnElementObsolete;
            }
        }
    }
}
