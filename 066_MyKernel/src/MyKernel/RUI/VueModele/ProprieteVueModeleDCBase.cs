/*
 * Follows the same commit flow as the generic variant, but without an element. The subclass's
 * parameterless factories build the creation or modification action, which runs through
 * AjouterEtDo when recording is requested (the default) and through the static Do otherwise.
 */
using MyKernel.RUI.UndoRedo;

namespace MyKernel.RUI.VueModele
{
    public abstract class ProprieteVueModeleDCBase : ProprieteVueModeleDCBaseBase
    {
        #region Variable
        protected bool _IsModeCreation;
        private readonly bool _IsAjouterDansUndoRedoManagerManager;

        protected readonly UndoRedoManager _UndoRedoManager;
        #endregion Variable
        #region Constructors

        protected ProprieteVueModeleDCBase(bool isModeCreation, UndoRedoManager undoRedoManager, bool isAjouterDansUndoRedoManagerManager = true)
        {
            _IsAjouterDansUndoRedoManagerManager = isAjouterDansUndoRedoManagerManager;
            _UndoRedoManager = undoRedoManager;
            _IsModeCreation = isModeCreation;
        }
        #endregion

        #region METHODES
        protected override void Appliquer()
        {
            // Creation mode is read here, before it is cleared below, so only the first Appliquer
            // after constructing with isModeCreation true takes the creation path.
            UndoRedoBase undoRedoBase = _IsModeCreation ? CreerUndoRedoPourCreation() : CreerUndoRedoPourModification();

            if (_IsAjouterDansUndoRedoManagerManager)
            {
                _UndoRedoManager.AjouterEtDo(undoRedoBase);
            }
            else
            {
                UndoRedoManager.Do(undoRedoBase);
            }

            if (_IsModeCreation)
            {
                _IsModeCreation = false;
            }
        }
        #endregion

        public abstract UndoRedoBase CreerUndoRedoPourCreation();

        public abstract UndoRedoBase CreerUndoRedoPourModification();

    }
}
