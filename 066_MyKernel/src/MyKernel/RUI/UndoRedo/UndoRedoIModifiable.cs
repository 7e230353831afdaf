/*
 * Wraps one action as its only sub-action and can mark a set of objects as modified after it runs.
 * The wrapper does nothing of its own in Do or UnDo. It takes its label from the wrapped action,
 * and it counts as useful only if the wrapped action does.
 */
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.UndoRedo
{
    public class UndoRedoIModifiable : UndoRedoBase
    {
        private readonly Boolean _isSetModified;
        private readonly List<IModifiable> _modifiables;
        private readonly UndoRedoBase _undoRedo;

        public UndoRedoIModifiable(UndoRedoBase undoRedo, Boolean isSetModified, params IModifiable[] modifiables)
        {
            _isSetModified = isSetModified;
            _undoRedo = undoRedo;
            // Goes through the virtual GetModifiables so subclasses can filter or extend the list.
            // The default drops null entries.
            this._modifiables = GetModifiables(modifiables);
            // Registered as a sub-action, so the base class runs it and handles its abort and
            // rollback.
            AddSousAction(undoRedo);
        }

        internal UndoRedoBase GetUndoRedo()
        {
            return this._undoRedo;
        }

        protected virtual List<IModifiable> GetModifiables(IEnumerable<IModifiable> modif)
        {
            return modif.Where(m => m != null).ToList();
        }

        protected override void InternalDo()
        {
        }

        protected override void InternalUnDo()
        {
        }

        protected override void InternalPostDo()
        {
            base.InternalPostDo();

            // Objects are flagged modified only when this was requested at construction.
            if (_isSetModified)
            {
                foreach (IModifiable modifiable in _modifiables)
                {
                    modifiable.IsModified = true;
                }
            }
        }

        protected override void InternalPostUnDo()
        {
            base.InternalPostDo();

            if (_isSetModified)
            {
                foreach (IModifiable modifiable in _modifiables)
                {
                    // After an undo the objects are also set to modified, not back to unmodified.
                    modifiable.IsModified = true;
                }
            }
        }

        protected override Boolean InternalIsUtile()
        {
            // Returns false so that usefulness is decided by the wrapped action alone.
            return false;
        }

        public override String GetLibelle()
        {
            return this.GetUndoRedo().GetLibelle();
        }
    }
}
