using System.Net;
using System.Net.Http.Headers;
using GalroVik.FW.Classe;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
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
using MyServer.RPC;
using MyServer.RPC.ServiceConsole;
using Newtonsoft.Json.Linq;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using Xunit;

namespace ServerCenter.Tests;

/// <summary>
/// The calculation routes (EngineController) against the back end (ServiceServer's Program in memory, which the Center's
/// gRPC client reaches through FabriqueGrpcChannel): a project added through the server's console, its dashboard's KPI
/// summing a SQLite table, a Center user signed in with a Viewer licence.
/// </summary>
[Collection(nameof(ServerCenterTests))]
public sealed class EngineControllerTests
{
    private sealed class Ecouteur : IServiceConsoleCallBack
    {
        public void CallBack_Journaliser(string message) { }
        public void CallBack_AjoutProjet(GroupePersistantBinaire groupe, string nomProjet, string nomFichierPersistance) { }
        public void CallBack_SupprimerProjet(string nomProjet) { }
        public void CallBack_EtatServeurSecondaire(GroupePersistantBinaire serveurSecondaire, EnumEtatConnexion etatConnexion) { }
    }

    /// <summary>The project folder, served through the console; the served project takes the user and a dashboard whose tab "Ventes" holds a KPI.</summary>
    private static Dashboard ProjetServi(string dossierDonnees, string nom, string login)
    {
        string dossier = Directory.CreateDirectory(Path.Combine(dossierDonnees, nom)).FullName;
        var enregistre = new Projet(EnumProduit.Server) { Nom = nom };
        var groupe = new GroupePersistantDico(enregistre.Cle);
        enregistre.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);
        Assert.True(FabriquePersistanceMySystem.Fabriquer(new ConfigurationMySystemLocal(dossier, EnumProduit.Server) { StockageMySystem = EnumStockageMySystem.Dossier })
            .EnregistrerProjectInf(groupe.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);
        var console = new ServiceConsoleClient(new ConfigurationServeur("localhost"), new Ecouteur());
        console.Initialiser();
        Assert.True(console.AjouterProjet(dossier, null).IsOperationReussie);
        var projet = ProjectServerCache.GetProjet(nom).Retour;
        projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(new Utilisateur(projet, projet.GestionUtilisateurs, login));

        string fichier = Path.Combine(dossier, "ventes.db");
        using (var sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
        {
            sqlite.Open();
            using var commande = sqlite.CreateCommand();
            commande.CommandText = "CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Montant REAL); INSERT INTO Vente VALUES (1, 100), (2, 40), (3, 35);";
            commande.ExecuteNonQuery();
        }
        BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
        baseDeDonnee.Parametre[MyDatabase.Data.Config.Constantes.Fichier] = fichier;
        baseDeDonnee.Parametre[MyDatabase.Data.Config.Constantes.Mdp] = string.Empty;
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
        var dashboard = new Dashboard("Ventes", null, null, palettes, new ThemeProjet(palettes));
        dashboard.Droit.AccesPublic = EnumDroit.Lecture;
        var manager = new ManagerProjetBuilderPourCenter(null);
        var kpi = FabriqueReportAndCo.Fabriquer<ReportKPI>(EnumCategorieReport.ReportKPI, manager, string.Empty);
        kpi.TypeReport = EnumTypeReport.KPI;
        ((MyKernel.BI.BI.Interface.IIdentifiableModifiable)kpi).SetIdentifiant("kpi");
        kpi.ReportPrincipal.Modele = modele;
        ChampReport indicateur = FabriqueChampReport.Fabriquer<ChampReport>(montant, kpi.ReportPrincipal);
        indicateur.Agregation = EnumAgregation.Somme;
        kpi.ReportPrincipal.ChampIndicateurs.Add(indicateur);
        var onglet = new Onglet(null, dashboard) { Nom = "Ventes" };
        onglet.Blocs.Add(new Bloc(manager) { Report = kpi });
        dashboard.Onglets.Add(onglet);
        projet.Dashboards.Add(dashboard);
        return dashboard;
    }

    [Fact]
    public async Task Un_calcul_demarre_sur_un_tableau_de_bord_servi_donne_ses_valeurs_puis_se_supprime()
    {
        string donnees = Directory.CreateTempSubdirectory("engine-").FullName;
        using var backEnd = new WebApplicationFactory<global::Program>().WithWebHostBuilder(b => b.UseSetting("DataFolder", donnees));
        var http = new HttpClient(backEnd.Server.CreateHandler()) { BaseAddress = new Uri("http://localhost") };
        http.DefaultRequestHeaders.Add(CleSession.SESSION_KEY, CleSession.Creer().Cle);
        FabriqueGrpcChannel.Initialiser(() => GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpClient = http }));
        try
        {
            var dashboard = ProjetServi(donnees, "ProjetCalcul", "jdupont");
            using var center = new ServerCenterTests.Serveur();
            var client = center.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "dupont");

            var demarre = await client.PostAsync($"/api/v1/calculate/?calculId=0&reportId={dashboard.Identifiant}&runCondition=true&projectName=ProjetCalcul", null);
            var round = JObject.Parse(await demarre.Content.ReadAsStringAsync());
            Assert.True(round["error"].Type == JTokenType.Null, (string)round["error"]);
            long calculId = (long)round["calculId"];
            var valeur = Assert.Single((JArray)round["roundOutputs"]);
            Assert.Equal(("kpi", 175m), ((string)valeur["controlValue"], decimal.Parse((string)valeur["value"], System.Globalization.CultureInfo.InvariantCulture)));
            Assert.True((bool)round["calculationFinished"]);
            Assert.Equal("true", await (await client.PatchAsync($"/api/v1/calculate/{calculId}/round/?roundId=Ventes", null)).Content.ReadAsStringAsync());
            Assert.Equal("false", await (await client.PatchAsync($"/api/v1/calculate/{calculId}/round/?roundId=Achats", null)).Content.ReadAsStringAsync());

            (await client.DeleteAsync($"/api/v1/calculate/{calculId}")).EnsureSuccessStatusCode();

            Assert.Equal("false", await (await client.PatchAsync($"/api/v1/calculate/{calculId}/round/?roundId=Ventes", null)).Content.ReadAsStringAsync());
            var commentaire = await client.GetAsync($"/api/v1/calculate/{calculId}/comment-for-builder/?reportId=kpi");
            Assert.Equal(HttpStatusCode.InternalServerError, commentaire.StatusCode);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
