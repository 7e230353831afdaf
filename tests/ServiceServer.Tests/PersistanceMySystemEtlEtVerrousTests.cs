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
/// The project persistence's ETL programs and locks as ServiceServer maps them: an ETL program saved through the session into
/// the project's execution folder, and the mapping tables lock that one session holds at a time.
/// </summary>
public class PersistanceMySystemEtlEtVerrousTests
{
    private static PersistanceMySystemService.PersistanceMySystemServiceClient Session(WebApplicationFactory<Program> factory, string projet, string login)
    {
        var client = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory));
        var ouverture = client.InitialiserPersistanceMySystem(new InitialiserPersistanceMySystemRequest { Jeton = new Jeton(projet, login, EnumProduit.Data).ToProto() });
        Assert.True(ouverture.ToRetour().IsOperationReussie, ouverture.ToRetour().MessageErreur);
        return client;
    }

    [Fact]
    public void Le_verrou_des_tables_de_correspondance_reste_a_la_session_qui_le_tient_jusqu_a_ce_qu_elle_le_rende()
    {
        using var factory = ServeurDeTest.Creer();
        ProjetParConsole.Ajouter(factory, "ProjetVerrouTables");
        var alice = Session(factory, "ProjetVerrouTables", "alice");
        var bob = Session(factory, "ProjetVerrouTables", "bob");
        var jetonAlice = new Jeton("ProjetVerrouTables", "alice", EnumProduit.Data).ToProto();
        var jetonBob = new Jeton("ProjetVerrouTables", "bob", EnumProduit.Data).ToProto();

        Assert.True(alice.VerrouillerTablesCorrespondances(jetonAlice).ToRetour().IsOperationReussie);
        bob.VerrouillerTablesCorrespondances(jetonBob);
        bob.DeverrouillerTablesCorrespondances(jetonBob);
        var etat = bob.IsTablesCorrespondancesVerrouilled(new Empty()).Retour;
        Assert.True(etat.Bool);
        Assert.Equal("alice", etat.Jeton.ToJeton().NomUtilisateur);

        alice.DeverrouillerTablesCorrespondances(jetonAlice);
        Assert.False(bob.IsTablesCorrespondancesVerrouilled(new Empty()).Retour.Bool);
    }

    [Fact]
    public void Un_programme_ETL_enregistre_par_la_session_s_ecrit_dans_le_dossier_d_execution_du_projet_et_se_relit_avec_son_nom()
    {
        using var factory = ServeurDeTest.Creer();
        ProjetParConsole.Ajouter(factory, "ProjetETLPersiste");
        var client = Session(factory, "ProjetETLPersiste", "alice");
        var etl = new ProgrammeEtl("Chargement") { };
        var groupe = new GroupePersistantDico(etl.Cle);
        etl.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);

        var enregistre = client.EnregistrerETL(new EnregistrerETLRequest { NomETL = "Chargement", IdentifiantETL = etl.Identifiant ?? "", Groupe = groupe.ToGroupePersistantBinaire().ToProto(), TypeStockageFichier = EnumTypeStockageFichier.XML.ToProto() }).ToRetour();
        Assert.True(enregistre.IsOperationReussie, enregistre.MessageErreur + enregistre.DetailErreur);

        Assert.Single(Directory.EnumerateFiles(Path.Combine(ServeurDeTest.DossierDonnees, "ProjetETLPersiste"), "Chargement*", SearchOption.AllDirectories));
        string nom = Assert.Single(client.RecupererNomsETLs(new Empty()).Retour);
        var relu = client.ChargerETL(new ChargerETLRequest { NomETL = nom }).ToRetour();
        Assert.True(relu.IsOperationReussie, relu.MessageErreur);
        var charge = new ProgrammeEtl();
        charge.Charger(relu.Retour.ToGroupePersistantDico(), MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable, false);
        Assert.Equal("Chargement", charge.Nom);
    }
}
