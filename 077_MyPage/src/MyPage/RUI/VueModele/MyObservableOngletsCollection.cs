/*
 * Wraps each Onglet of a construction dashboard in an OngletVM that shares the dashboard, the undo
 * manager, the tab selector and the block selector.
 */
using VelmeRex.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;

namespace MyPage.RUI.VueModele
{
    public sealed class MyObservableOngletsCollection : MyObservableVueModeleCollectionSimpleBase<OngletVM, Onglet>
    {
        #region Fields

        private readonly ConstructionDashboardVM _dashboardVM;

        private readonly UndoRedoManager _undoRedoManager;

        private readonly SelecteurUnique<OngletVM> _selecteurOnglet;

        private readonly SelecteurMultiple<IBlocVM> _selecteurBlocVM;
        #endregion

        #region Constructor
        /// <summary>
        /// Every field that Convertir passes to each OngletVM is set before PeuplerCollection runs.
        /// </summary>
        internal MyObservableOngletsCollection(List<Onglet> onglets, ConstructionDashboardVM dashboardVm, UndoRedoManager undoRedoManager, SelecteurUnique<OngletVM> selecteurOnglet, SelecteurMultiple<IBlocVM> selecteurBlocVM) : base(onglets)
        {
            _dashboardVM = dashboardVm;
            _undoRedoManager = undoRedoManager;
            _selecteurOnglet = selecteurOnglet;
            _selecteurBlocVM = selecteurBlocVM;
            PeuplerCollection();
        }
        #endregion

        #region Override

        /// <summary>
        /// Every tab gets the same selector instances, so tab selection and block selection are
        /// shared across all tabs of the dashboard.
        /// </summary>
        public override OngletVM Convertir(Onglet objet) => new OngletVM(objet, _dashboardVM, _undoRedoManager, _selecteurOnglet, _selecteurBlocVM);

        #endregion
    }
}
