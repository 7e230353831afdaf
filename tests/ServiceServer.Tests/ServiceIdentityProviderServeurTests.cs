using Grpc.Core;
using Grpc.Net.Client;
using GalroVik.FW.Classe;
using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.Service.Helper;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Service;
using MyIdentityProvider.Service.Classe;
using MyIdentityProvider.Service.Fabrique;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// ServiceServer's Program hosted in memory (TestServer): 060's client calls 061's ServiceIdentityProviderServeur.
/// </summary>
public class ServiceIdentityProviderServeurTests
{
    private sealed class Configuration : IReadOnlyConfigurationServeur
    {
        public string Serveur => "localhost";
        public int Port => 9089;
        public bool IsSSL => false;
    }

    private static MyIdentityProvider.Service.Interface.IServiceIdentityProviderSimple CreerClient(WebApplicationFactory<Program> factory)
    {
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.Canal(factory));
        InjecteurDependanceMyIdentityProviderService.Initialiser();
        return FabriqueServiceIdentityProvider.Fabriquer(new Configuration(), new ServiceIdentityProviderCallBackBouchon());
    }

    [Fact]
    public void Le_serveur_donne_sa_version_et_teste_le_fournisseur_Aucun()
    {
        using var factory = ServeurDeTest.Creer();
        var client = CreerClient(factory);

        Assert.Equal(Editeur.VersionComplete, client.GetVersion());
        var retour = client.TesterConnexion(new ConfigurationIdentityProviderAucun());
        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
    }

    [Fact]
    public void Un_fournisseur_Azure_B2C_enregistre_au_demarrage_revient_en_erreur_sans_echec_de_l_appel()
    {
        using var factory = ServeurDeTest.Creer();
        var client = CreerClient(factory);

        // ServiceServer registers the Azure providers too: the B2C provider is built, and its failing connection comes back as an error result.
        var retour = client.TesterConnexion(new ConfigurationAzureB2C("tenant", "id", "client", "secret", "domaine", "login", "ropc"));
        Assert.False(retour.IsOperationReussie);
        Assert.DoesNotContain("Type d'identity provider inconnu", retour.MessageErreur ?? string.Empty);
    }

    [Fact]
    public async Task La_session_abonnee_recoit_le_debut_et_l_erreur_du_chargement_du_cache()
    {
        using var factory = ServeurDeTest.Creer();
        var channel = ServeurDeTest.Canal(factory);
        var client = new IdentityProviderService.IdentityProviderServiceClient(channel);
        var session = new Metadata { { CleSession.SESSION_KEY, Guid.NewGuid().ToString() } };
        // Active Directory can't load here (no directory on this machine), so the load ends in error.
        var configuration = new ConfigurationIdentityProviderProto { ActiveDirectory = new ConfigurationActiveDirectoryProto { Domaine = "annuaire.test" } };

        Assert.True((await client.InitialiserAsync(new TelbeZa.RPC.Empty(), session)).IsOperationReussie);
        using var abonnement = client.Abonner(new TelbeZa.RPC.Empty(), session);
        var lecture = abonnement.ResponseStream.MoveNext(CancellationToken.None);
        var recus = new List<CallBackResponseChargementCacheIdentityProvider>();
        RetourAvecErreurProto retour = null;
        // The stream is attached once the server has taken the Abonner call: load again until a start and an error came.
        for (int i = 0; i < 50 && !(recus.Any(r => r.RetourCase == CallBackResponseChargementCacheIdentityProvider.RetourOneofCase.Debut) && recus.Any(r => r.RetourCase == CallBackResponseChargementCacheIdentityProvider.RetourOneofCase.EnErreur)); i++)
        {
            retour = await client.ChargerCacheIdentityProviderAsync(configuration);
            while (await Task.WhenAny(lecture, Task.Delay(100)) == lecture && await lecture)
            {
                recus.Add(abonnement.ResponseStream.Current);
                lecture = abonnement.ResponseStream.MoveNext(CancellationToken.None);
            }
        }

        var debut = recus.First(r => r.RetourCase == CallBackResponseChargementCacheIdentityProvider.RetourOneofCase.Debut);
        Assert.Equal("annuaire.test", debut.Debut.Configuration.ActiveDirectory.Domaine);
        var erreur = recus.First(r => r.RetourCase == CallBackResponseChargementCacheIdentityProvider.RetourOneofCase.EnErreur);
        Assert.Equal(3, erreur.CallBackType);
        Assert.False(retour.IsOperationReussie);
    }
}
