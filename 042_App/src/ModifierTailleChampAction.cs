/*
 * Undo/redo action for a field's size, built on the generic field property modifier. Writing the
 * size either recalculates it for a consolidated field with a source or stores the given value;
 * afterwards a destination field's secondary lambda rule is verified and its construction model's
 * multi-field properties are reinitialized.
 */
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

internal sealed class ModifierTailleChampAction : ModifierProprieteChampBase<int>
{
    public ModifierTailleChampAction(IChampModeleVM champContainer, int value, int modeleValue, string modeleFullName, ConstructionModeleVM defautCourantConstructionModeleVM, bool modePreparerSuppressionDefaut)
      : base(champContainer, value, modeleValue, modeleFullName, defautCourantConstructionModeleVM)
    {
        // DW handling is set up in the constructor, driven by the suppression preparation flag.
        GestionDW(modePreparerSuppressionDefaut, true);
    }

    protected override void SetPropriete(int value)
    {
        // For a ChampConso with a source field, the passed value is ignored and SetTailleMax
        // computes the size instead.
        if (_Champ.ObjetBinded is ChampConso champConso && _Champ.ObjetBinded.ChampSource != null)
        {
            champConso.SetTailleMax();
        }
        else
        {
            // Otherwise the value is stored and the size's inheritance is reset.
            _Champ.ObjetBinded.Taille.Valeur = value;
            _Champ.ObjetBinded.Taille.Heritage.Reinitialiser();
        }

        (_Champ as ChampDestinationVM)
          ?.GetRegleLambdaSecondaire()
          .Verifier();

        (_Champ as ChampDestinationVM)
          ?.ConstructionModeleDataVM
          .ProprieteMultiChamps
          .InitialiserProprietes();
    }

    protected override int GetPropriete()
    {
        return _Champ.ObjetBinded.Taille.Valeur;
    }

    /// <summary>
    /// Factory used by the base class to create another size action with the same arguments.
    /// </summary>
    protected override ModifierProprieteChampBase<int> GetActionModifierProprieteChampData(IChampModeleVM champContainer, int value, int modeleValue, string modeleFullName, ConstructionModeleVM defautCourantConstructionModeleVM, bool modePreparerSuppressionDefaut)
    {
        return new ModifierTailleChampAction(champContainer, value, modeleValue, modeleFullName, defautCourantConstructionModeleVM, modePreparerSuppressionDefaut);
    }
}
