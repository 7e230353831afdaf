using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data.Common;
using EvdeFen.Sql;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// Item 8 of the issue: the REST driver on a local JSON file through RESTConnection. The connection opens and gives its
// schema collections; a SELECT is refused by the licence check, which stays in force (no key is made); bad SQL is
// refused by the parser before it. Behind the licence the engine's own entry points run the query: the rows of the
// file read by the driver's json get operation, queried by the engine (WHERE/ORDER BY; the engine's other clauses are
// tested in EvdeFen.Sql.Tests).
public class RestConnectionTests : IDisposable
{
    private readonly string fichier = IO.Path.Combine(IO.Path.GetTempPath(), "rest3-ventes-" + Guid.NewGuid().ToString("N") + ".json");

    public RestConnectionTests()
    {
        IO.File.WriteAllText(fichier, "{\"ventes\":[{\"id\":1,\"region\":\"Nord\",\"montant\":10.5},{\"id\":2,\"region\":\"Sud\",\"montant\":4},"
            + "{\"id\":3,\"region\":\"Nord\",\"montant\":7.5},{\"id\":4,\"region\":\"Est\",\"montant\":20}]}");
    }

    public void Dispose()
    {
        IO.File.Delete(fichier);
    }

    private RESTConnection Ouvrir()
    {
        RESTConnection connexion = new RESTConnection("URI=" + fichier + ";Format=JSON");
        connexion.Open();
        return connexion;
    }

    [Fact]
    public void La_connexion_s_ouvre_et_donne_ses_collections_de_schema()
    {
        using RESTConnection connexion = Ouvrir();

        Assert.Equal(ConnectionState.Open, connexion.State);
        DataTable collections = connexion.GetSchema();
        Assert.Contains(collections.Rows.Cast<DataRow>(), r => (string)r["CollectionName"] == "Tables");
        DataTable tables = connexion.GetSchema("Tables", new[] { null, null, "ventes" });
        Assert.Equal(new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE", "DESCRIPTION" }, tables.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Throws<RESTException>(() => connexion.GetSchema("Users"));
        Assert.Throws<RESTException>(() => connexion.GetSchema("Tables", new[] { "a", "b", "c", "d", "e" }));
    }

    [Fact]
    public void Un_select_est_refuse_sans_cle_de_licence()
    {
        using RESTConnection connexion = Ouvrir();
        using RESTCommand commande = new RESTCommand("SELECT id, montant FROM ventes WHERE montant > 5 ORDER BY montant DESC", connexion);

        LicenseException refus = Assert.Throws<LicenseException>(() => commande.ExecuteReader());
        Assert.Contains("No runtime license key (RTK) was given", refus.Message);
    }

    [Fact]
    public void Les_parametres_d_un_texte_sql_sont_derives_sans_repetition()
    {
        using RESTConnection connexion = Ouvrir();
        using RESTCommand commande = new RESTCommand("SELECT id FROM ventes WHERE montant > @min AND (region = @region OR montant < @min) ORDER BY id", connexion);

        RESTCommandBuilder.DeriveParameters(commande);

        Assert.Equal(new[] { "@min", "@region" }, commande.Parameters.Cast<RESTParameter>().Select(p => p.ParameterName));
    }

    [Fact]
    public void Le_constructeur_de_commandes_cite_les_noms_entre_crochets()
    {
        RESTCommandBuilder constructeur = new RESTCommandBuilder();

        Assert.Equal("[a\\]b]", constructeur.QuoteIdentifier("a]b"));
        Assert.Equal("a]b", constructeur.UnquoteIdentifier("[a\\]b]"));
    }

    [Fact]
    public void Une_commande_sans_connexion_est_refusee()
    {
        using RESTCommand commande = new RESTCommand("SELECT id FROM ventes");

        RESTException refus = Assert.Throws<RESTException>(() => commande.ExecuteReader());
        Assert.Contains("You must specify a connection object before executing the command.", refus.Message);
    }

    [Fact]
    public void Un_sql_mal_forme_est_refuse_par_l_analyseur()
    {
        using RESTConnection connexion = Ouvrir();
        using RESTCommand commande = new RESTCommand("SELECT id FROM WHERE", connexion);

        Assert.Throws<SqlParseException>(() => commande.ExecuteReader());
    }

    // The rows of the file as the driver's json get operation gives them, in a table of the engine.
    private DataTable LireVentes()
    {
        Recueil recueil = new Recueil();
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);
        Item entree = contexte.GetExecution().x();
        entree.AssignAttribute("uri", fichier);
        entree.AssignAttribute("repeatelement", "/json/ventes/");
        entree.AssignAttribute("map:id", "id");
        entree.AssignAttribute("map:region", "region");
        entree.AssignAttribute("map:montant", "montant");
        contexte.SetObject("connection", new PooledConnection("test"));
        new DomGetOperation2().Exec(contexte);

        DataTable ventes = new DataTable("ventes");
        ventes.Columns.Add("id", typeof(long));
        ventes.Columns.Add("region", typeof(string));
        ventes.Columns.Add("montant", typeof(double));
        foreach (Dictionary<string, string> ligne in recueil.Items)
        {
            ventes.Rows.Add(long.Parse(ligne["id"]), ligne["region"], double.Parse(ligne["montant"], Globalization.CultureInfo.InvariantCulture));
        }
        return ventes;
    }

    private DataTable Executer(string sql)
    {
        DataTable ventes = LireVentes();
        return new SqlExecutor(t => string.Equals(t.GetName(), "ventes", StringComparison.OrdinalIgnoreCase) ? ventes : null, null).ExecuteQuery(new SqlParser(sql));
    }

    [Fact]
    public void Derriere_la_licence_le_moteur_filtre_et_trie_les_lignes_du_fichier()
    {
        DataTable resultat = Executer("SELECT id, montant FROM ventes WHERE montant > 5 ORDER BY montant DESC");

        Assert.Equal(new[] { 4L, 1L, 3L }, resultat.Rows.Cast<DataRow>().Select(r => (long)r["id"]));
    }

    // The receiver of the items that an operation pushes.
    private sealed class Recueil : MIRORELCallback
    {
        public readonly List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();

        public void FireItem(MIRORELItem item)
        {
            Dictionary<string, string> valeurs = new Dictionary<string, string>();
            foreach (string nom in item.ListAttrs())
            {
                valeurs[nom] = item.GetAttr(nom);
            }
            Items.Add(valeurs);
        }
    }
}
