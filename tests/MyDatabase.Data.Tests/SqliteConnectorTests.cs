using System.Data.Common;
using Microsoft.Data.Sqlite;
using MyDatabase.Data.Config;
using MyDatabase.Interface.Helper;
using Xunit;

public class SqliteConnectorTests : IDisposable
{
    private readonly string _Dossier = Directory.CreateTempSubdirectory("sqlite-connecteur-").FullName;

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(_Dossier, true);
    }

    private static SqliteConnector Connecteur(string fichier) =>
        new(new Dictionary<string, string> { [Constantes.Fichier] = fichier, [Constantes.Mdp] = string.Empty }, "App");

    private string CreerBase()
    {
        string fichier = Path.Combine(_Dossier, "clients.db");
        using var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString);
        connexion.Open();
        using var commande = connexion.CreateCommand();
        commande.CommandText = "CREATE TABLE Client (Id INTEGER PRIMARY KEY, Nom TEXT, Ville TEXT);" +
                               "INSERT INTO Client VALUES (1, 'Durand', 'Lyon'), (2, 'Martin', NULL);";
        commande.ExecuteNonQuery();
        return fichier;
    }

    [Fact]
    public void LitLesLignesDUneTableParLeConnecteur()
    {
        SqliteConnector connecteur = Connecteur(CreerBase());

        using var retourConnexion = connecteur.OuvrirConnexion();
        Assert.True(retourConnexion.IsOperationReussie, retourConnexion.MessageErreur);
        using var retourCommande = connecteur.CreerDbCommand(retourConnexion.Retour, "SELECT Id, Nom, Ville FROM Client ORDER BY Id");
        Assert.True(retourCommande.IsOperationReussie, retourCommande.MessageErreur);

        var lignes = new List<object?[]>();
        using (var retourReader = ConnecteurHelper.OuvrirReader(retourCommande.Retour, TimeSpan.FromSeconds(30)))
        {
            Assert.True(retourReader.IsOperationReussie, retourReader.MessageErreur);
            var reader = retourReader.Retour!;
            while (reader.Read())
                lignes.Add([connecteur.GetValeur(reader, 0), connecteur.GetValeur(reader, 1), connecteur.GetValeur(reader, 2)]);
        }

        Assert.Equal(2, lignes.Count);
        Assert.Equal(new object?[] { 1L, "Durand", "Lyon" }, lignes[0]);
        // A NULL cell comes back as null, not DBNull.
        Assert.Equal(new object?[] { 2L, "Martin", null }, lignes[1]);
    }

    [Fact]
    public void ListeLesTablesEtLesChampsDeLaBase()
    {
        SqliteConnector connecteur = Connecteur(CreerBase());

        var tables = connecteur.GetMetaTables(true, true);
        Assert.True(tables.IsOperationReussie, tables.MessageErreur);
        Assert.Contains(tables.Retour, t => t.Nom == "Client");

        var champs = connecteur.GetMetaChamps("Client", false, false);
        Assert.True(champs.IsOperationReussie, champs.MessageErreur);
        Assert.Equal(["Id", "Nom", "Ville"], champs.Retour.Select(c => c.Nom));
    }

    [Fact]
    public void UneBaseInaccessibleDonneUneErreurSansException()
    {
        SqliteConnector connecteur = Connecteur(Path.Combine(_Dossier, "absent", "base.db"));

        using var retourConnexion = connecteur.OuvrirConnexion();

        Assert.False(retourConnexion.IsOperationReussie);
        Assert.False(string.IsNullOrEmpty(retourConnexion.MessageErreur));
    }
}
