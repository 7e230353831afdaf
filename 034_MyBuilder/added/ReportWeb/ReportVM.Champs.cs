using System.Linq;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// What the report's field moves, sort orders, links and rules call on it.
    /// </summary>
    public partial class ReportVM
    {
        /// <summary>
        /// The label that a field's name bears while it stands for an obsolete field.
        /// </summary>
        internal static string EtiquetteValeurChampObsolete => Traduction.rs_Obsolete;

        /// <summary>
        /// The header under which a complement's fields are grouped.
        /// </summary>
        internal static string CategorieComplement => Traduction.rs_Categorie;

        /// <summary>
        /// A sub-report that is itself a multi-report, or a plain report.
        /// </summary>
        internal EnumTypeMultiReport TypeMultiReport => ObjetBinded.IsMultiReport ? EnumTypeMultiReport.MultiReport : EnumTypeMultiReport.Report;

        /// <summary>
        /// The fields moved or the lists were emptied: a type whose values are distinct (drop-down list, prompt,
        /// list, free input) keeps its listing distinct.
        /// </summary>
        internal void AjouterEnleverFonctionUnicite()
        {
            if (ObjetBinded.TypeReport.IsDistinctForced() && !ProprieteListing.GetIsDistinct())
                ProprieteListing.SetIsDistinct(true);
        }

        /// <summary>
        /// A field changed zone: the zones show again which one holds the selected field.
        /// </summary>
        internal void MettreAJourBordureZoneSelection() => OnPropertyChanged(nameof(SelecteurChampReport));

        /// <summary>
        /// The sort fields were numbered again: the report's sort and subtotal rules are checked on the new order.
        /// </summary>
        internal void SetIndexTriChampsXY() => VerifierTypeReport();

        /// <summary>
        /// A report with fields is valid when none of its checks fails; an empty report fails none.
        /// </summary>
        internal RetourAvecErreur RegleResultatValideeOuChampsExiste()
        {
            return GetChampsReport(true).Any() ? IsValide() : RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// A field chosen or let go in the multi-report is set in, or taken out of, the links' details that stand
        /// on this sub-report, matched by identifier among the details' own fields.
        /// </summary>
        internal void AssignerChampsAuxLiaisons(Champ champ, bool isSelected)
        {
            if (MultiReportDC == null)
                return;
            foreach (var detail in MultiReportDC.Liaisons.SelectMany(l => l.LiaisonDetails).Where(d => d.Report == ObjetBinded))
            {
                if (isSelected && detail.Champ?.Valeur == null)
                    detail.Champ = detail.Champs.FirstOrDefault(c => c.Valeur?.Identifiant == champ.Identifiant) ?? detail.Champ;
                else if (!isSelected && detail.IdentifiantChamp == champ.Identifiant)
                    detail.Champ = null;
            }
        }
    }
}
