using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.RPC.Client;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The Center's API (082's CenterAPI service) mapped by ServiceServer, through 038's client as the Center's web server
/// makes it: a dashboard of a served project is computed (GetCalcul) and its KPI read under the id handed back; a value
/// asked of a computation that the cache doesn't hold comes back with the cache's error code.
/// </summary>
public class ServiceCenterAPITests
{
    /// <summary>A served project holding a user and a dashboard whose KPI tile sums the sales of a SQLite table.</summary>
    private static ReportKPI ProjetAvecTableauDeBord(WebApplicationFactory<Program> factory, string nom, string login, out Dashboard dashboard)
    {
        var projet = ProjetParConsole.Ajouter(factory, nom);
        string dossier = projet.SourceProjet.Configuration.CheminMySystem;
        projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(new Utilisateur(projet, projet.GestionUtilisateurs, login));

        string fichier = Path.Combine(dossier, "ventes.db");
        using (var sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
        {
            sqlite.Open();
            using var commande = sqlite.CreateCommand();
            commande.CommandText = "CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Region TEXT, Montant REAL); INSERT INTO Vente VALUES (1, 'Nord', 100), (2, 'Sud', 40), (3, 'Nord', 35);";
            commande.ExecuteNonQuery();
        }
        BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
        baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
        baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
        var connexion = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
        connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableG] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampG] = "\"";
        connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableD] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampD] = "\"";
        connexion.BaseDeDonnees.Add(baseDeDonnee);
        var modele = new Modele { Parent = connexion };
        Table vente = modele.CreerTable(false, "Vente", modele.Identifiant, true, "VENTE");
        var colonne = new Champ("montant", "Montant", "Montant", null, vente) { Type = EnumChamp.Decimal };
        vente.Champs.Add(colonne);
        // the model's field on the column, as the requester makes it
        Champ montant = MyKernel.BI.Service.Requeteur.RequeteurClientBase.GenererChampDestination(colonne, modele, [], MyTranslation.FW.MyEnum.EnumLangue.Sql);
        modele.ChampDestinations.Add(montant);

        var palettes = new PalettesManager();
        dashboard = new Dashboard("Ventes", null, null, palettes, new ThemeProjet(palettes));
        dashboard.Droit.AccesPublic = EnumDroit.Lecture;
        var manager = new ManagerProjetBuilderPourCenter(null);
        var kpi = FabriqueReportAndCo.Fabriquer<ReportKPI>(EnumCategorieReport.ReportKPI, manager, string.Empty);
        kpi.TypeReport = EnumTypeReport.KPI;
        ((MyKernel.BI.BI.Interface.IIdentifiableModifiable)kpi).SetIdentifiant("kpi");
        kpi.ReportPrincipal.Modele = modele;
        ChampReport indicateur = FabriqueChampReport.Fabriquer<ChampReport>(montant, kpi.ReportPrincipal);
        indicateur.Agregation = EnumAgregation.Somme;
        kpi.ReportPrincipal.ChampIndicateurs.Add(indicateur);
        var onglet = new Onglet(null, dashboard);
        onglet.Blocs.Add(new Bloc(manager) { Report = kpi });
        dashboard.Onglets.Add(onglet);
        projet.Dashboards.Add(dashboard);
        return kpi;
    }

    [Fact]
    public void Le_KPI_d_un_tableau_de_bord_calcule_par_le_serveur_se_lit_sous_l_id_du_calcul()
    {
        using var factory = ServeurDeTest.Creer();
        _ = factory.Server;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        try
        {
            var kpi = ProjetAvecTableauDeBord(factory, "ProjetCenterKpi", "jdupont", out Dashboard dashboard);
            var client = InjecteurDependanceCenterApiGrpc.CreerServiceCenterApiGrpc(new ConfigurationServeur("localhost"));
            var licence = new AuthLicenceDTO(1, "L1", DateTime.Today, false, null, null, null, EnumLicence.Viewer, EnumInside.Non, string.Empty, string.Empty) { EtatLicence = EnumErreurLicenceLocatives.Ok };

            var calcul = client.GetCalcul("ProjetCenterKpi", "jdupont", "1", dashboard.Identifiant, new List<AttributDTO>(), false, new List<IAuthLicencePermissions> { licence }, string.Empty, string.Empty);
            Assert.True(calcul.IsOperationReussie, calcul.CodeErreur + " " + calcul.MessageErreur + calcul.DetailErreur);

            var valeur = client.GetValeurKPI(long.Parse(calcul.Retour.result.CalculId), kpi.Identifiant, false, "r1");
            Assert.True(valeur.IsOperationReussie, valeur.CodeErreur + " " + valeur.MessageErreur + valeur.DetailErreur);
            Assert.Equal(175m, Convert.ToDecimal(valeur.Retour.result.ValeurPrincipale.Valeur));

            var inconnu = client.GetValeurKPI(42, kpi.Identifiant, false, "r1");
            Assert.False(inconnu.IsOperationReussie);
            Assert.Equal("MoteurCenterHelper-20", inconnu.CodeErreur);
            Assert.False(client.GetCalcul("ProjetCenterKpi", "inconnu", "1", dashboard.Identifiant, new List<AttributDTO>(), false, new List<IAuthLicencePermissions> { licence }, string.Empty, string.Empty).IsOperationReussie);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
            ProjectServerCache.SupprimerProjet(Path.Combine(ServeurDeTest.DossierDonnees, "ProjetCenterKpi"));
        }
    }

    [Fact]
    public void Les_tableaux_de_bord_servis_se_listent_et_se_lisent_avec_leurs_onglets_et_leurs_blocs()
    {
        using var factory = ServeurDeTest.Creer();
        _ = factory.Server;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        try
        {
            ProjetAvecTableauDeBord(factory, "ProjetCenterDashboard", "jdupont", out Dashboard dashboard);
            var client = InjecteurDependanceCenterApiGrpc.CreerServiceCenterApiGrpc(new ConfigurationServeur("localhost"));

            var lu = client.GetDashboardById("ProjetCenterDashboard", dashboard.Identifiant, "jdupont", "1", new List<AttributDTO>(), false, string.Empty, string.Empty);
            Assert.True(lu.IsOperationReussie, lu.CodeErreur + " " + lu.MessageErreur + lu.DetailErreur);
            Assert.Equal("Ventes", lu.Retour.Name);
            var bloc = Assert.Single(Assert.Single(lu.Retour.Tabs).Blocs);
            Assert.Equal("kpi", Assert.IsType<CenterReportKPIDTO>(bloc.Report).Id);

            var arbre = client.GetDashboardsEtDiffusions("ProjetCenterDashboard", "jdupont", "1");
            Assert.True(arbre.IsOperationReussie, arbre.CodeErreur + " " + arbre.MessageErreur + arbre.DetailErreur);
            Assert.Equal(dashboard.Identifiant, Assert.Single(arbre.Retour.Dashboards).Id);

            var inconnu = client.GetDashboardById("ProjetCenterDashboard", "inconnu", "jdupont", "1", new List<AttributDTO>(), false, string.Empty, string.Empty);
            Assert.False(inconnu.IsOperationReussie);
            Assert.Equal("ProjetDashboardHelper", inconnu.CodeErreur);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
            ProjectServerCache.SupprimerProjet(Path.Combine(ServeurDeTest.DossierDonnees, "ProjetCenterDashboard"));
        }
    }
}
