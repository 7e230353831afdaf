using Microsoft.Data.Sqlite;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyETL.Engine.Moteur;
using Xunit;

namespace MyETL.Engine.Tests;

/// <summary>
/// The ETL run of one model (DatabaseIterators.InsertConnectionAsync): the rows of a source go into its destination,
/// here the ETL's CSV writer.
/// </summary>
[Collection("Connecteurs")]
public class InsertionETLTests : IDisposable
{
    private readonly string _Dossier = Directory.CreateTempSubdirectory("etl-run-").FullName;

    static InsertionETLTests()
    {
        // The connectors of 043, as the start registers them.
        MyDatabase.Data.FabriqueConnecteurCoreInitialiseur.Initialiser(false);
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(_Dossier, true);
    }

    /// <summary>
    /// The model of a run over the SQLite table Client: its fields are the table's columns, calculated in SQL, Nom in
    /// memory (their formulas interpreted by the kernel over the model), on a connection to the file.
    /// </summary>
    private static Modele Modele(string fichier)
    {
        BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("source", EnumConnexion.SQLite);
        baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
        baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
        var connexion = new ConnexionBaseDeDonnee("Source", null) { ConnexionType = EnumConnexion.SQLite };
        connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableG] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampG] = "\"";
        connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableD] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampD] = "\"";
        connexion.BaseDeDonnees.Add(baseDeDonnee);

        var modele = new Modele { Parent = connexion };
        Table client = modele.CreerTable(false, "Client", modele.Identifiant, true, "Client");
        foreach (Champ champ in Champs())
        {
            client.Champs.Add(new Champ("t" + champ.Identifiant, champ.Nom, champ.Nom, null, client) { Type = champ.Type });
            var destination = new Champ(champ.Identifiant, champ.Nom, champ.Nom, null, modele) { Type = champ.Type, Calcul = champ.Nom == "Nom" ? EnumCalcul.Interne : EnumCalcul.SQL };
            destination.TexteFormule.SetTexteOrigine("[t" + champ.Identifiant + "]", MyTranslation.FW.MyEnum.EnumLangue.Sql);
            destination.FormuleTelbeZa = MyKernel.BI.Execution.Interpreteur.Interpreter(destination.TexteFormule, true, new ContainerGenerateurIdentifiantChamp(modele), null, null, null, null).Retour;
            modele.ChampDestinations.Add(destination);
        }
        return modele;
    }

    /// <summary>A source for the run: the rows of a SQLite table, read when the run asks for them, typed as its fields.</summary>
    private sealed class SourceTable : ITimestamped
    {
        private readonly string _Fichier;
        private readonly string _Requete;

        internal SourceTable(string fichier, string requete)
        {
            _Fichier = fichier;
            _Requete = requete;
        }

        public void SetTimestamp(DateTime horodatage) { }

        public bool IsExpired() => false;

        public Task<IRetourAvecErreur> VerifierConnexionAsync(IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion)
            => Task.FromResult<IRetourAvecErreur>(RetourAvecErreur.OperationReussie);

        public RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GetItemEnregistrement(IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion)
        {
            try
            {
                using var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = _Fichier, Pooling = false, Mode = SqliteOpenMode.ReadOnly }.ConnectionString);
                connexion.Open();
                using var commande = connexion.CreateCommand();
                commande.CommandText = _Requete;
                using var reader = commande.ExecuteReader();
                var lus = new List<RetourAvecListErreur<Enregistrement>>();
                while (reader.Read())
                {
                    var valeurs = new object[reader.FieldCount];
                    for (int i = 0; i < valeurs.Length; i++)
                    {
                        // SQLite gives its integers as Int64: the Entier fields take them as int.
                        valeurs[i] = reader.IsDBNull(i) ? null : reader.GetValue(i) is long entier ? (int)entier : reader.GetValue(i);
                    }
                    lus.Add(new RetourAvecListErreur<Enregistrement>(new Enregistrement(valeurs)));
                }
                return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(lus);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(ex, false);
            }
        }

        public RetourAvecErreur PreparerSuppression(IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion)
            => RetourAvecErreur.OperationReussie;

        public List<Enregistrement> getTableDestinationCumul() => new();
    }

    private string Source(string lignes)
    {
        string fichier = Path.Combine(_Dossier, "source.db");
        using var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString);
        connexion.Open();
        using var commande = connexion.CreateCommand();
        commande.CommandText = "CREATE TABLE Client (Id, Nom TEXT, Ville TEXT); INSERT INTO Client VALUES " + lignes + ";";
        commande.ExecuteNonQuery();
        return fichier;
    }

    private static IReadOnlyList<Champ> Champs() => new[]
    {
        new Champ("Id", "Id", "Id", null, null) { Type = EnumChamp.Entier },
        new Champ("Nom", "Nom", "Nom", null, null) { Type = EnumChamp.Texte },
        new Champ("Ville", "Ville", "Ville", null, null) { Type = EnumChamp.Texte },
    };

    /// <summary>The warehouse of a run: a SQLite connection to its file, written row by row by the ETL's warehouse writer.</summary>
    private SortieETLParLigne Entrepot(string fichier, bool isErreurToleree, IReadOnlyList<Champ> champs = null)
    {
        BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("entrepot", EnumConnexion.SQLite);
        baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
        baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
        var connexion = new ConnexionBaseDeDonnee("Entrepot", null) { ConnexionType = EnumConnexion.SQLite };
        connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableG] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampG] = "\"";
        connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableD] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampD] = "\"";
        connexion.BaseDeDonnees.Add(baseDeDonnee);
        return new SortieETLParLigne(connexion, champs ?? Champs(), null, false, isErreurToleree);
    }

    private static List<string> Lire(string fichier, string requete)
    {
        using var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString);
        connexion.Open();
        using var commande = connexion.CreateCommand();
        commande.CommandText = requete;
        using var reader = commande.ExecuteReader();
        var lignes = new List<string>();
        while (reader.Read())
        {
            lignes.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "null" : reader.GetValue(i).ToString())));
        }
        return lignes;
    }

    private FileTableWriter Destination(string chemin, bool isErreurToleree) =>
        new(chemin, true, ";", "\"", new OptionRegionale(), Champs(), false, null, false, isErreurToleree, Path.Combine(_Dossier, "tmp"));

    private static CompteurContainer Lancer(ITimestamped source, IDatawarehouseWriter destination, EnumModeInsertion mode, ConnexionBase connexion = null, string table = "")
    {
        var compteurs = new CompteurContainer();
        var run = new DatabaseIterators(source, destination, mode, compteurs);
        // Without a connection, a source that is not a database: read once, written into the destination; with a
        // database connection, each of its databases tested, read and written.
        return run.InsertConnectionAsync(table, false, connexion, null, null).GetAwaiter().GetResult();
    }

    [Fact]
    public void UnRunDeplaceLesLignesDeLaSourceDansSaDestination()
    {
        Modele modele = Modele(Source("(1, 'Durand', 'Lyon'), (2, 'Martin', NULL)"));
        // The model's reader of the run, over the ETL's SQL reader.
        var source = new SourceQueryRunner(modele, null, 0, false);
        string chemin = Path.Combine(_Dossier, "Client.csv");
        File.WriteAllLines(chemin, new[] { "Id;Nom;Ville", "9;\"Ancien\";\"Paris\"" });

        CompteurContainer bilan;
        using (var destination = Destination(chemin, false))
        {
            bilan = Lancer(source, destination, EnumModeInsertion.SuppressionTable, modele.GetConnexionBaseDeDonneeParent());
        }

        // SuppressionTable: the rows go into a new file that replaces the destination at the end of the run.
        Assert.NotNull(bilan);
        Assert.Equal(2, bilan.sp());
        Assert.Equal(0, bilan.ss());
        Assert.Equal(new[] { "Id;Nom;Ville", "1;\"Durand\";\"Lyon\"", "2;\"Martin\";" }, File.ReadAllLines(chemin));
    }

    [Fact]
    public void EnCumulLesLignesSAjoutentALaDestination()
    {
        var source = new SourceTable(Source("(3, 'Petit', 'Nantes')"), "SELECT Id, Nom, Ville FROM Client");
        string chemin = Path.Combine(_Dossier, "Client.csv");
        File.WriteAllLines(chemin, new[] { "Id;Nom;Ville", "1;\"Durand\";\"Lyon\"" });

        using (var destination = Destination(chemin, false))
        {
            Lancer(source, destination, EnumModeInsertion.Cumul);
        }

        Assert.Equal(new[] { "Id;Nom;Ville", "1;\"Durand\";\"Lyon\"", "3;\"Petit\";\"Nantes\"" }, File.ReadAllLines(chemin));
    }

    [Fact]
    public void UneLigneRefuseeEstCompteeEtSautee()
    {
        string fichier = Source("(1, 'Durand', 'Lyon'), ('deux', 'Martin', 'Nice')");
        string chemin = Path.Combine(_Dossier, "Client.csv");
        File.WriteAllLines(chemin, new[] { "Id;Nom;Ville", "9;\"Ancien\";\"Paris\"" });

        // The destination tolerates errors: the refused row (a text in an Entier field) is counted and skipped.
        CompteurContainer bilan;
        using (var destination = Destination(chemin, true))
        {
            bilan = Lancer(new SourceTable(fichier, "SELECT Id, Nom, Ville FROM Client ORDER BY rowid"), destination, EnumModeInsertion.SuppressionTable);
        }
        Assert.Equal(2, bilan.sp());
        Assert.Equal(1, bilan.ss());
        Assert.Equal(new[] { "Id;Nom;Ville", "1;\"Durand\";\"Lyon\"" }, File.ReadAllLines(chemin));
    }

    [Fact]
    public void UneSourceIlLisibleArreteLeRunSansToucherLaDestination()
    {
        var source = new SourceTable(Path.Combine(_Dossier, "absente.db"), "SELECT Id, Nom, Ville FROM Client");
        string chemin = Path.Combine(_Dossier, "Client.csv");
        File.WriteAllLines(chemin, new[] { "Id;Nom;Ville", "9;\"Ancien\";\"Paris\"" });

        CompteurContainer bilan;
        using (var destination = Destination(chemin, false))
        {
            bilan = Lancer(source, destination, EnumModeInsertion.SuppressionTable);
        }

        Assert.Null(bilan);
        Assert.Equal(new[] { "Id;Nom;Ville", "9;\"Ancien\";\"Paris\"" }, File.ReadAllLines(chemin));
    }

    [Fact]
    public void UneTableSourceAbsenteArreteLeRunSansToucherLaDestination()
    {
        // The model names a table that the source's database does not hold: its query fails when the run reads it.
        string fichier = Source("(1, 'Durand', 'Lyon')");
        Modele modele = Modele(fichier);
        modele.Tables.Single().SetNomSQL("Absente");
        string chemin = Path.Combine(_Dossier, "Client.csv");
        File.WriteAllLines(chemin, new[] { "Id;Nom;Ville", "9;\"Ancien\";\"Paris\"" });

        CompteurContainer bilan;
        using (var destination = Destination(chemin, false))
        {
            bilan = Lancer(new SourceQueryRunner(modele, null, 0, false), destination, EnumModeInsertion.SuppressionTable, modele.GetConnexionBaseDeDonneeParent());
        }

        Assert.Null(bilan);
        Assert.Equal(new[] { "Id;Nom;Ville", "9;\"Ancien\";\"Paris\"" }, File.ReadAllLines(chemin));
    }

    [Fact]
    public void LeTexteSQLPropreAuModeleEstCeQueLeRunLit()
    {
        Modele modele = Modele(Source("(1, 'Durand', 'Lyon'), (2, 'Martin', NULL), (3, 'Petit', 'Nantes')"));
        // A model whose SQL is given as text, not written from its fields: the text is read as it stands.
        modele.IsTexteSQLDynamique = false;
        modele.TexteSQL = "SELECT Id, Nom, Ville FROM Client WHERE Ville IS NOT NULL ORDER BY Id DESC";
        string chemin = Path.Combine(_Dossier, "Client.csv");
        File.WriteAllLines(chemin, new[] { "Id;Nom;Ville" });

        using (var destination = Destination(chemin, false))
        {
            Lancer(new SourceQueryRunner(modele, null, 0, false), destination, EnumModeInsertion.SuppressionTable, modele.GetConnexionBaseDeDonneeParent());
        }

        Assert.Equal(new[] { "Id;Nom;Ville", "3;\"Petit\";\"Nantes\"", "1;\"Durand\";\"Lyon\"" }, File.ReadAllLines(chemin));
    }

    [Fact]
    public void UneBaseInjoignableArreteLeRunAvantSaLecture()
    {
        // The database's file stands in a folder that does not exist: the reader's connection test fails.
        Modele modele = Modele(Path.Combine(_Dossier, "absent", "source.db"));
        string chemin = Path.Combine(_Dossier, "Client.csv");
        File.WriteAllLines(chemin, new[] { "Id;Nom;Ville", "9;\"Ancien\";\"Paris\"" });

        CompteurContainer bilan;
        using (var destination = Destination(chemin, false))
        {
            bilan = Lancer(new SourceQueryRunner(modele, null, 0, false), destination, EnumModeInsertion.SuppressionTable, modele.GetConnexionBaseDeDonneeParent());
        }

        Assert.Null(bilan);
        Assert.Equal(new[] { "Id;Nom;Ville", "9;\"Ancien\";\"Paris\"" }, File.ReadAllLines(chemin));
    }

    [Fact]
    public void UnRunEcritLesLignesDansUneTableDeLEntrepot()
    {
        Modele modele = Modele(Source("(1, 'Durand', 'Lyon'), (2, 'Martin', NULL)"));
        string entrepot = Path.Combine(_Dossier, "entrepot.db");
        Lire(entrepot, "CREATE TABLE Client (Id INTEGER, Nom TEXT); INSERT INTO Client VALUES (9, 'Ancien')");

        CompteurContainer bilan;
        using (var destination = Entrepot(entrepot, false))
        {
            bilan = Lancer(new SourceQueryRunner(modele, null, 0, false), destination, EnumModeInsertion.SuppressionTable, modele.GetConnexionBaseDeDonneeParent(), "Client");
        }

        // SuppressionTable: the rows go into a new table made from the fields (MoteurSQL's CREATE TABLE), which replaces
        // the destination at the end of the run.
        Assert.NotNull(bilan);
        Assert.Equal(2, bilan.sp());
        Assert.Equal(new[] { "1|Durand|Lyon", "2|Martin|null" }, Lire(entrepot, "SELECT Id, Nom, Ville FROM Client ORDER BY Id"));
    }

    [Fact]
    public void UnEntrepotInjoignableArreteLeRunAvantSaLecture()
    {
        // The warehouse's file stands in a folder that does not exist: its new table cannot be made.
        Modele modele = Modele(Source("(1, 'Durand', 'Lyon')"));
        string entrepot = Path.Combine(_Dossier, "absent", "entrepot.db");

        CompteurContainer bilan;
        using (var destination = Entrepot(entrepot, false))
        {
            bilan = Lancer(new SourceQueryRunner(modele, null, 0, false), destination, EnumModeInsertion.SuppressionTable, modele.GetConnexionBaseDeDonneeParent(), "Client");
        }

        Assert.Null(bilan);
        Assert.False(File.Exists(entrepot));
    }
}
