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
    public void Le_magasin_de_licences_ouvert_au_demarrage_ne_liste_aucun_compte_et_ne_connait_aucun_utilisateur()
    {
        using var factory = ServeurDeTest.Creer();
        var canal = ServeurDeTest.Canal(factory);

        // A new store: the account list comes back empty, not as an error.
        var comptes = new CompteService.CompteServiceClient(canal).GetComptes(new Empty());
        Assert.Null(comptes.Erreur);
        Assert.Empty(comptes.Liste.InfoComptes);

        // A licence user that the store doesn't hold comes back through the reply's error case (065's client).
        var utilisateur = new ServiceUtilisateurLicenceGRPC(canal).GetInformationUtilisateurFromLicence(4242);
        Assert.NotNull(utilisateur);
        Assert.False(utilisateur.IsOperationReussie);
        Assert.False(string.IsNullOrEmpty(utilisateur.MessageErreur));
    }
}
