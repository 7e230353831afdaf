/*
 * Undo/redo entry for editing a glossary item. Do calls glissee from the old item to the new one,
 * and Undo calls it with the two swapped. The entry is always useful.
 */
using VelmeRex.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class GlossaryItemEditUndoRedo(
    TuileVM<ItemGlossaireVM, ItemGlossaire> item,
    ItemGlossaire oldItem,
    ItemGlossaire newItem,
    Dashboard dashboard) : UndoRedoBase
{
    protected override void InternalDo() => 
        glissee(oldItem, newItem);
    protected override void InternalUnDo() => 
        glissee(newItem, oldItem);
    protected override bool InternalIsUtile() => true;
    /// <summary>
    /// Uses the name from before the edit, so renaming A to B is labelled with A.
    /// </summary>
    public override string GetLibelle() => 
        string.Format(Traduction.rs_EditionConditionX, oldItem.Nom);
}
