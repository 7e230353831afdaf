/*
 * An undoable change of a single value through a setter delegate. Do applies the new value and
 * UnDo the old one. The delegate's result is stored in Retour, and a failure marks the action as
 * aborted, which lets the base class roll back any sub-actions.
 */
using MyException.FW.Classe;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.UndoRedo
{
    public class UndoRedoGenerique<T> : UndoRedoBase
    {
        private readonly T _oldValue;

        private T _newValue;

        private readonly String? _libelle;

        private readonly Func<T, RetourAvecErreur> _setFunction;
        /// <summary>
        /// Result of the last setter call, for either direction.
        /// </summary>
        public RetourAvecErreur Retour;

        public UndoRedoGenerique(T oldValue, T newValue, Func<T, RetourAvecErreur> setFunction, IEnumerable<UndoRedoBase>? sousActions = null, String? libelle = null)
        {
            if (sousActions != null)
            {
                foreach (UndoRedoBase undoRedoBase in sousActions)
                {
                    AddSousAction(undoRedoBase);
                }
            }
            _libelle = libelle;
            _oldValue = oldValue;
            _newValue = newValue;
            _setFunction = setFunction;
        }

        public UndoRedoGenerique(T oldValue, T newValue, Func<T, RetourAvecErreur> setFunction, String libelle) : this(oldValue, newValue, setFunction, sousActions: null, libelle: libelle)
        {
        }

        protected override void InternalDo()
        {
            Appliquer(_newValue);
        }

        protected override void InternalUnDo()
        {
            Appliquer(_oldValue);
        }

        /// <summary>
        /// Any unsuccessful result sets IsAborted. In Do, the base class then skips the sub-actions
        /// and calls InternalUnDo to restore the old value.
        /// </summary>
        private void Appliquer(T t)
        {
            Retour = _setFunction(t);
            if (Retour.IsOperationReussie)
            {
                return;
            }
            IsAborted = true;
        }

        protected override Boolean InternalIsUtile()
        {
            // A value change is always recorded, even when the old and new values are equal.
            return true;
        }

        public override String GetLibelle()
        {
            if (_libelle == null)
            {
                return String.Join(Environment.NewLine, SousActions.Select(e => e.GetLibelleAvecPrefixe()));
            }

            return _libelle;
        }

        public Boolean HasSousAction()
        {
            return SousActions.Any();
        }

        /// <summary>
        /// For subclasses that merge consecutive edits: only the newer target value is taken, so
        /// the first old value stays the undo target. Example: 1→2 merged with 2→3 gives Do to 3
        /// and UnDo to 1. Actions of another type are ignored.
        /// </summary>
        protected void ProtectedFusionner(UndoRedoBase undoRedoSuivant)
        {
            if (undoRedoSuivant is not UndoRedoGenerique<T> generique)
            {
                return;
            }

            _newValue = generique._newValue;
        }
    }
}
