/*
 * Builds a ChampReportVM for each ChampReport in a report's list. Each item view model receives
 * the undo/redo manager, this collection as its owner, and the field selector of the owning
 * ReportVM.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.View;
using System.Collections.Generic;
using GalroVik.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed class MyObservableChampReportCollection : MyObservableVueModeleCollectionSimpleBase<ChampReportVM, ChampReport>
    {
        private readonly UndoRedoManager _undoRedoManager;
        private readonly ReportVM _reportVM;

        internal MyObservableChampReportCollection(List<ChampReport> listeSource, UndoRedoManager undoRedoManager, ReportVM reportVM):
            base(listeSource)
        {
            _undoRedoManager = undoRedoManager;
            // Convertir reads this report view model on every conversion, so it has to be set
            // before PeuplerCollection runs.
            _reportVM = reportVM;
            PeuplerCollection();
        }
        #region Méthodes surchargées

        public override ChampReportVM Convertir(ChampReport objet)
        {
            // The field's own Fonction is passed alongside the field, together with a fixed false
            // flag.
            return new ChampReportVM(objet, objet.Fonction, _undoRedoManager, this, _reportVM.SelecteurChampReport, false, _reportVM);
        }

        #endregion
    }

}
