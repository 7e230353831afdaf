/*
 * Undoable change of a destination field's formula, stored as text with identifiers.
 */
using System.Runtime.CompilerServices;
using MyCore.FW.Classe;
using MyData.RUI.VueModele;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyData.RUI.UndoRedo;
using MyKernel.BI.BI.MyEnum;

internal sealed partial class ChampDestinationFormuleUndo : ModifierProprieteChampBase<string>
{
    private readonly ChampDestinationVM _ChampDestinationVM;
    public ChampDestinationFormuleUndo(ChampDestinationVM champDestinationVM, string texteFormuleAvecIdentifiantNew, string texteFormuleAvecIdentifiantOld, string nomPropriete, ConstructionModeleVM constructionModeleVM) : base(champDestinationVM, texteFormuleAvecIdentifiantNew, texteFormuleAvecIdentifiantOld, nomPropriete, constructionModeleVM)
    {
        _ChampDestinationVM = champDestinationVM;
    }
    /// <summary>
    /// Order matters: the identifier formula is set first in the field's language, then the source
    /// field list and the name-based formula text are rebuilt from it, and last the project
    /// refreshes the SQL name display and updates the impacted models.
    /// </summary>
    protected override void SetPropriete(string texteFormuleAvecIdentifiant)
    {
        _ChampDestinationVM.SetFormuleAvecIdentifiant(texteFormuleAvecIdentifiant, _ChampDestinationVM.Langue);
        MettreAJourListeChampSource();
        _ChampDestinationVM.MettreAJourTexteFormuleAvecNomChamp();
        _ConstructionModeleVM.ItemModeleDataVM.ProjetDataDC.RefreshMontrerNomSQLItemModeleData(_ConstructionModeleVM.ItemModeleDataVM, _ChampDestinationVM.ObjetBinded, EnumActionDeMiseAJour.MiseAJourModelesImpactes);
    }
    protected override string GetPropriete()
    {
        // The values saved and compared are in identifier form, not the name form shown to the
        // user.
        return _ChampDestinationVM.TexteFormuleAvecIdentifiant;
    }
    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM champModeleVM, string valeurNew, string valeurOld, string nomPropriete, ConstructionModeleVM constructionModeleVM, bool bloquerNotification)
    {
        if (champModeleVM is ChampDestinationVM champDestination)
        {
            return new ChampDestinationFormuleUndo(champDestination, valeurNew, valeurOld, nomPropriete, constructionModeleVM);
        }
        // Any field that is not a ChampDestinationVM raises an InterneException.
        throw new InterneException($"{champModeleVM.Nom} n'est pas de type {typeof(ChampDestinationVM)}");
    }
}
