using GalroVik.FW.Classe;
using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyKernel.RPC.Client;
using MyPersistance.FW.Persistance.Classe;
using MyServer.Service;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// A served project's audit settings and dashboard locks through the project persistence's client (065).
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class PersistanceMySystemDashboardsTests
{
    private static string Ouvrir(WebApplicationFactory<Program> factory, string projet, string login)
    {
        _ = factory.Server;
        if (!ServiceProjetsServeur.Singleton.Configurations.Any(x => x.NomProjet == projet))
        {
            var configuration = new ConfigurationMySystemLocal(Directory.CreateDirectory(Path.Combine(ServeurDeTest.DossierDonnees, projet)).FullName, projet, EnumProduit.Server) { StockageMySystem = EnumStockageMySystem.Dossier };
            Assert.True(FabriquePersistanceMySystem.Fabriquer(configuration).EnregistrerProjectInf(new GroupePersistantDico(new Projet(EnumProduit.Server) { Nom = projet }.Cle).ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);
            ServiceProjetsServeur.Singleton.Configurations.Add(configuration);
        }
        var cle = CleSession.Creer().Cle;
        Assert.True(new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cle))
            .InitialiserPersistanceMySystem(new InitialiserPersistanceMySystemRequest { Jeton = new Jeton(projet, login, EnumProduit.Data).ToProto() }).ToRetour().IsOperationReussie);
        return cle;
    }

    private static ServicePersistanceMySystemGRPC Client(WebApplicationFactory<Program> factory, string cle)
    {
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory, cle));
        return new ServicePersistanceMySystemGRPC(new ConfigurationServeur("localhost"), new ServicePersistanceCallBackBouchon(false));
    }

    [Fact]
    public async Task L_audit_active_avec_sa_duree_de_conservation_se_relit_par_le_client()
    {
        using var factory = ServeurDeTest.Creer();
        try
        {
            var alice = Client(factory, Ouvrir(factory, "ProjetAudit", "alice"));

            Assert.True(alice.SetIsAuditActived(true).IsOperationReussie);
            Assert.True(alice.SetAuditDureeConservationEnJours(45).IsOperationReussie);

            Assert.True(alice.GetIsAuditActived().Retour);
            for (int i = 0; i < 20 && alice.GetAuditDureeConservationEnJours().Retour != 45; i++)
                await Task.Delay(100);
            var d = alice.GetAuditDureeConservationEnJours(); Assert.True(d.IsOperationReussie, d.MessageErreur + d.DetailErreur);
            Assert.Equal(45, d.Retour);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task Un_dashboard_verrouille_par_une_session_s_annonce_aux_autres_et_seule_elle_le_libere()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = Ouvrir(factory, "ProjetVerrouDashboard", "alice");
        string cleBob = Ouvrir(factory, "ProjetVerrouDashboard", "bob");
        using var fluxBob = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).Abonner(new Empty());
        await Task.Delay(300);
        try
        {
            var alice = new Jeton("ProjetVerrouDashboard", "alice", EnumProduit.Data);
            Assert.True(Client(factory, cleAlice).VerrouillerDashboard("D1", alice).IsOperationReussie);
            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal("D1", fluxBob.ResponseStream.Current.VerrouillerDashboard.IdDashboard);

            var bob = Client(factory, cleBob);
            bob.DeverrouillerDashboard("D1", new Jeton("ProjetVerrouDashboard", "bob", EnumProduit.Data));
            Assert.Equal("alice", bob.GetDashboardsVerrouilled().Retour["D1"].NomUtilisateur);

            Client(factory, cleAlice).DeverrouillerDashboard("D1", alice);
            Assert.False(bob.GetDashboardsVerrouilled().Retour.ContainsKey("D1"));
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
