/*
 * Undo/redo action for a field's custom-type flag, delegating the write to a setter delegate
 * handled by its base class and reading the current flag from the bound Champ.
 */
using System;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;

internal sealed class ModifierTypePersonnaliseChamp : DelegatePropertyModifier<bool>
{
    public ModifierTypePersonnaliseChamp(IChampModeleVM champContainer, Action<IChampModeleVM, bool> undo, bool value, bool estDefautCourantOuNouveauDefautCourant, string nomChamp, ConstructionModeleVM defautCourantConstructionModeleVM, bool modePreparerSuppressionDefaut)
      : base(champContainer, undo, value, estDefautCourantOuNouveauDefautCourant, nomChamp, defautCourantConstructionModeleVM)
    {
        // DW handling is set up in the constructor, driven by the suppression preparation flag.
        GestionDW(modePreparerSuppressionDefaut, true);
    }

    protected override bool GetPropriete()
    {
        // The cast assumes the field container is a view model bound to a Champ.
        return ((IVueModeleBase<Champ>)_Champ).ObjetBinded.IsTypePersonnalised;
    }

    protected override ModifierProprieteChampBase<bool> GetActionModifierProprieteChampData(IChampModeleVM champContainer, bool value, bool estDefautCourantOuNouveauDefautCourant, string nomChamp, ConstructionModeleVM defautCourantConstructionModeleVM, bool modePreparerSuppressionDefaut)
    {
        // The base class's Setter is passed as the undo delegate of the created action.
        return new ModifierTypePersonnaliseChamp(champContainer, Setter, value, estDefautCourantOuNouveauDefautCourant, nomChamp, defautCourantConstructionModeleVM, modePreparerSuppressionDefaut);
    }
}
