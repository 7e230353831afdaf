using MyBuilder.Engine.MyEnum;
using MyKernel.RUI.UndoRedo;

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM
    {
        /// <summary>
        /// A link dropped on a list of the report stands there as a report field of the link's field.
        /// </summary>
        internal UndoRedoBase AjouterChampsComplement(LiaisonVM liaison, int indexDestination, EnumFonction fonction, MyObservableChampReportCollection list)
            => AjouterChamp(ObjetBinded.CreerChampReport(liaison.ObjetBinded.GetChamp(), fonction), fonction, list, false, indexDestination);

        internal UndoRedoBase AjouterChampsComplement(LiaisonDetailVM liaisonDetail, int indexDestination, EnumFonction fonction, MyObservableChampReportCollection list)
            => AjouterChamp(ObjetBinded.CreerChampReport(liaisonDetail.ObjetBinded.Champ, fonction), fonction, list, false, indexDestination);
    }
}
