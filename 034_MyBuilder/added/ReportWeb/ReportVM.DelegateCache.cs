using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM
    {
        /// <summary>
        /// The report's shared tests on totals and sub-reports, created once.
        /// </summary>
        private sealed class DelegateCache
        {
            public static readonly DelegateCache Instance = new();

            /// <summary>
            /// A total that the model computes by default (an average or a distinct count), which a
            /// multi-report cannot add up from its sub-reports.
            /// </summary>
            public bool IsModeleTotal(Total total) => total.AgregationGenerale.IsAgregationTotalModeleParDefaut();

            public bool IsModeleTotal(ChampReport champ) => champ.SousTotal.Totaux.Any(IsModeleTotal);

            public bool IsTotalEnColonneModele(Total total) => IsModeleTotal(total);

            public bool IsTotalEnLigneModele(Total total) => IsModeleTotal(total);

            public void VerifierSousReport(ReportVM sousReport) => RegleHelper.Verifier(sousReport.Regles);
        }
    }
}
