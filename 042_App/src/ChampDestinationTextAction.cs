/*
 * Undoable edit of a destination field's validation formula text. The base class drives do and
 * undo through SetPropriete and GetPropriete. Reads return the original text. Writes set the text
 * in the formula's current language, translating names to identifiers with identifiers generated
 * against the field's owner.
 */
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;


class ChampDestinationTextAction : ModifierProprieteChampBase<string>
{
    /// <summary>
    /// Typed copy of the field also given to the base constructor, kept so the overrides reach
    /// ObjetBinded without a cast.
    /// </summary>
    private ChampDestinationVM championeVM;

    public ChampDestinationTextAction(ChampDestinationVM champ, string nouvelleValeur, string vieilleValeur, string nomPropriete, ConstructionModeleVM constructionModeleVM) : base(champ, nouvelleValeur, vieilleValeur, nomPropriete, constructionModeleVM)
    {
        this.championeVM = champ;
    }

    protected override void SetPropriete(string valeur)
    {
        // Passes the formula's own Langue back in, so the edit never changes the language the text
        // is read in.
        this.championeVM.ObjetBinded.QualiteTexteFormuleValidation.SetTexte(valeur, this.championeVM.ObjetBinded.QualiteTexteFormuleValidation.Langue, MyKernel.BI.Moteur.EnumSensTraductionChamp.NomVersIdentifiant, new ContainerGenerateurIdentifiantChamp(this.championeVM.ObjetBinded.Owner));
    }

    protected override string GetPropriete()
    {
        return championeVM.ObjetBinded.QualiteTexteFormuleValidation.TexteOrigine;
    }

    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM champ, string nouvelleValeur, string vieilleValeur, string nomPropriete, ConstructionModeleVM constructionModeleVM, bool autoriserGeolocalisation)
    {
        ChampDestinationVM championDestinationVM = champ as ChampDestinationVM;

        if (championDestinationVM != null)
        {
            return new ChampDestinationTextAction(championDestinationVM, nouvelleValeur, vieilleValeur, nomPropriete, constructionModeleVM);
        }
        else
        {
            // Any other field view model is rejected with an internal exception whose message
            // includes the field's Nom and the expected view model type.
            throw new MyCore.FW.Classe.InterneException($"{StringDecoder.GetText(-1034665184)}{((INomModifiable)champ).Nom}{StringDecoder.GetText(-1034665008)}{typeof(ChampDestinationVM)}{StringDecoder.GetText(-1034664991)}");
        }
    }
}
