using Microsoft.Data.Sqlite;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using Xunit;

namespace MyETL.Engine.Tests;

public class FileTableWriterTests : IDisposable
{
    private readonly string _Dossier = Directory.CreateTempSubdirectory("etl-csv-").FullName;

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(_Dossier, true);
    }

    private static IReadOnlyList<Champ> Champs() => new[]
    {
        new Champ("Id", "Id", "Id", null, null) { Type = EnumChamp.Entier },
        new Champ("Nom", "Nom", "Nom", null, null) { Type = EnumChamp.Texte },
        new Champ("Ville", "Ville", "Ville", null, null) { Type = EnumChamp.Texte },
    };

    private FileTableWriter Ecrivain(string destination, string dossierTemporaire) =>
        new(destination, true, ";", "\"", new OptionRegionale(), Champs(), false, null, false, false, dossierTemporaire);

    /// <summary>The source: a SQLite table, one record per row, typed as its fields.</summary>
    private List<Enregistrement> LireSource()
    {
        string fichier = Path.Combine(_Dossier, "source.db");
        using var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString);
        connexion.Open();
        using var commande = connexion.CreateCommand();
        commande.CommandText = "CREATE TABLE Client (Id INTEGER PRIMARY KEY, Nom TEXT, Ville TEXT);" +
                               "INSERT INTO Client VALUES (1, 'Durand', 'Lyon'), (2, 'Martin', NULL);";
        commande.ExecuteNonQuery();

        commande.CommandText = "SELECT Id, Nom, Ville FROM Client ORDER BY Id";
        var enregistrements = new List<Enregistrement>();
        using var reader = commande.ExecuteReader();
        while (reader.Read())
        {
            enregistrements.Add(new Enregistrement(new object[] { reader.GetInt32(0), reader.GetString(1), reader.IsDBNull(2) ? null : reader.GetString(2) }));
        }
        return enregistrements;
    }

    [Fact]
    public void DeplaceLesLignesDeLaSourceDansLeFichierDestination()
    {
        string destination = Path.Combine(_Dossier, "sortie", "Client.csv");
        using (var ecrivain = Ecrivain(destination, Path.Combine(_Dossier, "tmp")))
        {
            Assert.True(ecrivain.CreerTable("Client").IsOperationReussie);
            foreach (var enregistrement in LireSource())
            {
                var retour = ecrivain.AjouterEnregistrement("Client", enregistrement);
                Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            }
            Assert.True(ecrivain.Finaliser().IsOperationReussie);
            ecrivain.RenommerTable("Client", "Client");
        }

        // The header holds the fields' column names; texts are quoted, an empty cell keeps its place.
        Assert.Equal(new[] { "Id;Nom;Ville", "1;\"Durand\";\"Lyon\"", "2;\"Martin\";" }, File.ReadAllLines(destination));
        Assert.Empty(Directory.GetFiles(Path.Combine(_Dossier, "tmp")));
    }

    [Fact]
    public void SansFichierTemporaireAjouteALaDestinationExistanteSansSecondEntete()
    {
        string destination = Path.Combine(_Dossier, "Client.csv");
        File.WriteAllLines(destination, new[] { "Id;Nom;Ville", "1;\"Durand\";\"Lyon\"" });

        using (var ecrivain = Ecrivain(destination, null))
        {
            Assert.True(ecrivain.AjouterEnregistrement("Client", new Enregistrement(new object[] { 3, "Petit", "Nantes" })).IsOperationReussie);
            ecrivain.Finaliser();
        }

        Assert.Equal(new[] { "Id;Nom;Ville", "1;\"Durand\";\"Lyon\"", "3;\"Petit\";\"Nantes\"" }, File.ReadAllLines(destination));
    }

    [Fact]
    public void UneValeurQuiNeSuitPasLeTypeDuChampEchoueSansInterrompre()
    {
        string destination = Path.Combine(_Dossier, "Client.csv");
        using var ecrivain = Ecrivain(destination, null);

        // An Entier field fed a text value: the line is not written and the error comes back as a result.
        var retour = ecrivain.AjouterEnregistrement("Client", new Enregistrement(new object[] { "un", "Durand", "Lyon" }));

        Assert.False(retour.IsOperationReussie);
        Assert.True(ecrivain.AjouterEnregistrement("Client", new Enregistrement(new object[] { 1, "Durand", "Lyon" })).IsOperationReussie);
    }

    [Fact]
    public void UnRunSimuleNEcritRienDansLaDestination()
    {
        string destination = Path.Combine(_Dossier, "Client.csv");
        using var ecrivain = Ecrivain(destination, Path.Combine(_Dossier, "tmp"));
        using var simulation = new DelegatingTableAccess(ecrivain, false);

        // The simulation answers the capability questions of the real writer but accepts every write as done.
        Assert.True(simulation.IsSupporteRenommerTable());
        Assert.True(simulation.CreerTable("Client").IsOperationReussie);
        foreach (var enregistrement in LireSource())
        {
            Assert.True(simulation.AjouterEnregistrement("Client", enregistrement).IsOperationReussie);
        }
        Assert.True(simulation.Finaliser().IsOperationReussie);
        simulation.RenommerTable("Client", "Client");

        Assert.False(File.Exists(destination));
    }
}
