/*
 * Generic base for a dialog view-model that edits an element of type T and commits the edit
 * through undo/redo. Appliquer asks the subclass for a creation action or a modification action
 * for _Element. It runs that action either through the instance manager with AjouterEtDo or
 * through the static UndoRedoManager.Do, and then leaves creation mode.
 */
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;

namespace MyKernel.RUI.VueModele
{
    public abstract partial class ProprieteVueModeleDCBase<T> : ProprieteVueModeleDCBaseBase where T : IVueModeleBase

    {
        protected T _Element;
        #region Variable
        protected bool _IsModeCreation;
        private readonly bool _IsAjouterDansUndoRedoManagerManager;

        protected readonly UndoRedoManager _UndoRedoManager;
        #endregion Variable


        #region Constructors

        protected ProprieteVueModeleDCBase(T element, bool isModeCreation, UndoRedoManager undoRedoManager, bool isAjouterDansUndoRedoManagerManager = true)
        {
            _Element = element;
            _IsAjouterDansUndoRedoManagerManager = isAjouterDansUndoRedoManagerManager;
            _UndoRedoManager = undoRedoManager;
            _IsModeCreation = isModeCreation;
        }
        #endregion

        #region METHODES
        protected override void Appliquer()
        {
            UndoRedoBase undoRedoBase = _IsModeCreation ? CreerUndoRedoPourCreation(_Element) : CreerUndoRedoPourModification(_Element);

            if (_IsAjouterDansUndoRedoManagerManager)
            {
                _UndoRedoManager.AjouterEtDo(undoRedoBase);
            }
            else
            {
                UndoRedoManager.Do(undoRedoBase);
            }

            // Clearing the flag means a second Appliquer on the same instance builds a
            // modification action instead of creating the element again.
            if (_IsModeCreation)
            {
                _IsModeCreation = false;
            }
        }
        #endregion


        protected abstract UndoRedoBase CreerUndoRedoPourCreation(T objet);

        protected abstract UndoRedoBase CreerUndoRedoPourModification(T objet);
    }
}
