using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;

namespace ServiceServer.Tests;

/// <summary>A project added through the console, served with a dashboard that the Center computes.</summary>
internal static class TableauDeBordServi
{
    /// <summary>A served project holding a user and a dashboard whose KPI tile, on the tab "Ventes", sums the sales of a SQLite table.</summary>
    internal static ReportKPI ProjetAvecTableauDeBord(WebApplicationFactory<Program> factory, string nom, string login, out Dashboard dashboard)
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
        var onglet = new Onglet(null, dashboard) { Nom = "Ventes" };
        onglet.Blocs.Add(new Bloc(manager) { Report = kpi });
        dashboard.Onglets.Add(onglet);
        projet.Dashboards.Add(dashboard);
        return kpi;
    }
}
