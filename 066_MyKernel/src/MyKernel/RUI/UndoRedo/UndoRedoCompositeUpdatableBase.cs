/*
 * A composite whose UpdateValue passes a new value to every sub-action that also accepts updates
 * of type T; the other sub-actions are ignored.
 */
using MyCore.FW.Helper;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.UndoRedo
{
    public abstract class UndoRedoCompositeUpdatableBase<T> : UndoRedoComposite, IActionUpdatable<T>
    {
        protected UndoRedoCompositeUpdatableBase(IEnumerable<UndoRedoBase> undoredos, string? libelle = null) : base(undoredos, libelle)
        {
        }

        public void UpdateValue(T t)
        {
            SousActions.OfType<IActionUpdatable<T>>().ForEach(e => e.UpdateValue(t));
        }
    }
}
