/*
 * Undoable change of the reference localisation field on a destination field's bound object. The
 * base class supplies the new and old values and applies them through SetPropriete and
 * GetPropriete.
 */
using MyCore.FW.Classe;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

internal sealed class ChampReferenceUndo : ModifierProprieteChampBase<Champ>
{
    private readonly ChampDestinationVM _champDestinationVM;

    public ChampReferenceUndo(ChampDestinationVM champModeleVM, Champ nouvelleValeur, Champ ancienneValeur, string nomConnexion, ConstructionModeleVM constructionModeleVM)
        : base(champModeleVM, nouvelleValeur, ancienneValeur, nomConnexion, constructionModeleVM)
    {
        // Kept with its concrete type because the property being changed lives on the bound object
        // of a ChampDestinationVM.
        _champDestinationVM = champModeleVM;
    }

    protected override void SetPropriete(Champ valeur)
    {
        _champDestinationVM.ObjetBinded.ChampReferenceLocalisation = valeur;
    }

    protected override Champ GetPropriete()
    {
        return _champDestinationVM.ObjetBinded.ChampReferenceLocalisation;
    }

    protected override ModifierProprieteChampBase<Champ> GetActionModifierProprieteChampData(IChampModeleVM champ, Champ nouvelleValeur, Champ ancienneValeur, string nomConnexion, ConstructionModeleVM constructionModeleVM, bool isDo)
    {
        // Builds the same kind of step for another field. Only a ChampDestinationVM is accepted;
        // any other field type throws InterneException naming the field and its actual type.
        if (champ is ChampDestinationVM champDestinationVM)
        {
            return new ChampReferenceUndo(champDestinationVM, nouvelleValeur, ancienneValeur, nomConnexion, constructionModeleVM);
        }
        throw new InterneException($"Le {champ.Nom} n'est pas un {typeof(ChampDestinationVM)} mais {champ.GetType()}");
    }
}
