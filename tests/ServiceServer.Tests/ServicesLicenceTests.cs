using MyIdentity.BI.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Abstraction.Classe;
using MyKernel.RPC.Client;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The account and licence-user services (082) over the licence store that ServiceServer opens at its start.
/// </summary>
public class ServicesLicenceTests
{
    [Fact]
    public void Le_magasin_ouvert_au_demarrage_refuse_un_compte_a_cle_non_validee_et_ne_connait_aucun_utilisateur()
    {
        using var factory = ServeurDeTest.Creer();
        var canal = ServeurDeTest.Canal(factory);
        var comptes = new CompteService.CompteServiceClient(canal);

        // The store takes an account only once the licensing service has validated its key: none is reachable, so it is refused.
        var ajout = new PersistanceLicence().AjouterCompteAsync("CLE-NON-VALIDEE", "Societe A", EnumEditionProduit.BusinessEvolution, new ConfigurationIdentityProviderAucun(), false).Result;
        Assert.False(ajout.IsOperationReussie);

        // The account list comes back empty, not as an error.
        var liste = comptes.GetComptes(new Empty());
        Assert.Null(liste.Erreur);
        Assert.Empty(liste.Liste.InfoComptes);

        // A licence user that the store doesn't hold comes back through the reply's error case (065's client).
        var inconnu = new ServiceUtilisateurLicenceGRPC(canal).GetInformationUtilisateurFromLicence(4242);
        Assert.NotNull(inconnu);
        Assert.False(inconnu.IsOperationReussie);
        Assert.False(string.IsNullOrEmpty(inconnu.MessageErreur));
    }
}
