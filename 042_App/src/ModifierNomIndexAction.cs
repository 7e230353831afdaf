/*
 * Undoable change of a field's index name. The field, old and new values go to the generic base,
 * and the overrides read and write NomIndex on the field. The factory builds another action of the
 * same type from the given arguments, and its constructor takes no execution flag.
 */
using MyData.BI.Classe;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;

/// <summary>
/// Action de modification du nom d'index d'un champ
/// </summary>
internal sealed class ModifierNomIndexAction : ModifierProprieteChampBase<string>
{
    #region Constructeurs

    internal ModifierNomIndexAction(IChampModeleVM champModeleVM, string ancienneValeur,
        string nouvelleValeur, string nomPropriete, ConstructionModeleVM constructionModeleVM)
        : base(champModeleVM, ancienneValeur, nouvelleValeur, nomPropriete, constructionModeleVM) { }

    #endregion
    protected override void SetPropriete(string valeur) => this._Champ.NomIndex = valeur;

    protected override string GetPropriete() => this._Champ.NomIndex;

    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM champModeleVM, string anciennePropriete, string nouvellePropriete, string nomPropriete, ConstructionModeleVM constructionModeleVM, bool executerAction) => new ModifierNomIndexAction(champModeleVM, anciennePropriete, nouvellePropriete, nomPropriete, constructionModeleVM);
}
