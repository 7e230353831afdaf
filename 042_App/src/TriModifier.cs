/*
 * Makes changing a field's Tri sort setting an undoable value action. SetPropriete and
 * GetPropriete write and read Tri on the Champ bound to the field view model, and
 * GetActionModifierProprieteChampData rebuilds a TriModifier from the same arguments.
 */
using MyKernel.RUI.VueModele.Interface;

sealed class TriModifier : UpdatableValueAction<MyKernel.BI.BI.Interface.ITriBase>
{
    public TriModifier(MyData.RUI.VueModele.IChampModeleVM Champ, MyKernel.BI.BI.Interface.ITriBase valeur, MyKernel.BI.BI.Interface.ITriBase valeurPrecedente, string functionDescriptionDo, MyData.RUI.VueModele.ConstructionModeleVM edm, bool bChangeTypeChamp)
        : base(Champ, valeur, valeurPrecedente, functionDescriptionDo, edm)
    {
        // GestionDW runs on construction with the caller's bChangeTypeChamp flag and a fixed true.
        GestionDW(bChangeTypeChamp, true);
    }

    protected override void SetPropriete(MyKernel.BI.BI.Interface.ITriBase valeur)
    {
        ((IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)_Champ).ObjetBinded.Tri = valeur;
    }

    protected override MyKernel.BI.BI.Interface.ITriBase GetPropriete()
    {
        // Both accessors cast _Champ, so a field view model not bound to a Champ throws
        // InvalidCastException.
        return ((IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)_Champ).ObjetBinded.Tri;
    }

    protected override MyData.RUI.UndoRedo.ModifierProprieteChampBase<MyKernel.BI.BI.Interface.ITriBase> GetActionModifierProprieteChampData(MyData.RUI.VueModele.IChampModeleVM Champ, MyKernel.BI.BI.Interface.ITriBase valeur, MyKernel.BI.BI.Interface.ITriBase valeurPrecedente, string functionDescriptionDo, MyData.RUI.VueModele.ConstructionModeleVM edm, bool bChangeTypeChamp)
    {
        return new TriModifier(Champ, valeur, valeurPrecedente, functionDescriptionDo, edm, bChangeTypeChamp);
    }
}
