using GalroVik.FW.Classe;
using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using MyKernel.RPC.Client;
using MyPersistance.FW.Persistance.Classe;
using MyServer.Service;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// A model saved through the project persistence's client (065) against ServiceServer: read back, announced to the
/// project's other sessions, and refused to a session that the server never opened; an attribute saved and listed; an ETL launch logged and read back.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class PersistanceMySystemClientTests
{
    private static string ServirProjet(WebApplicationFactory<Program> factory, string nom) => ProjetParConsole.Ajouter(factory, nom).Nom;

    private static string Ouvrir(WebApplicationFactory<Program> factory, string projet, string login)
    {
        var cle = CleSession.Creer().Cle;
        var ouverture = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cle))
            .InitialiserPersistanceMySystem(new InitialiserPersistanceMySystemRequest { Jeton = new Jeton(projet, login, EnumProduit.Data).ToProto() }).ToRetour();
        Assert.True(ouverture.IsOperationReussie, ouverture.MessageErreur);
        return cle;
    }

    private static ServicePersistanceMySystemGRPC Client(WebApplicationFactory<Program> factory, string cle)
    {
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory, cle));
        return new ServicePersistanceMySystemGRPC(new ConfigurationServeur("localhost"), new ServicePersistanceCallBackBouchon(false));
    }

    private static ItemPersistantBinaire Modele()
    {
        var groupe = new GroupePersistantDico("Modele");
        groupe.AjouterValeur("Chiffre d'affaires", "Titre");
        return new ItemPersistantBinaire("M1", "CA", "Commercial", null, groupe.ToGroupePersistantBinaire());
    }

    [Fact]
    public async Task Un_modele_enregistre_par_le_client_se_relit_et_s_annonce_aux_autres_sessions_du_projet()
    {
        using var factory = ServeurDeTest.Creer();
        string projet = ServirProjet(factory, "ProjetModeleClient");
        string cleAlice = Ouvrir(factory, projet, "alice");
        string cleBob = Ouvrir(factory, projet, "bob");
        using var fluxBob = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).Abonner(new Empty());
        await Task.Delay(300);
        try
        {
            var alice = Client(factory, cleAlice);
            var droits = new GroupePersistantDico("Droits");
            droits.AjouterValeur("Lecture", "bob");

            var enregistre = alice.EnregistrerModele(Modele(), droits.ToGroupePersistantBinaire(), 0, EnumTypeStockageFichier.XML, new Jeton(projet, "alice", EnumProduit.Data), false);
            Assert.True(enregistre.IsOperationReussie, enregistre.MessageErreur + enregistre.DetailErreur);

            var relu = alice.ChargerModele("Commercial", "CA", 0);
            Assert.True(relu.IsOperationReussie, relu.MessageErreur);
            Assert.Equal("Chiffre d'affaires", relu.Retour.ToGroupePersistantDico().GetPropriete("Titre"));

            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            var annonce = fluxBob.ResponseStream.Current.EnregistrerItem;
            Assert.Equal("M1", annonce.IdItem);
            Assert.Equal("alice", annonce.JetonModificateur.ToJeton().NomUtilisateur);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Un_modele_envoye_par_une_session_que_le_serveur_n_a_pas_ouverte_est_refuse_et_rien_n_est_ecrit()
    {
        using var factory = ServeurDeTest.Creer();
        string projet = ServirProjet(factory, "ProjetModeleRefuse");
        try
        {
            var inconnu = Client(factory, CleSession.Creer().Cle);

            Assert.False(inconnu.EnregistrerModele(Modele(), default, 0, EnumTypeStockageFichier.XML, new Jeton(projet, "eve", EnumProduit.Data), false).IsOperationReussie);
            Assert.Empty(Directory.EnumerateFiles(Path.Combine(ServeurDeTest.DossierDonnees, projet), "CA*", SearchOption.AllDirectories));
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Un_attribut_enregistre_par_le_client_figure_dans_les_attributs_du_projet()
    {
        using var factory = ServeurDeTest.Creer();
        string projet = ServirProjet(factory, "ProjetAttributClient");
        try
        {
            var alice = Client(factory, Ouvrir(factory, projet, "alice"));
            var attribut = new GroupePersistantDico("Attribut");
            attribut.AjouterValeur("France", "Valeur");

            Assert.True(alice.EnregistrerAttribut("Pays", attribut.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML, 0).IsOperationReussie);
            var noms = alice.RecupererNomsAttributs();
            Assert.True(noms.IsOperationReussie, noms.MessageErreur);
            Assert.StartsWith("Pays", Assert.Single(noms.Retour));
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Les_utilisateurs_enregistres_par_le_client_se_relisent_dans_le_projet_servi()
    {
        using var factory = ServeurDeTest.Creer();
        string projet = ServirProjet(factory, "ProjetUtilisateursClient");
        try
        {
            var alice = Client(factory, Ouvrir(factory, projet, "alice"));
            var projetClient = new Projet(EnumProduit.Server) { Nom = projet };
            projetClient.GestionUtilisateurs.Utilisateurs.Add(new Utilisateur(projetClient, projetClient.GestionUtilisateurs, "jdupont") { Prenom = "Jean" });

            var enregistre = alice.EnregistrerUtilisateurs(projetClient.GestionUtilisateurs, new Jeton(projet, "alice", EnumProduit.Data), false, false);
            Assert.True(enregistre.IsOperationReussie, enregistre.MessageErreur + enregistre.DetailErreur);

            var relus = alice.ChargerUtilisateurs(true);
            Assert.True(relus.IsOperationReussie, relus.MessageErreur + relus.DetailErreur);
            var gestion = new Projet(EnumProduit.Server) { Nom = projet }.GestionUtilisateurs;
            Assert.True(gestion.Charger(relus.Retour.ToGroupePersistantDico(), MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable, false).IsOperationReussie);
            Assert.Equal("Jean", Assert.Single(gestion.Utilisateurs, u => u.Login == "jdupont").Prenom);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Des_utilisateurs_envoyes_pour_un_projet_que_le_serveur_n_a_pas_charge_sont_refuses()
    {
        using var factory = ServeurDeTest.Creer();
        // A project folder that the server's settings list and that no source loaded.
        _ = factory.Server;
        const string projet = "ProjetUtilisateursNonCharge";
        var configuration = new ConfigurationMySystemLocal(ProjetParConsole.Dossier(projet), projet, EnumProduit.Server) { StockageMySystem = EnumStockageMySystem.Dossier };
        Assert.True(FabriquePersistanceMySystem.Fabriquer(configuration).EnregistrerProjectInf(new GroupePersistantDico(new Projet(EnumProduit.Server) { Nom = projet }.Cle).ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);
        ServiceProjetsServeur.Singleton.Configurations.Add(configuration);
        try
        {
            var alice = Client(factory, Ouvrir(factory, projet, "alice"));
            var projetClient = new Projet(EnumProduit.Server) { Nom = projet };
            Assert.False(alice.EnregistrerUtilisateurs(projetClient.GestionUtilisateurs, new Jeton(projet, "alice", EnumProduit.Data), false, false).IsOperationReussie);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task Un_lancement_ETL_journalise_par_le_client_se_relit_dans_l_historique_du_projet()
    {
        using var factory = ServeurDeTest.Creer();
        string projet = ServirProjet(factory, "ProjetJournalClient");
        try
        {
            var alice = Client(factory, Ouvrir(factory, projet, "alice"));
            DateTime debut = new DateTime(2026, 12, 13, 9, 30, 0);
            var log = new LogETLCSV(projet, "Clients", "Base", "Ajout", 12, 0, 0, 0, 0, 5, debut, debut.AddMinutes(2), TimeSpan.FromMinutes(2),
                false, false, debut, "Data", "L1", "Lanceur", "P1", "Programme", "S1", "Planification", debut, "1.0");

            Assert.True(alice.EcrireLogETLCSV(log, false).IsOperationReussie);
            var historique = await alice.GetHistoriqueLancementsFromLogAsync(EnumTypeLog.ETL, null);

            Assert.True(historique.IsOperationReussie, historique.MessageErreur);
            Assert.Equal("Clients", Assert.Single(historique.Retour).NomObjet);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
