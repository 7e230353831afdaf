using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;

internal sealed partial class ChampMaskEditorVM
{
    /// <summary>
    /// The display mask of the one field selected; none when no single field is.
    /// </summary>
    private MasqueAffichage? GetMasqueChampSelectionne() => (this.SelectedChamp?.ObjetBinded as Champ)?.Masque;

    private EnumMasqueCategorie MasqueSelectionneCategorie => ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(this.GetMasqueChampSelectionne(), EditeurRUI.Produit);

    private EnumMasqueDecimale? MasqueSelectionneDecimale => this.GetMasqueChampSelectionne() is { } masque ? ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(masque.TypeMasque) : null;

    private EnumMasqueDevise? MasqueSelectionneDevise => this.GetMasqueChampSelectionne() is { } masque ? ConversionMasqueAffichageHelper.ToEnumMasqueDevise(masque.TypeMasque) : null;

    private MasqueAffichage? MasqueSelectionnePersonnalised => this.GetMasqueChampSelectionne();

    /// <summary>
    /// The selected field takes the mask built from the three parts.
    /// </summary>
    private void AppliquerMasque(EnumMasqueCategorie categorie, EnumMasqueDecimale? decimale, EnumMasqueDevise? devise)
    {
        this.SelectionnerMasquePersonnalised(ConversionMasqueAffichageHelper.GetMasqueCorrespondant(categorie, decimale, devise, null));
    }

    private void SelectionnerMasquePersonnalised(MasqueAffichage masque)
    {
        if (this.SelectedChamp?.ObjetBinded is Champ champ)
        {
            champ.Masque = masque;
        }
        this.UpdateMasqueListes();
        this.OnPropertyChanged(ChampMaskEditorVM.NomCategorieMasque);
        this.OnPropertyChanged(ChampMaskEditorVM.NomDecimaleMasque);
        this.OnPropertyChanged(ChampMaskEditorVM.NomDeviseMasque);
        this.OnPropertyChanged(ChampMaskEditorVM.NomIsMasquePersonnalisedVisible);
        this.OnPropertyChanged(ChampMaskEditorVM.NomMasquePersonnalised);
    }

    /// <summary>
    /// Renaming starts on the selected field, from its name.
    /// </summary>
    private void RenommerExecute()
    {
        this.SelectedChamp!.NomEnCoursRenommage = this.SelectedChamp.Nom;
        this.SelectedChamp.IsInEdition = true;
    }

    private bool RenommerCanExecute() => this.SelectedChamp != null;
}
