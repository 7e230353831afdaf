using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;

using Xunit;

public class ConversionMasqueAffichageHelperTests
{
    [Fact]
    public void A_mask_built_from_a_category_its_decimals_and_its_currency_reads_back_as_the_same_choices()
    {
        foreach (var categorie in new[] { EnumMasqueCategorie.Numerique, EnumMasqueCategorie.Pourcentage, EnumMasqueCategorie.Monetaire, EnumMasqueCategorie.MonetaireKilo })
            foreach (var decimale in categorie.GetMasqueDecimales())
                foreach (EnumMasqueDevise? devise in categorie.GetMasqueDevises().Cast<EnumMasqueDevise?>().DefaultIfEmpty(null))
                {
                    var masque = ConversionMasqueAffichageHelper.GetMasqueCorrespondant(categorie, decimale, devise, null);

                    Assert.Equal(categorie, masque.ToEnumMasqueCategorie(EnumProduit.Builder));
                    Assert.Equal(decimale, masque.TypeMasque.ToEnumMasqueDecimale());
                    Assert.Equal(devise, masque.TypeMasque.ToEnumMasqueDevise());
                }
    }

    [Fact]
    public void An_accounting_mask_keeps_zero_or_two_decimals_and_an_adaptive_number_reads_as_auto_only_for_the_key_user_edition()
    {
        Assert.Equal(EnumMasqueDecimale.Deux, ConversionMasqueAffichageHelper.GetMasqueCorrespondant(EnumMasqueCategorie.Comptable, EnumMasqueDecimale.Trois, null, null).TypeMasque.ToEnumMasqueDecimale());
        Assert.Equal(EnumMasqueAffichage.MasqueComptable0Decimale, ConversionMasqueAffichageHelper.GetMasqueCorrespondant(EnumMasqueCategorie.Comptable, EnumMasqueDecimale.Zero, null, null).TypeMasque);

        var auto = ConversionMasqueAffichageHelper.GetMasqueCorrespondant(EnumMasqueCategorie.NumeriqueAuto, EnumMasqueDecimale.Deux, null, null);
        Assert.True(auto.IsAdaptatif);
        Assert.Equal(EnumMasqueCategorie.NumeriqueAuto, auto.ToEnumMasqueCategorie(EnumProduit.KeyUser));
        Assert.Equal(EnumMasqueCategorie.Numerique, auto.ToEnumMasqueCategorie(EnumProduit.Builder));
    }
}
