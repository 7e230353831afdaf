using MyActiveDirectory.FW.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.FW.Classe;
using MyIdentityProvider.Service.Classe;
using Xunit;

namespace MyIdentityProvider.FW.Tests;

public class FabriqueIdentityProviderTests
{
    [Fact]
    public async Task La_fabrique_choisit_le_fournisseur_Aucun_d_apres_la_configuration_et_il_refuse_tout_login()
    {
        IdentityProviderAucun.InitialiserAucun();
        var configuration = FabriqueConfigurationIdentityProvider.Fabriquer(EnumIdentityProviderType.Aucun, null, null, null, false, null, null, null, null, null, null, null);

        var identityProvider = FabriqueIdentityProvider.Fabriquer(configuration, new ServiceIdentityProviderCallBackBouchon());

        Assert.IsType<IdentityProviderAucun>(identityProvider);
        Assert.True(identityProvider.TesterConnexion().IsOperationReussie);
        Assert.True((await identityProvider.ChargerCacheIdentityProviderAsync()).IsOperationReussie);
        Assert.Equal(EnumEtatCacheIdentityProvider.Charge, identityProvider.GetInfoChargementCacheIdentityProvider().Retour.Etat);
        var motDePasse = identityProvider.VerifierMotDePasse("utilisateur", "x", "sel", false);
        Assert.False(motDePasse.IsOperationReussie);
        Assert.False(motDePasse.Retour);
    }

    [Fact]
    public void Un_type_non_initialise_leve_NotImplementedException()
    {
        var configuration = FabriqueConfigurationIdentityProvider.Fabriquer(EnumIdentityProviderType.AzureB2C, null, null, null, false, "t", "id", "client", "secret", "d", "l", "r");

        Assert.Throws<NotImplementedException>(() => FabriqueIdentityProvider.Fabriquer(configuration, null));
    }

    [Fact]
    public void Active_Directory_injoignable_rend_une_erreur_de_connexion_au_lieu_de_lever()
    {
        IdentityProviderActiveDirectory.InitialiserActiveDirectory();
        var configuration = FabriqueConfigurationIdentityProvider.Fabriquer("domaine.invalid");

        var retour = FabriqueIdentityProvider.Fabriquer(configuration, new ServiceIdentityProviderCallBackBouchon()).TesterConnexion();

        Assert.False(retour.IsOperationReussie);
    }
}
