/*
 * Undoable change of a field's non-conformance action, built on the delegate-based property
 * modifier. The current value is read from the bound object's QualiteActionNonConforme. The
 * factory method creates a fresh instance of this type with the given field, values, language and
 * model, reusing this instance's Setter rather than taking a new one.
 */
using System;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;

internal sealed class NonConformiteActionChange : DelegatePropertyModifier<EnumActionNonConforme>
{
    public NonConformiteActionChange(IChampModeleVM champ, Action<IChampModeleVM, EnumActionNonConforme> setter,
        EnumActionNonConforme nouvelleValeur, EnumActionNonConforme ancienneValeur, string langue,
        ConstructionModeleVM objetModeleVm)
        : base(champ, setter, nouvelleValeur, ancienneValeur, langue, objetModeleVm)
    {
    }

    protected override EnumActionNonConforme GetPropriete()
    {
        return _Champ.ObjetBinded.QualiteActionNonConforme;
    }

    protected override ModifierProprieteChampBase<EnumActionNonConforme> GetActionModifierProprieteChampData(IChampModeleVM champ,
        EnumActionNonConforme nouvelleValeur, EnumActionNonConforme ancienneValeur, string langue,
        ConstructionModeleVM objetModeleVm, bool isUndoAutomatique)
    {
        return new NonConformiteActionChange(champ, Setter, nouvelleValeur, ancienneValeur, langue, objetModeleVm);
    }
}
