/*
 * Keeps a collection of block view models in step with the Bloc list it was given. The constructor
 * wraps every Bloc in a BlocVM and then runs a layout pass. That pass uses the tab's column and
 * line counts and the selector to produce blocks to remove and blocks to add. RefreshLayout reruns
 * the pass on its own. Both raise _isInitialisation while they work, so their changes are not
 * copied back into the Bloc list. Any later change to the collection is mirrored there by
 * OnCollectionChanged.
 */
using VelmeRex.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;

namespace MyPage.RUI.VueModele
{
    public sealed partial class MyObservableBlocsCollection : MyObservableCollectionSimple<IBlocVM>
    {
        #region Fields

        /// <summary>
        /// The caller's model list, changed in place whenever this collection changes outside
        /// initialisation.
        /// </summary>
        private readonly List<Bloc> _blocs;

        /// <summary>
        /// While true, OnCollectionChanged leaves _blocs untouched. Without it, the Adds that build
        /// the collection from _blocs would append every Bloc to _blocs a second time.
        /// </summary>
        private bool _isInitialisation;

        private readonly SelecteurMultiple<IBlocVM> _selecteur;

        private readonly OngletVM _ongletVM;

        private readonly UndoRedoManager _undoRedoManager;

        #endregion

        #region Constructor
        internal MyObservableBlocsCollection(List<Bloc> blocs, SelecteurMultiple<IBlocVM> selecteur, OngletVM ongletVM, UndoRedoManager undoRedoManager)
        {
            _selecteur = selecteur;
            _ongletVM = ongletVM;
            _undoRedoManager = undoRedoManager;
            _blocs = blocs;
            _isInitialisation = false;

            CollectionChanged += OnCollectionChanged;

            // The handler is attached first, so the flag set inside this call is what keeps these
            // Adds out of _blocs.
            OnCholloectionOrElemntChangingOrSelect();
        }

        #endregion

        #region Private Methods

        #region Collaboratif-Model

        private void OnCholloectionOrElemntChangingOrSelect()
        {
            // The previous flag value is saved and restored, not reset to false, so a call made
            // while another pass holds the flag does not end that pass early.
            bool isInitialisationSav = _isInitialisation;
            _isInitialisation = true;

            foreach (var bloc in _blocs)
            {
                Add(new BlocVM(bloc, _selecteur, _ongletVM.ConstructionDashboardVM, _undoRedoManager));
            }

            SuiteOnCholloectionOrElemntChangingOrSelect();
               
            _isInitialisation = isInitialisationSav;
        }
        #endregion

        internal void RefreshLayout()
        {
            bool isInitialisationSav = _isInitialisation;
            _isInitialisation = true;

            SuiteOnCholloectionOrElemntChangingOrSelect();

            _isInitialisation = isInitialisationSav;
        }

        #endregion

        private void SuiteOnCholloectionOrElemntChangingOrSelect()
        {
            // The layout result is applied while the flag is still set, so its removals and
            // additions change only this collection and not _blocs.
            ItemPair mb = this.GetBlocsRetourToRemoveFromBlocsListWithPositionLigne1Colonne1(_ongletVM.Colonnes, _ongletVM.Lignes, _selecteur);

            foreach (var blocVM in mb.BlocToRemove)
            {
                // Removed blocks are deselected first so the selector is not left holding items
                // that are no longer shown.
                blocVM.IsSelected = false;
            }

            RemoveRange(mb.BlocToRemove);
            AddRange(mb.BlocToAdd);
        }

        #region Events

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A timer is started here and stopped at the end to measure the handler.
            GalroVik.FW.Diagnostics.ChronometreManager.Lancer(this, nameof(OnCollectionChanged));

            if (!this._isInitialisation)
            {
                switch (e.Action)
                {
                    // A Move changes only order, and the order of _blocs is not mirrored.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        foreach (object item in e.NewItems)
                        {
                            // Items that are not BlocVM are skipped, so only BlocVM entries reach
                            // _blocs.
                            if (item is BlocVM blocVM)
                            {
                                // Ajout dans l'objetBinded uniquement
                                this._blocs.Add(blocVM.ObjetBinded);
                            }
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        foreach (object item in e.OldItems)
                        {
                            if (item is BlocVM blocVM)
                            {
                                // Suppression dans l'objetBinded uniquement
                                this._blocs.Remove(blocVM.ObjetBinded);
                            }
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                        foreach (object item in e.OldItems)
                        {
                            if (item is BlocVM blocVM)
                            {
                                // Suppression dans l'objetBinded uniquement
                                this._blocs.Remove(blocVM.ObjetBinded);
                            }
                        }
                        foreach (object item in e.NewItems)
                        {
                            if (item is BlocVM blocVM)
                            {
                                // Ajout dans l'objetBinded uniquement
                                this._blocs.Add(blocVM.ObjetBinded);
                            }
                        }
                        break;
                    // A Reset empties _blocs as well.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        this._blocs.Clear();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            GalroVik.FW.Diagnostics.ChronometreManager.Arreter(this, nameof(OnCollectionChanged));
        }
        #endregion
    }
}
