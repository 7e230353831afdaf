using Microsoft.Data.Sqlite;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using Xunit;

namespace MyETL.Engine.Tests;

/// <summary>
/// The ETL run of one model (DatabaseIterators.InsertConnectionAsync): the rows of a source go into its destination,
/// here the ETL's CSV writer.
/// </summary>
public class InsertionETLTests : IDisposable
{
    private readonly string _Dossier = Directory.CreateTempSubdirectory("etl-run-").FullName;

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(_Dossier, true);
    }

    /// <summary>The model's source for the run: the rows of a SQLite table, read when the run asks for them, typed as its fields.</summary>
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

    private FileTableWriter Destination(string chemin, bool isErreurToleree) =>
        new(chemin, true, ";", "\"", new OptionRegionale(), Champs(), false, null, false, isErreurToleree, Path.Combine(_Dossier, "tmp"));

    private static CompteurContainer Lancer(ITimestamped source, IDatawarehouseWriter destination, EnumModeInsertion mode)
    {
        var compteurs = new CompteurContainer();
        var run = new DatabaseIterators(source, destination, mode, compteurs);
        // A source that is not a database (no connection): read once, written into the destination.
        return run.InsertConnectionAsync(string.Empty, false, null, null, null).GetAwaiter().GetResult();
    }

    [Fact]
    public void UnRunDeplaceLesLignesDeLaSourceDansSaDestination()
    {
        var source = new SourceTable(Source("(1, 'Durand', 'Lyon'), (2, 'Martin', NULL)"), "SELECT Id, Nom, Ville FROM Client ORDER BY Id");
        string chemin = Path.Combine(_Dossier, "Client.csv");
        File.WriteAllLines(chemin, new[] { "Id;Nom;Ville", "9;\"Ancien\";\"Paris\"" });

        CompteurContainer bilan;
        using (var destination = Destination(chemin, false))
        {
            bilan = Lancer(source, destination, EnumModeInsertion.SuppressionTable);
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
}
