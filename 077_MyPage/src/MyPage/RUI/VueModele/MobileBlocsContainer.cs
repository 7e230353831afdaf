/*
 * Keeps the blocs of one OngletVM in their mobile order and lets the user reorder them by drag and
 * drop inside this container. The constructor creates a single-item selector, then builds a
 * BlocMobileCollection from the tab's bound Blocs and fills it. Only BlocMobileVM data can be
 * dragged or dropped here, and a drop is always a Move. Each drop at a non-negative index becomes
 * an UndoRedoPositionObservableCollection that runs through the undo/redo manager. Creation and
 * modification undo entries are both ReorderMobileBlocsAction objects, which write each bloc's
 * position into its IndexMobile.
 */
using System;
using System.Linq;
using System.Windows;
using VelmeRex.BI.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Interface;

namespace MyPage.RUI.VueModele
{
    internal sealed partial class MobileBlocsContainer : ProprieteVueModeleDCBase, IConteneurDraggable<BlocMobileVM>, IConteneurDraggable, IConteneurDroppable<BlocMobileVM>, IConteneurDroppable
    {
        private readonly OngletVM _OngletVM;

        internal MobileBlocsContainer(OngletVM ongletVM, UndoRedoManager undoRedoManager) : base(false, undoRedoManager, true)
        {
            _OngletVM = ongletVM;
            // The selector must exist before the collection is built, because the Selecteur
            // property passed on the next lines returns this field.
            _Selecteur = new SelecteurUnique<BlocMobileVM>(UID.GetNewUID());
            var source = GetSource(_OngletVM.ObjetBinded.Blocs);
            _Blocs = new BlocMobileCollection(source, Selecteur);
            Blocs.PeuplerCollection();
        }

        private readonly BlocMobileCollection _Blocs;
        public BlocMobileCollection Blocs => _Blocs;


        /// <summary>
        /// Creation and modification share one undo entry, so both record the current order as
        /// IndexMobile values.
        /// </summary>
        public override UndoRedoBase CreerUndoRedoPourCreation()
        {
            return CreerUndoRedoPourModification();
        }

        public override UndoRedoBase CreerUndoRedoPourModification()
        {
            return new ReorderMobileBlocsAction(this, _OngletVM);
        }

        public void FinaliserDrag()
        {
            ;
        }

        public bool IsAllowDrag(object pData)
        {
            return pData is BlocMobileVM;
        }

        private readonly ISelecteur<BlocMobileVM> _Selecteur;
        public ISelecteur<BlocMobileVM> Selecteur => _Selecteur;

        public DragDropEffects IsAllowDrop(object pData)
        {
            // Because bloc is typed as BlocMobileVM, this call binds to the typed overload below
            // and not back to this method.
            if (pData is BlocMobileVM bloc)
            {
                return this.IsAllowDrop(bloc);
            }
            return DragDropEffects.None;
        }

        public void Dropper(object pData, int indexposition, IConteneurDraggable sourceConteneurDragable)
        {
            if (pData is BlocMobileVM bloc)
            {
                this.Dropper(bloc, indexposition, sourceConteneurDragable);
            }
        }

        /// <summary>
        /// This container never accepts a drop as a group receiver.
        /// </summary>
        public bool IsReceveurGroupe(object pData)
        {
            return false;
        }

        /// <summary>Retourne l'effet de DnD autorisé</summary>
        public DragDropEffects IsAllowDrop(BlocMobileVM pData)
        {
            return DragDropEffects.Move;
        }

        /// <summary>Appeler après l'ajout de l'objet au conteneur</summary>
        public void Dropper(BlocMobileVM pData, int indexposition, IConteneurDraggable sourceConteneurDragable)
        {
            // A negative index means the drop is ignored and nothing goes onto the undo stack.
            if (indexposition >= 0)
            {
                // The final index is one less than the drop index, with 0 as the lowest value: a
                // drop at 3 moves the bloc to 2, and a drop at 0 or 1 moves it to 0.
                var UndoRedoPositionObservableCollection = new UndoRedoPositionObservableCollection<BlocMobileVM>(indexInitial: Blocs.IndexOf(pData),
                                                                                                                  indexFinal: Math.Max(indexposition - 1, 0),
                                                                                                                  listeDElement: Blocs,
                                                                                                                  element: pData);
                // The move is recorded and carried out in one call.
                _UndoRedoManager.AjouterEtDo(UndoRedoPositionObservableCollection);
            }
        }
    }
}
