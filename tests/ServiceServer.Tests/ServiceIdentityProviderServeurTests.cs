using Grpc.Net.Client;
using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.Service.Helper;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Service;
using MyIdentityProvider.Service.Classe;
using MyIdentityProvider.Service.Fabrique;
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
        var handler = factory.Server.CreateHandler();
        FabriqueGrpcChannel.Initialiser(() => GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = handler }));
        InjecteurDependanceMyIdentityProviderService.Initialiser();
        return FabriqueServiceIdentityProvider.Fabriquer(new Configuration(), new ServiceIdentityProviderCallBackBouchon());
    }

    [Fact]
    public void Le_serveur_donne_sa_version_et_teste_le_fournisseur_Aucun()
    {
        using var factory = new WebApplicationFactory<Program>();
        var client = CreerClient(factory);

        Assert.Equal(Editeur.VersionComplete, client.GetVersion());
        var retour = client.TesterConnexion(new ConfigurationIdentityProviderAucun());
        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
    }

    [Fact]
    public void Un_fournisseur_non_enregistre_revient_en_erreur_sans_echec_de_l_appel()
    {
        using var factory = new WebApplicationFactory<Program>();
        var client = CreerClient(factory);

        // ServiceServer registers Active Directory and Aucun only; the factory's exception comes back as an error result.
        var retour = client.TesterConnexion(new ConfigurationAzureB2C("tenant", "id", "client", "secret", "domaine", "login", "ropc"));
        Assert.False(retour.IsOperationReussie);
        Assert.Contains("Type d'identity provider inconnu", retour.MessageErreur);
    }
}
