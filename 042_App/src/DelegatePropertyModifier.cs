/*
 * Applies a field-property change through a caller-supplied delegate: the base class decides when
 * a value is set, and SetPropriete forwards it with the field to Setter.
 */
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;

abstract class DelegatePropertyModifier<T0> : ModifierProprieteChampBase<T0>
{
    protected readonly System.Action<IChampModeleVM, T0> Setter;

    protected DelegatePropertyModifier(IChampModeleVM Champ, System.Action<IChampModeleVM, T0> procModifierProprieteBi, T0 valeur, T0 valeurPrecedente, string functionDescriptionDo, ConstructionModeleVM edm)
        : base(Champ, valeur, valeurPrecedente, functionDescriptionDo, edm)
    {
        Setter = procModifierProprieteBi;
    }
    protected override void SetPropriete(T0 valeur)
    {
        Setter(_Champ, valeur);
    }
}
