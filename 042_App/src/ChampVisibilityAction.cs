/*
 * Makes an undoable change to a field's visibility flag. The base class holds the new and old
 * values. This class reads and writes the flag by casting the field to IChampModeleBaseVM<Champ>,
 * and the constructor passes the trigger flag and false to GestionDW.
 */
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

internal sealed class ChampVisibilityAction : UpdatableValueAction<bool>
{
    public ChampVisibilityAction(IChampModeleVM champVM, bool valueNew, bool valueOld, string libelle, ConstructionModeleVM constructionModeleVM, bool isTrigger)
        : base(champVM, valueNew, valueOld, libelle, constructionModeleVM)
    {
        GestionDW(isTrigger, false);
    }

    /// <summary>
    /// The cast throws InvalidCastException if _Champ does not implement
    /// IChampModeleBaseVM&lt;Champ&gt;.
    /// </summary>
    protected override void SetPropriete(bool value)
    {
        ((IChampModeleBaseVM<Champ>)_Champ).IsChampVisible = value;
    }

    protected override bool GetPropriete()
    {
        return ((IChampModeleBaseVM<Champ>)_Champ).IsChampVisible;
    }

    protected override ModifierProprieteChampBase<bool> GetActionModifierProprieteChampData(IChampModeleVM champVM, bool valueNew, bool valueOld, string libelle, ConstructionModeleVM constructionModeleVM, bool isTrigger)
    {
        // Returns a new visibility action for the given field and values, passing isTrigger on to
        // GestionDW.
        return new ChampVisibilityAction(champVM, valueNew, valueOld, libelle, constructionModeleVM, isTrigger);

    }

}
