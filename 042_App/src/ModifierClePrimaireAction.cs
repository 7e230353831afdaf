/*
 * Undoable change of a field's primary-key flag. The old and new values go to the generic base
 * action, and the overrides read and write IsClePrimaire on the field. The constructor also calls
 * GestionDW with the executerAction flag.
 */
using MyData.BI.Classe;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Action de modification de la cle primaire d'un champ
/// </summary>
internal sealed class ModifierClePrimaireAction : UpdatableValueAction<bool>
{
    #region Constructeurs

    public ModifierClePrimaireAction(IChampModeleVM champModeleVM, bool anciennePropriete, bool nouvellePropriete, string nomPropriete, ConstructionModeleVM constructionModeleVM, bool executerAction)
        : base(champModeleVM, anciennePropriete, nouvellePropriete, nomPropriete, constructionModeleVM)
    {
        GestionDW(executerAction, false);
    }

    #endregion

    #region Methodes

    protected override void SetPropriete(bool valeur) => this._Champ.IsClePrimaire = valeur;

    protected override bool GetPropriete() => this._Champ.IsClePrimaire;

    /// <summary>
    /// Lets the base create another action of this same type from a field and values. The
    /// executerAction flag is passed through, and the new instance's constructor hands it to
    /// GestionDW.
    /// </summary>
    protected override ModifierProprieteChampBase<bool> GetActionModifierProprieteChampData(IChampModeleVM champModeleVM, bool anciennePropriete, bool nouvellePropriete, string nomPropriete, ConstructionModeleVM constructionModeleVM, bool executerAction) => new ModifierClePrimaireAction(champModeleVM, anciennePropriete, nouvellePropriete, nomPropriete, constructionModeleVM, executerAction);

    #endregion
}
