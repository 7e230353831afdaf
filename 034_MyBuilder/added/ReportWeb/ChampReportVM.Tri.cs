using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ChampReportVM
    {
        /// <summary>
        /// The field's sort button runs through no sort, ascending and descending, as one undoable step.
        /// </summary>
        private void ChangerTri()
        {
            EnumTri nouveauTri = TypeTri switch
            {
                EnumTri.Aucun => EnumTri.Croissant,
                EnumTri.Croissant => EnumTri.Decroissant,
                _ => EnumTri.Aucun
            };
            undoRedoManager.AjouterEtDo(new SortChangeUndo(this, TypeTri, nouveauTri, true));
        }

        /// <summary>
        /// The other sorts (on an indicator, fixed values or zones) are edited in their own dialogs.
        /// </summary>
        private bool CanChangerTri()
        {
            return TypeTri is EnumTri.Aucun or EnumTri.Croissant or EnumTri.Decroissant;
        }
    }
}
