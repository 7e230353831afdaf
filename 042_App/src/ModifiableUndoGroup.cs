/*
 * Groups several modifiable items into one undo step. Only the items whose IsModified is true are
 * handed to the base class, so unchanged items are left out of the group.
 */
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;
using System.Linq;

internal sealed class ModifiableUndoGroup : UndoRedoIModifiable
{
    public ModifiableUndoGroup(UndoRedoBase undoRedoBase, bool isChildModifiableParcoursAvecParent, params IModifiable[] itemModifiable)
        : base(undoRedoBase, isChildModifiableParcoursAvecParent, itemModifiable)
    {
    }

    protected override List<IModifiable> GetModifiables(IEnumerable<IModifiable> itemModifiables)
    {
        return itemModifiables.Where((IModifiable l) => l.IsModified).ToList();
    }
}
