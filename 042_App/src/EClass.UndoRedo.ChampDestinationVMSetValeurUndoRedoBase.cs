/*
 * Undoable change of a destination field's language, following the base property-change pattern.
 */
using System.Runtime.CompilerServices;
using MyCore.FW.Classe;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW.MyEnum;

internal sealed class ChampLanguageModifyUndo : ModifierProprieteChampBase<EnumLangue >
{
    /// <summary>
    /// Kept with its concrete type so that Langue can be read and set without casts.
    /// </summary>
    private readonly ChampDestinationVM _ChampDestinationVM;
    public ChampLanguageModifyUndo(ChampDestinationVM champDestinationVM, EnumLangue valeurNew, EnumLangue valeurOld, string nomPropriete, ConstructionModeleVM constructionModeleVM) : base(champDestinationVM, valeurNew, valeurOld, nomPropriete, constructionModeleVM)
    {
        _ChampDestinationVM = champDestinationVM;
    }
    protected override void SetPropriete(EnumLangue valeur)
    {
        _ChampDestinationVM.Langue = valeur;
        // After the language changes, the formula text shown with field names is rebuilt to match
        // it.
        _ChampDestinationVM.MettreAJourTexteFormuleAvecNomChamp();
    }
    protected override EnumLangue GetPropriete()
    {
        return _ChampDestinationVM.Langue;
    }
    /// <summary>
    /// Factory for the same action on another field; only ChampDestinationVM is accepted, and any
    /// other field type raises an InterneException naming the field and its actual type.
    /// </summary>
    protected override ModifierProprieteChampBase<EnumLangue> GetActionModifierProprieteChampData(IChampModeleVM champModeleVM, EnumLangue valeurNew, EnumLangue valeurOld, string nomPropriete, ConstructionModeleVM constructionModeleVM, bool bloquerNotification)
    {
        if (champModeleVM is ChampDestinationVM champDestination)
        {
            return new ChampLanguageModifyUndo(champDestination, valeurNew, valeurOld, nomPropriete, constructionModeleVM);
        }
        throw new InterneException($"{champModeleVM.Nom} n'est pas de type {typeof(ChampDestinationVM)} mais de type {champModeleVM.GetType()}");
    }
}
