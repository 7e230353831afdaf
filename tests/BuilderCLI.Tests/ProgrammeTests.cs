using System.Reflection;
using IxteTroExpressDS.FW.FW.Classe;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.BI.Persistance.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using Xunit;

namespace BuilderCLI.Tests;

/// <summary>
/// BuilderCLI through its own Main, on a temporary folder of workbooks and a temporary application-data folder.
/// </summary>
public class ProgrammeTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("builder-cli").FullName;
    private readonly PersistanceReport _persistance = new PersistanceReport();

    public ProgrammeTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_dossier, "config"));
    }

    public void Dispose() => Directory.Delete(_dossier, true);

    private static (int code, string sortie) Lancer(params string[] args)
    {
        var sortie = new StringWriter();
        var console = Console.Out;
        var erreur = Console.Error;
        Console.SetOut(sortie);
        Console.SetError(sortie);
        try
        {
            var main = Assembly.Load("BuilderCLI").EntryPoint!;
            return ((int)main.Invoke(null, [args])!, sortie.ToString());
        }
        finally
        {
            Console.SetOut(console);
            Console.SetError(erreur);
        }
    }

    [Fact]
    public void EditByBatch_pointe_les_reports_du_classeur_vers_le_nouveau_dossier_et_modele()
    {
        var groupe = new GroupePersistantDico("Report");
        groupe.AjouterValeur("Achats", "Source");
        groupe.AjouterValeur("Achats 2024", "Dossier");
        groupe.AjouterValeur("M1", "IdModele");
        groupe.AjouterValeur("Modele 1", "NomModele");
        var classeurs = Directory.CreateDirectory(Path.Combine(_dossier, "classeurs")).FullName;
        var chemin = Path.Combine(classeurs, "ventes.xlsx");
        EnregistrerClasseur(chemin, _persistance.GenererCommentaire(groupe));

        var (code, sortie) = Lancer("EditByBatch", "--PathFolderSource", classeurs, "--NameFolderSave", "avant", "--Server", "serveur-ventes", "--Project", "Ventes", "--Folder", "Ventes 2025", "--Model", "M2");

        Assert.True(code == 0, sortie);
        var report = _persistance.CreerGroupeDicoDepuisCommentaire(LireCommentaire(chemin)).Retour.Item1;
        Assert.Equal(("serveur-ventes", "Ventes", "Ventes 2025", "M2"),
            (report.GetPropriete("NomServeur"), report.GetPropriete("Source"), report.GetPropriete("Dossier"), report.GetPropriete("IdModele")));
        Assert.True(File.Exists(Path.Combine(classeurs, "avant", "ventes.xlsx")));
    }

    [Fact]
    public void Execute_met_a_jour_les_reports_nommes_puis_enregistre_le_classeur()
    {
        // One report of the project Ventes on its server, saved as the Builder saves it in its cell's comment.
        ReportBuilder.InitialiserFabrique();
        var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(MyBuilder.BI.BI.MyEnum.EnumCategorieReport.ReportBuilder, null, null);
        var groupe = _persistance.CreerGroupeDicoDepuisCommentaire(_persistance.Enregistrer(new StructureTableau(), report)).Retour.Item1;
        groupe.AjouterValeur("serveur-ventes", ReportBase.TAG_NOM_SERVEUR);
        groupe.AjouterValeur("Ventes", ReportBase.TAG_NOM_NOM_MODELE_QUICK);
        groupe.AjouterValeur("Ventes 2025", ReportBase.TAG_NOM_DOSSIER);
        var chemin = Path.Combine(_dossier, "ventes.xlsx");
        EnregistrerClasseur(chemin, _persistance.GenererCommentaire(groupe));
        var avant = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        File.SetLastWriteTimeUtc(chemin, avant);

        // An item that names no report of the workbook: nothing to refresh, and the workbook is saved.
        var (code, sortie) = Lancer("Execute", "--Workbook", chemin, "--Items", "Achats");
        Assert.True(code == 0, sortie);
        Assert.NotEqual(avant, File.GetLastWriteTimeUtc(chemin));

        // Every report: the refresh starts the report's table creation, which its project, never opened under a
        // sign-in, can't give; the error ends the program and the workbook stays as it was.
        File.SetLastWriteTimeUtc(chemin, avant);
        (code, sortie) = Lancer("Execute", "--Workbook", chemin);
        Assert.Equal(1, code);
        Assert.StartsWith($"Execute --Workbook {chemin}:", sortie);
        Assert.Equal(avant, File.GetLastWriteTimeUtc(chemin));
    }

    [Fact]
    public void Un_report_enregistre_par_le_programme_garde_sa_source_sous_les_cles_de_EditByBatch()
    {
        // The project Ventes stands on two servers: a report's project is found on its own server only.
        var manager = new ManagerProjetBuilder(EnumProduit.MyRecordCli, false);
        var achats = Projet(manager, "serveur-achats", "Achats");
        Projet(manager, "serveur-achats", "Ventes");
        var ventes = Projet(manager, "serveur-ventes", "Ventes");

        // A report of Achats (folder Achats 2024, model M1), saved by the report itself into its cell's comment.
        ReportBuilder.InitialiserFabrique();
        var report = Report(manager, achats, "Achats 2024", "M1", "Modele 1");
        string commentaire = PersistanceReportHelper.CommentaireReport(new StructureTableau(), report);
        Assert.Same(achats, Assert.Single(ReportHelper.RecupererProjetDuReportEnCours(commentaire, manager)).Retour);
        var classeurs = Directory.CreateDirectory(Path.Combine(_dossier, "classeurs")).FullName;
        var chemin = Path.Combine(classeurs, "achats.xlsx");
        EnregistrerClasseur(chemin, commentaire, tableur =>
        {
            var ligne = Assert.Single(ModificationParLotHelper.InitialiserReports(tableur));
            Assert.Equal(("serveur-achats", "Achats", "Achats 2024", "M1", "Modele 1"), (ligne.NomServeur, ligne.Source, ligne.Dossier, ligne.IdModele, ligne.NomModele));
        });

        var (code, sortie) = Lancer("EditByBatch", "--PathFolderSource", classeurs, "--Server", "serveur-ventes", "--Project", "Ventes", "--Folder", "Ventes 2025", "--Model", "M2");
        Assert.True(code == 0, sortie);
        Assert.Same(ventes, Assert.Single(ReportHelper.RecupererProjetDuReportEnCours(LireCommentaire(chemin), manager)).Retour);
    }

    private static SourceProjetBuilder Projet(ManagerProjetBuilder manager, string nomServeur, string nom)
    {
        var serveur = manager.ServeursProjets.FirstOrDefault(s => s.Nom == nomServeur) ?? new ServeurProjet(new ConfigurationServeur(nomServeur));
        if (!manager.ServeursProjets.Contains(serveur))
            manager.ServeursProjets.Add(serveur);
        var projet = new SourceProjetBuilder(EnumProduit.MyRecordCli, serveur, nom);
        serveur.Sources.Add(projet);
        return projet;
    }

    /// <summary>A report of the project, its folder and its model, made as the Builder makes one.</summary>
    private static ReportBuilder Report(ManagerProjetBuilder manager, SourceProjetBuilder projet, string dossier, string idModele, string nomModele)
    {
        var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(manager, null);
        report.AffecterSource(projet);
        report.DossierPublied = new DossierPublied(null, dossier);
        var modele = new Modele(nomModele, null, true);
        ((IIdentifiableModifiable)modele).SetIdentifiant(idModele);
        report.Modele = modele;
        return report;
    }

    /// <summary>A workbook saved at chemin whose cell B2 holds the comment, as the Builder saves a report into its cell;
    /// verifier reads the workbook before it is saved.</summary>
    private static void EnregistrerClasseur(string chemin, string commentaire, Action<TableurBase>? verifier = null)
    {
        TableurDEDS.Initialiser(true, EnumTableur.DevExpress_Spreadsheet);
        using var tableur = FabriqueTableur.SeConnecter(EnumTableur.DevExpress_Spreadsheet, EnumFiger.NeRienFaire, false, false).Retour;
        tableur.GetRange(tableur.GetFeuilleActive().Nom, "B2").Commentaire = commentaire;
        verifier?.Invoke(tableur);
        tableur.EnregistrerSous(chemin, EnumFormat.xlWorkbookDefault, null);
    }

    /// <summary>The comment of the cell B2 of the workbook saved at chemin.</summary>
    private static string LireCommentaire(string chemin)
    {
        using var relu = FabriqueTableur.OuvrirClasseur(EnumTableur.DevExpress_Spreadsheet, chemin, false, true, EnumFiger.NeRienFaire, false).Retour;
        return relu.GetRange(relu.GetFeuilleActive().Nom, "B2").Commentaire;
    }

    [Fact]
    public void EditByBatch_pointe_chaque_sous_report_d_un_multi_report_enregistre_par_le_programme()
    {
        // A multi-report whose two sub-reports, Ventes and Stocks, read two projects of serveur-achats, saved by the
        // report itself into its cell's comment.
        var manager = new ManagerProjetBuilder(EnumProduit.MyRecordCli, false);
        ReportBuilder.InitialiserFabrique();
        var multi = FabriqueReportAndCo.Fabriquer<ReportBuilder>(manager, null);
        multi.IsMultiReport = true;
        foreach (var (nom, projet) in new[] { ("Ventes", "Achats"), ("Stocks", "Inventaire") })
        {
            var sousReport = Report(manager, Projet(manager, "serveur-achats", projet), projet + " 2024", "M-" + nom, "Modele " + nom);
            sousReport.Nom = nom;
            multi.SousReportList.Add(sousReport);
        }
        var classeurs = Directory.CreateDirectory(Path.Combine(_dossier, "classeurs")).FullName;
        var chemin = Path.Combine(classeurs, "multi.xlsx");
        EnregistrerClasseur(chemin, PersistanceReportHelper.CommentaireReport(new StructureTableau(), multi),
            tableur => Assert.Equal(new[] { "Ventes", "Stocks" }, ModificationParLotHelper.InitialiserReports(tableur).Select(l => l.Nom)));

        var (code, sortie) = Lancer("EditByBatch", "--PathFolderSource", classeurs, "--Server", "serveur-ventes", "--Project", "Ventes", "--Folder", "Ventes 2025", "--Model", "M2");

        Assert.True(code == 0, sortie);
        var groupe = _persistance.CreerGroupeDicoDepuisCommentaire(LireCommentaire(chemin)).Retour.Item1;
        foreach (var cle in new[] { "Report0", "Report1" })
        {
            var sousReport = groupe.GetDonnee<GroupePersistantDico>(cle);
            Assert.Equal(("serveur-ventes", "Ventes", "Ventes 2025", "M2"),
                (sousReport.GetPropriete("NomServeur"), sousReport.GetPropriete("Source"), sousReport.GetPropriete("Dossier"), sousReport.GetPropriete("IdModele")));
        }
    }

    [Fact]
    public void EditByBatch_sur_un_dossier_absent_finit_en_erreur()
    {
        var (code, sortie) = Lancer("EditByBatch", "--PathFolderSource", Path.Combine(_dossier, "absent"));

        Assert.Equal(1, code);
        Assert.Contains("the folder does not exist", sortie);
    }
}
