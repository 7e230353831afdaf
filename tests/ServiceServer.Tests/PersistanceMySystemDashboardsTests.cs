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
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyServer.Service;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// A served project's audit settings, dashboard folders, dashboard locks, collaborative item locks, mapping tables and impacts through the project persistence's client (065).
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class PersistanceMySystemDashboardsTests
{
    internal static string Ouvrir(WebApplicationFactory<Program> factory, string projet, string login)
    {
        ProjetParConsole.Ajouter(factory, projet);
        var cle = CleSession.Creer().Cle;
        Assert.True(new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cle))
            .InitialiserPersistanceMySystem(new InitialiserPersistanceMySystemRequest { Jeton = new Jeton(projet, login, EnumProduit.Data).ToProto() }).ToRetour().IsOperationReussie);
        return cle;
    }

    internal static ServicePersistanceMySystemGRPC Client(WebApplicationFactory<Program> factory, string cle)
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

    [Fact]
    public void Un_modele_verrouille_par_une_session_est_liste_avec_son_detenteur_et_les_modeles_publies_aussi()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = Ouvrir(factory, "ProjetVerrouItem", "alice");
        string cleBob = Ouvrir(factory, "ProjetVerrouItem", "bob");
        try
        {
            var alice = new Jeton("ProjetVerrouItem", "alice", EnumProduit.Data);
            Assert.True(Client(factory, cleAlice).VerrouillerItem("M1", alice).IsOperationReussie);
            Assert.True(Client(factory, cleAlice).VerrouillerModelesPublied(alice).IsOperationReussie);

            var bob = Client(factory, cleBob);
            bob.VerrouillerItem("M1", new Jeton("ProjetVerrouItem", "bob", EnumProduit.Data));
            Assert.Equal("alice", bob.GetItemsProjetVerrouilledCollaboratif().Retour["M1"].NomUtilisateur);
            var publies = bob.IsModelesPubliedVerrouilled().Retour;
            Assert.True(publies.Item1);
            Assert.Equal("alice", publies.Item2.NomUtilisateur);
            Assert.Equal("alice", Assert.Single(bob.GetVerrouilleursCollaboratif("ProjetVerrouItem").Retour).NomUtilisateur);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task Les_donnees_ETL_d_un_modele_enregistrees_s_annoncent_aux_autres_sessions_comme_une_fin_d_ETL()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = Ouvrir(factory, "ProjetInfosETL", "alice");
        string cleBob = Ouvrir(factory, "ProjetInfosETL", "bob");
        using var fluxBob = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).Abonner(new Empty());
        await Task.Delay(300);
        var modele = new ModeleFichier("Commandes", null, new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier), EnumTypeModele.Texte, false);
        try
        {
            var item = new ItemPersistantBinaire(modele.Identifiant, modele.Nom, string.Empty, null, modele.CreerGroupePourETL().ToGroupePersistantBinaire());
            var retour = Client(factory, cleAlice).EnregistrerInfoETLModele(item, EnumTypeStockageFichier.XML, new Jeton("ProjetInfosETL", "alice", EnumProduit.Data));

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal(modele.Identifiant, fluxBob.ResponseStream.Current.EnregistrerItem.IdItem);
            Assert.Equal(EnumContexteEnregistrementProto.EnregistrementFinEtl, fluxBob.ResponseStream.Current.EnregistrerItem.ContexteEnregistrement);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Le_tableau_de_bord_servi_prend_l_identifiant_que_le_client_lui_donne()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = Ouvrir(factory, "ProjetIdentifiants", "alice");
        var palettes = new PalettesManager();
        var dashboard = new Dashboard("Synthèse", null, null, palettes, new ThemeProjet(palettes));
        string ancien = dashboard.Identifiant;
        ProjectServerCache.GetProjet("ProjetIdentifiants").Retour.OnEnregistrerDashboard(dashboard);
        try
        {
            var retour = Client(factory, cle).MettreAJourIdDashboard(ancien, "nouvel-identifiant", "Synthèse", new Jeton("ProjetIdentifiants", "alice", EnumProduit.Data));

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.Equal("nouvel-identifiant", dashboard.Identifiant);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task Les_tableaux_de_bord_modifies_sont_ceux_dont_la_version_servie_differe_de_celle_du_client()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = Ouvrir(factory, "ProjetVersions", "alice");
        var palettes = new PalettesManager();
        var dashboard = new Dashboard("Synthèse", null, null, palettes, new ThemeProjet(palettes));
        ProjectServerCache.GetProjet("ProjetVersions").Retour.OnEnregistrerDashboard(dashboard);
        var ancienneVersion = new IdVersion();
        try
        {
            var client = Client(factory, cle);
            var aJour = await client.GetDashboardsModifiedAsync([(dashboard.Identifiant, dashboard.IdVersion)]);
            Assert.True(aJour.IsOperationReussie, aJour.MessageErreur);
            Assert.Empty(aJour.Retour);

            var modifies = await client.GetDashboardsModifiedAsync([(dashboard.Identifiant, ancienneVersion), ("supprime", ancienneVersion)]);
            Assert.Equal(new[] { dashboard.Identifiant, "supprime" }, modifies.Retour);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Le_tableau_de_bord_qui_utilise_un_champ_figure_dans_l_impact_de_ce_champ_lu_par_la_session()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = Ouvrir(factory, "ProjetImpacts", "alice");
        var projet = ProjectServerCache.GetProjet("ProjetImpacts").Retour;
        var modele = new ModeleFichier("Commandes", null, new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier), EnumTypeModele.Texte, false);
        var champ = new Champ("CLIENT", "Client", "Client", null, modele) { Type = EnumChamp.Texte };
        ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
        ChampReportCenter.InitialiserFabriqueReport();
        var palettes = new PalettesManager();
        var dashboard = new Dashboard("Synthèse", null, null, palettes, new ThemeProjet(palettes));
        var rapport = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
        rapport.Modele = modele;
        rapport.ChampLignes.Add(rapport.CreerChampReport(champ, EnumFonction.Ligne));
        var onglet = new Onglet(null, dashboard);
        onglet.Blocs.Add(new Bloc(null) { Report = rapport });
        dashboard.Onglets.Add(onglet);
        projet.OnEnregistrerDashboard(dashboard);
        try
        {
            var impacts = Client(factory, cle).GetImpactEtDependanceItemsImpacted([(modele.Identifiant, champ.Identifiant)]);

            Assert.True(impacts.IsOperationReussie, impacts.MessageErreur);
            Assert.Equal("Synthèse", Assert.Single(impacts.Retour[(modele.Identifiant, champ.Identifiant)]).Nom);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task Une_table_de_correspondance_est_refusee_tant_qu_une_autre_session_tient_les_tables_puis_s_annonce()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = Ouvrir(factory, "ProjetTables", "alice");
        string cleBob = Ouvrir(factory, "ProjetTables", "bob");
        using var fluxBob = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).Abonner(new Empty());
        await Task.Delay(300);
        var alice = new Jeton("ProjetTables", "alice", EnumProduit.Data);
        try
        {
            var table = new GroupePersistantDico("Table").ToGroupePersistantBinaire();
            Assert.True(Client(factory, cleAlice).VerrouillerTablesCorrespondances(alice).IsOperationReussie);

            var refus = Client(factory, cleBob).AjouterTableCorrespondance("Pays", table, EnumTypeStockageFichier.XML, new Jeton("ProjetTables", "bob", EnumProduit.Data));
            Assert.False(refus.IsOperationReussie);

            var ajout = Client(factory, cleAlice).AjouterTableCorrespondance("Pays", table, EnumTypeStockageFichier.XML, alice);
            Assert.True(ajout.IsOperationReussie, ajout.MessageErreur + ajout.DetailErreur);
            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal("Pays", fluxBob.ResponseStream.Current.AjouterTableCorrespondance.TableNom);
        }
        finally
        {
            Client(factory, cleAlice).DeverrouillerTablesCorrespondances(alice);
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task Une_table_de_correspondance_enregistree_s_annonce_aux_autres_sessions_et_entre_dans_le_projet_servi()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = Ouvrir(factory, "ProjetTablesEnregistrees", "alice");
        string cleBob = Ouvrir(factory, "ProjetTablesEnregistrees", "bob");
        using var fluxBob = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).Abonner(new Empty());
        await Task.Delay(300);
        try
        {
            var table = new GroupePersistantDico(nameof(TableCorrespondance)).ToGroupePersistantBinaire();
            var retour = Client(factory, cleAlice).EnregistrerTableCorrespondance(true, "Pays", table, EnumTypeStockageFichier.XML, new Jeton("ProjetTablesEnregistrees", "alice", EnumProduit.Data));

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal("Pays", fluxBob.ResponseStream.Current.EnregistrerTableCorrespondance.TableNom);
            Assert.Contains(ProjectServerCache.GetProjet("ProjetTablesEnregistrees").Retour.TablesCorrespondance, t => t.Nom == "Pays");

            // A token whose project is served by no configuration is refused before anything is saved.
            Assert.False(Client(factory, cleAlice).EnregistrerTableCorrespondance(false, "Pays", table, EnumTypeStockageFichier.XML, new Jeton("ProjetAbsent", "alice", EnumProduit.Data)).IsOperationReussie);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task Les_jetons_OAuth_envoyes_entrent_dans_le_registre_du_projet_et_s_annoncent_aux_autres_sessions()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = Ouvrir(factory, "ProjetJetons", "alice");
        string cleBob = Ouvrir(factory, "ProjetJetons", "bob");
        using var fluxBob = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).Abonner(new Empty());
        await Task.Delay(300);
        try
        {
            var jeton = new TokenOAuth { Token = "acces", RefreshToken = "rafraichissement" };
            var groupeJeton = new GroupePersistantDico(nameof(TokenOAuth));
            jeton.Enregistrer(groupeJeton, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Charger);
            var proprietes = new GroupePersistantDico("Proprietes");
            proprietes.AjouterGroupeList("TokenOAuth").Add(groupeJeton);

            Assert.True(Client(factory, cleAlice).EnregistrerTokensOAuth(proprietes.ToGroupePersistantBinaire()).IsOperationReussie);

            Assert.IsType<TokenOAuth>(ControleurTokenOAuth.GetToken(jeton.Identifiant));
            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal(CallBackResponsePersistanceMySystem.RetourOneofCase.EnregistrerTokensOAuth, fluxBob.ResponseStream.Current.RetourCase);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Un_dossier_de_tableaux_de_bord_deplace_par_le_client_change_de_parent_dans_le_projet_servi()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = Ouvrir(factory, "ProjetDeplacements", "alice");
        var jeton = new Jeton("ProjetDeplacements", "alice", EnumProduit.Data);
        try
        {
            var client = Client(factory, cle);
            var dossiers = new[] { new DashboardGroupe("Ventes", null), new DashboardGroupe("Archives", null) };
            foreach (var dossier in dossiers)
            {
                var groupe = new GroupePersistantDico("DashboardGroupe");
                dossier.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);
                Assert.True(client.EnregistrerDashboardDossier(new ItemPersistantBinaire(dossier.Identifiant, dossier.Nom, string.Empty, null, groupe.ToGroupePersistantBinaire())).IsOperationReussie);
            }

            var deplace = client.DeplacerDossierDashboard("Ventes", "Archives", dossiers[0].Identifiant, dossiers[1].Identifiant, jeton);

            Assert.True(deplace.IsOperationReussie, deplace.MessageErreur + deplace.DetailErreur);
            var ventes = ProjectServerCache.GetProjet("ProjetDeplacements").Retour.GetByIdentifiantOuNomComplet(dossiers[0].Identifiant);
            Assert.Equal(dossiers[1].Identifiant, ventes?.Parent?.Identifiant);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Un_dossier_de_tableaux_de_bord_enregistre_par_le_client_entre_dans_le_projet_servi_puis_en_sort_a_sa_suppression()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = Ouvrir(factory, "ProjetDossiers", "alice");
        var jeton = new Jeton("ProjetDossiers", "alice", EnumProduit.Data);
        var groupe = new GroupePersistantDico("DashboardGroupe");
        var dossier = new DashboardGroupe("Ventes", null);
        dossier.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);
        try
        {
            var client = Client(factory, cle);
            var enregistre = client.EnregistrerDashboardDossier(new ItemPersistantBinaire(dossier.Identifiant, "Ventes", string.Empty, null, groupe.ToGroupePersistantBinaire()));
            Assert.True(enregistre.IsOperationReussie, enregistre.MessageErreur + enregistre.DetailErreur);
            Assert.Contains(ProjectServerCache.GetProjet("ProjetDossiers").Retour.Dashboards, d => d.Nom == "Ventes");

            var supprime = client.SupprimerDashboardDossier("Ventes", string.Empty, [], jeton, dossier.Identifiant);
            Assert.True(supprime.IsOperationReussie, supprime.MessageErreur + supprime.DetailErreur);
            Assert.DoesNotContain(ProjectServerCache.GetProjet("ProjetDossiers").Retour.Dashboards, d => d.Nom == "Ventes");
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Un_tableau_de_bord_enregistre_a_distance_par_le_client_s_ecrit_dans_le_projet_dont_l_index_se_lit()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = Ouvrir(factory, "ProjetDashboardDistant", "alice");
        var palettes = new PalettesManager();
        var dashboard = new Dashboard("Synthèse", null, null, palettes, new ThemeProjet(palettes));
        var groupe = new GroupePersistantDico(dashboard.Cle);
        try
        {
            var client = Client(factory, cle);
            var enregistre = client.EnregistrerDashboardDistant(new ItemPersistantBinaire(dashboard.Identifiant, "Synthèse", "", "", groupe.ToGroupePersistantBinaire()), false,
                new Jeton("ProjetDashboardDistant", "alice", EnumProduit.Data));
            Assert.True(enregistre.IsOperationReussie, enregistre.MessageErreur + enregistre.DetailErreur);

            var index = client.ChargerDashboardIndex();
            Assert.True(index.IsOperationReussie, index.MessageErreur + index.DetailErreur);
            Assert.Contains(index.Retour.ToGroupePersistantDico().GetGroupeListAndRemove(Dashboard.XmlKey)!,
                d => ((GroupePersistantDico)d).GetPropriete(ItemPersistantBinaire.XmlKeyNom) == "Synthèse");
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
