using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;

/// <summary>
/// Undoable change of a field's whole formula text, written with identifiers, in the formula's language.
/// </summary>
internal sealed class ChangerFormuleTexteAction : UpdatableValueAction<string>
{
    public ChangerFormuleTexteAction(IChampModeleVM champ, string ancienneFormule, string nouvelleFormule, string libelle, ConstructionModeleVM constructionModele)
        : base(champ, ancienneFormule, nouvelleFormule, libelle, constructionModele)
    {
    }

    protected override void SetPropriete(string formule) => ((ChampDestinationVM)_Champ).SetFormuleAvecIdentifiant(formule, _Champ.ObjetBinded.TexteFormule.Langue);

    protected override string GetPropriete() => _Champ.ObjetBinded.TexteFormule.TexteOrigine;

    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM champ, string ancienneFormule, string nouvelleFormule, string libelle, ConstructionModeleVM constructionModele, bool isRedoAutomatique)
        => new ChangerFormuleTexteAction(champ, ancienneFormule, nouvelleFormule, libelle, constructionModele);
}
