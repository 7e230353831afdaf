using GalroVik.FW.Classe;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Mvc.Testing;
using MyBuilder.RPC.Client.Client;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Streaming;
using MyKernel.BI.Service.Streaming.Interface;
using MyKernel.RPC.Client;
using MyPersistance.FW.Persistance.Interface;
using MyServer.Service;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// Streaming, Repartition, CommentaireReportCache and PersistanceCenter (082) mapped by ServiceServer, through the clients
/// of 065 and 033, each channel with its own session key as MyGrpcClientHelper gives it.
/// </summary>
public class ServicesFichiersEtCenterTests
{
    [Fact]
    public async Task Un_fichier_envoye_dans_le_dossier_du_projet_se_relit_et_sans_initialisation_l_envoi_revient_en_erreur()
    {
        using var factory = ServeurDeTest.Creer();
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        var projet = ProjetParConsole.Ajouter(factory, "ProjetStreaming").SourceProjet.Configuration;
        var contenu = Enumerable.Range(0, 3_000_000).Select(i => (byte)i).ToArray();

        var client = new StreamingFileClient(new ConfigurationServeur("localhost"));
        client.Initialiser("ProjetStreaming");
        var envoi = await client.EnvoyerFichier(new MyStreamMessage("Rapports", "ventes.bin", EnumEmplacementFichier.ConfigurationLocale, new MemoryStream(contenu)));
        Assert.True(envoi.IsOperationReussie);
        Assert.Equal(contenu, File.ReadAllBytes(Path.Combine(projet.CheminDossierDonneeConfigurationFichier(), "Rapports", "ventes.bin")));

        using var relu = await client.RecevoirFichierAvecNom(new MyMessageParametre("Rapports", "ventes.bin", EnumEmplacementFichier.ConfigurationLocale));
        Assert.Equal(contenu, ((MemoryStream)relu.Stream).ToArray());

        // Another session that named no project has no stream: the server answers the error case.
        var sansProjet = await new StreamingFileClient(new ConfigurationServeur("localhost")).EnvoyerFichier(new MyStreamMessage("Rapports", "x.bin", EnumEmplacementFichier.ConfigurationLocale, new MemoryStream(contenu)));
        Assert.False(sansProjet.IsOperationReussie);
    }

    [Fact]
    public void Un_serveur_secondaire_retient_son_principal_et_refuse_un_principal_injoignable()
    {
        using var factory = ServeurDeTest.Creer();
        var client = new RepartitionClient(ServeurDeTest.CanalDeSession(factory));
        // Nothing listens on that port.
        var principal = new ServeurSecondaire { Serveur = "127.0.0.1", Port = 1 };

        try
        {
            Assert.True(client.Initialiser(principal.Enregistrer()).IsOperationReussie);
            Assert.Equal("127.0.0.1", MyKernel.BI.Service.ControleurServeurSecondaire.ServeurPrincipal.Serveur);

            // The secondary calls the main server back.
            Assert.False(client.TesterConnexionRetour(principal.Enregistrer()).IsOperationReussie);
        }
        finally
        {
            // The process serves the other tests as a main server again.
            MyKernel.BI.Service.ControleurServeurSecondaire.ServeurPrincipal = null;
        }
    }

    [Fact]
    public async Task Un_commentaire_en_cache_se_relit_et_un_inconnu_revient_en_erreur()
    {
        using var factory = ServeurDeTest.Creer();
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        await using var client = new ServiceCommentaireReportCacheGRPC(new ConfigurationServeur("localhost"));

        var id = MyServer.Service.Classe.CommentaireReportCache.CommentaireReportCache.AjouterCommentaire("Chiffres du mois");
        var relu = await client.GetCommentaireAsync(id, CancellationToken.None);
        Assert.True(relu.IsOperationReussie);
        Assert.Equal("Chiffres du mois", relu.Retour);

        var inconnu = await client.GetCommentaireAsync(Guid.NewGuid().ToString(), CancellationToken.None);
        Assert.False(inconnu.IsOperationReussie);
        Assert.False(string.IsNullOrEmpty(inconnu.MessageErreur));
    }

    [Fact]
    public void Une_distribution_enregistree_dans_le_center_du_projet_se_relit_et_un_projet_inconnu_revient_en_erreur()
    {
        using var factory = ServeurDeTest.Creer();
        ProjetParConsole.Ajouter(factory, "ProjetCenter");
        var client = new PersistanceCenterService.PersistanceCenterServiceClient(ServeurDeTest.CanalDeSession(factory));
        var projet = new Metadata { { "nomprojet", "ProjetCenter" } };

        var enregistre = client.EnregistrerDiffusionCenter(new DistributionDTOProto { DistributionId = "d1", Name = "Ventes", Description = "Mensuel" }, projet);
        Assert.True(enregistre.IsOperationReussie);

        var relue = client.GetDistributionByIdentifiant(new IdDistributionProto { Id = "d1" }, projet);
        Assert.Equal("Ventes", relue.Distribution.Name);
        Assert.Equal("Mensuel", relue.Distribution.Description);

        var inconnu = client.GetDistributionByIdentifiant(new IdDistributionProto { Id = "d1" }, new Metadata { { "nomprojet", "Inconnu" } });
        Assert.NotNull(inconnu.Erreur);
        Assert.False(inconnu.Erreur.IsOperationReussie);
    }
}
