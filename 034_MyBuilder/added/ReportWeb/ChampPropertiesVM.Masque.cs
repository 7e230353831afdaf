using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.MyEnum;

internal sealed partial class ChampPropertiesVM
{
    internal MasqueAffichage GetMasqueAffichage() => _masqueAffichage;

    /// <summary>
    /// The category, decimals, currency and custom mask shown are all read from the mask, so each is raised again.
    /// </summary>
    private void SetMasqueAffichage(MasqueAffichage masque)
    {
        _masqueAffichage = masque;
        OnPropertyChanged(CategorieMasquePropertyName);
        OnPropertyChanged(DecimaleMasquePropertyName);
        OnPropertyChanged(DeviseMasquePropertyName);
        OnPropertyChanged(IsMasquePersonnalisedVisiblePropertyName);
        OnPropertyChanged(MasquePersonnalisedPropertyName);
    }

    private void SetMasqueAffichage(EnumMasqueCategorie categorie, EnumMasqueDecimale? decimale, EnumMasqueDevise? devise)
    {
        SetMasqueAffichage(ConversionMasqueAffichageHelper.GetMasqueCorrespondant(categorie, decimale, devise, null));
    }
}
