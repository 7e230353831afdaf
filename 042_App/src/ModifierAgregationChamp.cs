/*
 * Sets the aggregation of a destination field as an undoable property change, relying on the
 * generic base class for the new/old value pair. The two overrides read and write the field's
 * Agregation property. The factory override builds the same kind of action for another field and
 * throws InterneException when that field is not a ChampDestinationVM.
 */
using MyCore.FW.Classe;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;

internal sealed class ModifierAgregationChamp : ModifierProprieteChampBase<EnumAgregation>
{
    #region FIELDS

    /// <summary>
    /// Kept with its concrete type so that Agregation can be reached; the base class gets the same
    /// object through the constructor.
    /// </summary>
    private readonly ChampDestinationVM _champData;

    #endregion

    #region GENERATED

    public ModifierAgregationChamp(ChampDestinationVM     champData, EnumAgregation value, EnumAgregation oldValue, string proprieteName,
                                               ConstructionModeleVM constructionModeleParent) :
	    base(champData, value, oldValue, proprieteName, constructionModeleParent)
    {
	    _champData = champData;
    }

    #endregion

    #region METHODS

    protected override void SetPropriete(EnumAgregation newValue)
    {
	    _champData.Agregation = newValue;
    }

    protected override EnumAgregation GetPropriete()
    {
	    return _champData.Agregation;
    }

    protected override ModifierProprieteChampBase<EnumAgregation> GetActionModifierProprieteChampData(IChampModeleVM champ, EnumAgregation value, EnumAgregation oldValue, string proprieteName,
                                                                                                     ConstructionModeleVM constructionModeleParent, bool option)
    {
	    // Only a ChampDestinationVM carries Agregation. Any other field type is reported with its
	    // name, the expected type and its actual type.
	    if (champ is ChampDestinationVM champDestination)
		    return new ModifierAgregationChamp(champDestination, value, oldValue, proprieteName, constructionModeleParent);

	    throw new InterneException($"{StringDecoder.GetText(-1034665184)}{champ.Nom}{StringDecoder.GetText(-1034665008)}{typeof(ChampDestinationVM)}{StringDecoder.GetText(-1034664962)}{champ.GetType()}");
    }

    #endregion
}
