/*
 * Presents a report's sub-reports, taken from its SousReportList, as ReportVM items. Creating each
 * view model is handed to BuilderBaseDC, together with its undo/redo manager, its report manager
 * and a single-selection selector.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele
{
    public sealed class MyObservableReportCollection : MyObservableVueModeleCollectionSimpleBase<ReportVM, ReportExecutableBase>
    {
        private readonly   SelecteurUnique<SelectedBaseVM<ReportExecutableBase>>     _selecteur;
        private readonly   BuilderBaseDC          _builderBaseDC;

        internal MyObservableReportCollection(ReportExecutableBase reportOwner, SelecteurUnique<SelectedBaseVM<ReportExecutableBase>> selecteur, BuilderBaseDC builderBaseDC ):base(reportOwner.SousReportList)
        {
            _selecteur      = selecteur;
            _builderBaseDC  = builderBaseDC;
            PeuplerCollection();
        }

        #region Override

        public override ReportVM Convertir(ReportExecutableBase objet)
        {
            // The builder context is passed both as the target and as an argument, and the
            // trailing false is forwarded to CreerReportVM as given.
            return _builderBaseDC.CreerReportVM(objet, _builderBaseDC, _builderBaseDC.UndoRedoManager, _builderBaseDC.ManagerReport, _selecteur, false  );
        }

        #endregion
    }
}
