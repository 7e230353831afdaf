using GalroVik.FW.Classe;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyServer.Service;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The project persistence service (082) as ServiceServer maps it: a session opened on a project that the server
/// serves, then the project read back through it.
/// </summary>
public class ServicePersistanceMySystemTests
{
    private static PersistanceMySystemService.PersistanceMySystemServiceClient Client(WebApplicationFactory<Program> factory)
    {
        return new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory));
    }

    [Fact]
    public void Un_projet_enregistre_dans_son_dossier_se_relit_par_la_session_ouverte_sur_lui()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory);
        ProjetParConsole.Ajouter(factory, "ProjetPersiste");

        var ouverture = client.InitialiserPersistanceMySystem(new InitialiserPersistanceMySystemRequest { Jeton = new Jeton("ProjetPersiste", "alice", EnumProduit.Data).ToProto() });
        Assert.True(ouverture.ToRetour().IsOperationReussie, ouverture.ToRetour().MessageErreur);
        Assert.True(client.Ping(new Empty()).ToRetour().IsOperationReussie);

        var relu = client.ChargerProjet(new ChargerProjetRequest { Produit = EnumProduit.Server.ToProto() }).ToRetour();
        Assert.True(relu.IsOperationReussie, relu.MessageErreur + relu.DetailErreur);
        Assert.Equal("ProjetPersiste", ((ProprietePersistanteBase)relu.Retour.ToGroupePersistantDico()["Nom"]).GetValeurString());
    }

    [Fact]
    public void Une_session_sur_un_projet_que_le_serveur_ne_sert_pas_n_est_pas_ouverte_et_ne_lit_rien()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory);

        var ouverture = client.InitialiserPersistanceMySystem(new InitialiserPersistanceMySystemRequest { Jeton = new Jeton("ProjetInconnu", "alice", EnumProduit.Data).ToProto() });
        Assert.False(ouverture.ToRetour().IsOperationReussie);
        Assert.False(client.Ping(new Empty()).ToRetour().IsOperationReussie);
        Assert.False(client.ChargerProjet(new ChargerProjetRequest { Produit = EnumProduit.Server.ToProto() }).ToRetour().IsOperationReussie);
    }
}
