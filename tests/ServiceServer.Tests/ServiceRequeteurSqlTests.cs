using GalroVik.FW.Classe;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using MyDatabase.Data.Config;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.MyEnum;
using MyDatabase.Interface.Struct;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The SQL query service (RequeteurSql, 082) mapped by ServiceServer: a session runs a SELECT on a SQLite file through the
/// server's query runner, with the converters of 065 as RemoteSqlRequeteur calls it.
/// </summary>
public class ServiceRequeteurSqlTests
{
    private static RequeteurSqlService.RequeteurSqlServiceClient Client(WebApplicationFactory<Program> factory)
    {
        return new RequeteurSqlService.RequeteurSqlServiceClient(ServeurDeTest.CanalDeSession(factory));
    }

    private static InitialiserRequeteSQLRequest Requete(string sql)
    {
        string fichier = Path.Combine(Directory.CreateTempSubdirectory("requeteur-sql-").FullName, "ventes.db");
        using (var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
        {
            connexion.Open();
            using var commande = connexion.CreateCommand();
            commande.CommandText = "CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Client TEXT, Montant REAL); INSERT INTO Vente VALUES (1, 'Durand', 120.5), (2, 'Martin', 80);";
            commande.ExecuteNonQuery();
        }

        BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
        baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
        baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
        return new InitialiserRequeteSQLRequest
        {
            ReqSQL = sql,
            GpBaseDeDonnee = baseDeDonnee.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance).ToProto(),
            ParametresConnexion = new ParametresConnexion(EnumConnexion.SQLite, TimeSpan.Zero).ToProto(),
        };
    }

    [Fact]
    public void Une_session_lit_les_colonnes_puis_les_lignes_d_un_SELECT_par_le_curseur()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory);
        Assert.True(client.InitialiserSession(new Empty()).ToRetour().IsOperationReussie);

        var ouverture = client.InitialiserRequeteSQL(Requete("SELECT Client, Montant FROM Vente ORDER BY Id")).ToRetour();
        Assert.True(ouverture.IsOperationReussie, ouverture.MessageErreur + ouverture.DetailErreur);
        Assert.Equal(new[] { "Client", "Montant" }, client.Colonnes(new Empty()).ToRetourListeString().Retour);

        var clients = new List<object>();
        while (client.MoveNext(new Empty()).ToRetour().Retour)
        {
            clients.AddRange(client.Current(new Empty()).ToRetour().Retour.Select(e => e.Retour[0]));
        }

        Assert.Equal(new object[] { "Durand", "Martin" }, clients);
    }

    [Fact]
    public void Une_requete_fausse_revient_en_erreur_et_sans_session_le_serveur_la_refuse()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory);

        Assert.False(client.InitialiserRequeteSQL(Requete("SELECT Client FROM Vente")).ToRetour().IsOperationReussie);

        client.InitialiserSession(new Empty());
        var erreur = client.InitialiserRequeteSQL(Requete("SELECT * FROM Absente")).ToRetour();
        Assert.False(erreur.IsOperationReussie);
        Assert.Contains("Absente", erreur.DetailErreur);
    }
}
