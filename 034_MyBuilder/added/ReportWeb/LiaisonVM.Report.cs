using System.Linq;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class LiaisonVM
    {
        /// <summary>
        /// True when one of the link's details stands on the report.
        /// </summary>
        internal bool IsUtilisee(ReportVM reportVM) => LiaisonDetails.Any(detail => detail.Report == reportVM.ObjetBinded);
    }
}
