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

// Item 8 of the issue: the REST driver on a local JSON file through RESTConnection. The connection's Location holds the
// file's schema (a .rsd script: its info block lists the table's columns, its GET script reads the file with the
// driver's json get operation). The connection opens and gives the tables and columns of that schema through GetSchema
// (the first commit's data access chain: ScriptDataAccess over RsdConnection); a SELECT is refused by the licence check,
// which stays in force (no key is made); bad SQL is refused by the parser before it, and two texts that differ only in
// a literal's letter case are parsed apart. Behind the licence the tests begin
// at the connection's data access chain (IConnection.Uf, the entry point that RESTCommand runs a statement on): the
// enhanced SQL layer runs WHERE/ORDER BY and GROUP BY in the engine over the rows that the schema's script reads.
public class RestConnectionTests : IDisposable
{
    private readonly string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "restdata5-ventes-" + Guid.NewGuid().ToString("N"));
    private readonly string fichier;

    public RestConnectionTests()
    {
        IO.Directory.CreateDirectory(dossier);
        fichier = IO.Path.Combine(dossier, "ventes.json");
        IO.File.WriteAllText(fichier, "{\"ventes\":[{\"id\":1,\"region\":\"Nord\",\"montant\":10.5},{\"id\":2,\"region\":\"Sud\",\"montant\":4},"
            + "{\"id\":3,\"region\":\"Nord\",\"montant\":7.5},{\"id\":4,\"region\":\"Est\",\"montant\":20}]}");
        // The schema of the file, as the driver writes one (CreateSchemaOperation3: api:info with attr entries, a GET
        // script calling a get operation); the json get operation here is the DOM reader that the build holds.
        IO.File.WriteAllText(IO.Path.Combine(dossier, "ventes.rsd"),
            "<api:script xmlns:api=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:other=\"http://www.melmetro.com/ns?MirorelOps/v2/other\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n"
            + "  <api:info title=\"ventes\" desc=\"Les ventes du fichier.\" other:version=\"20\">\r\n"
            + "    <attr name=\"id\" xs:type=\"integer\" key=\"true\" other:xPath=\"/json/ventes/id\" />\r\n"
            + "    <attr name=\"region\" xs:type=\"string\" other:xPath=\"/json/ventes/region\" />\r\n"
            + "    <attr name=\"montant\" xs:type=\"double\" other:xPath=\"/json/ventes/montant\" />\r\n"
            + "  </api:info>\r\n"
            + "  <api:set item=\"_input\" attr=\"uri\" value=\"" + fichier + "\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"repeatelement\" value=\"/json/ventes/\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"map:id\" value=\"id\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"map:region\" value=\"region\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"map:montant\" value=\"montant\" />\r\n"
            + "  <api:script method=\"GET\">\r\n"
            + "    <api:call op=\"OAuthClient.DomGetOperation2\">\r\n"
            + "      <api:push/>\r\n"
            + "    </api:call>\r\n"
            + "  </api:script>\r\n"
            + "</api:script>\r\n");
    }

    public void Dispose()
    {
        IO.Directory.Delete(dossier, true);
    }

    private RESTConnection Ouvrir()
    {
        RESTConnection connexion = new RESTConnection("URI=" + fichier + ";Format=JSON;Location=" + dossier);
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
        Assert.Equal(("ventes", "VIEW", "Les ventes du fichier."), ((string)tables.Rows[0]["TABLE_NAME"], (string)tables.Rows[0]["TABLE_TYPE"], (string)tables.Rows[0]["DESCRIPTION"]));
        DataTable colonnes = connexion.GetSchema("Columns", new[] { null, null, "ventes" });
        Assert.Equal(new[] { "id", "region", "montant" }, colonnes.Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]));
        Assert.Equal(new[] { "Int32", "String", "Double" }, colonnes.Rows.Cast<DataRow>().Select(r => r["DATA_TYPE"].ToString()));
        Assert.Throws<RESTException>(() => connexion.GetSchema("Users"));
        Assert.Throws<RESTException>(() => connexion.GetSchema("Tables", new[] { "a", "b", "c", "d", "e" }));
    }

    [Fact]
    public void CreateSchema_ecrit_le_schema_d_une_table_que_la_connexion_liste_ensuite()
    {
        using RESTConnection connexion = Ouvrir();
        ScriptContext contexte = (ScriptContext)new FeedUrls(dossier, null).F(new ResultSink(null), null, null, null, 8);
        Item entree = contexte.GetExecution().x();
        entree.AssignAttribute("tablename", "ventes");
        entree.AssignAttribute("filename", IO.Path.Combine(dossier, "copie"));
        entree.AssignAttribute("getop", "OAuthClient.DomGetOperation2");
        contexte.SetObject("connection", connexion.B());

        new CreateSchemaOperation3().Exec(contexte);

        Assert.Contains("<api:script method=\"GET\">", IO.File.ReadAllText(IO.Path.Combine(dossier, "copie.rsd")));
        DataTable colonnes = connexion.GetSchema("Columns", new[] { null, null, "copie" });
        Assert.Equal(new[] { "id", "region", "montant" }, colonnes.Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]));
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
    public void Deux_textes_qui_ne_different_que_par_la_casse_d_un_litteral_ont_chacun_leur_analyse()
    {
        using RESTCommand commande = new RESTCommand("SELECT id FROM ventes");
        commande.GetSqlParser("SELECT id FROM ventes WHERE region = 'nord'");

        Assert.Equal("SELECT id FROM ventes WHERE region = 'Nord'", commande.GetSqlParser("SELECT id FROM ventes WHERE region = 'Nord'").GetOriginal());
    }

    [Fact]
    public void Un_sql_mal_forme_est_refuse_par_l_analyseur()
    {
        using RESTConnection connexion = Ouvrir();
        using RESTCommand commande = new RESTCommand("SELECT id FROM WHERE", connexion);

        Assert.Throws<SqlParseException>(() => commande.ExecuteReader());
    }

    // A query run on the connection's data access chain, as RESTCommand runs it past the licence check.
    private DataTable Executer(string sql)
    {
        using RESTConnection connexion = Ouvrir();
        IDataAccess chaine = connexion.B().Uf();
        SQLQuery requete = new SQLQuery(SqlParser.Parse(sql), 1);
        IResultSet lignes = chaine.ExecuteQuery(chaine.CreateStatement(requete), new QueryParameterCollection(), 0);
        DataTable resultat = new DataTable();
        foreach (ColumnInfo colonne in lignes.GetMetadata())
        {
            resultat.Columns.Add(colonne.GetColumnName(), typeof(object));
        }
        while (lignes.Next())
        {
            resultat.Rows.Add(Enumerable.Range(0, resultat.Columns.Count).Select(i => lignes.GetValue(i)).ToArray());
        }
        lignes.Close();
        return resultat;
    }

    [Fact]
    public void Derriere_la_licence_le_moteur_filtre_et_trie_les_lignes_du_fichier()
    {
        DataTable resultat = Executer("SELECT id, montant FROM ventes WHERE montant > 5 ORDER BY montant DESC");

        Assert.Equal(new object[] { 4, 1, 3 }, resultat.Rows.Cast<DataRow>().Select(r => r["id"]));
        Assert.Equal(new object[] { 20.0, 10.5, 7.5 }, resultat.Rows.Cast<DataRow>().Select(r => r["montant"]));
    }

    [Fact]
    public void Derriere_la_licence_une_table_sans_schema_est_refusee()
    {
        MIRORELException refus = Assert.Throws<MIRORELException>(() => Executer("SELECT id FROM clients"));

        Assert.Contains("<clients> is not a valid table.", refus.Message);
    }

    [Fact]
    public void Derriere_la_licence_un_group_by_donne_la_somme_de_chaque_groupe()
    {
        DataTable resultat = Executer("SELECT region, SUM(montant) AS total FROM ventes GROUP BY region ORDER BY region");

        Assert.Equal(new object[] { "Est", "Nord", "Sud" }, resultat.Rows.Cast<DataRow>().Select(r => r["region"]));
        Assert.Equal(new object[] { 20.0, 18.0, 4.0 }, resultat.Rows.Cast<DataRow>().Select(r => r["total"]));
    }
}

// The XML SELECT: a local XML file through the REST connection's data access chain (IConnection.Uf, where
// RESTCommand runs a statement past the licence check). The table's .rsd calls the driver's XML DOM get (DomGetOperation3,
// its map:* inputs the columns, read by XPathHelper at each repeated element) or its streaming XML get (XmlGetOperation3,
// with the element map the driver's XML provider writes) on the file; the engine applies the WHERE clause. The XML get of
// src/XMLGetOps.cs (XmlGetOperation) joins the repeated values of a delimitedpath into one column. A file that is not
// well-formed XML ends in the streaming reader's own error (XmlStream).
public class XmlSelectTests : IDisposable
{
    private readonly string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "restdata9-xml-" + Guid.NewGuid().ToString("N"));

    public XmlSelectTests()
    {
        IO.Directory.CreateDirectory(dossier);
    }

    public void Dispose()
    {
        IO.Directory.Delete(dossier, true);
    }

    private List<string> Executer(string sql, string xml, string operation, string delimite = null)
    {
        string fichier = IO.Path.Combine(dossier, "ventes.xml");
        IO.File.WriteAllText(fichier, xml);
        string colonnes = "";
        foreach (string nom in new[] { "id", "region", "montant" })
        {
            colonnes += "  <api:set item=\"_input\" attr=\"map:" + nom + "\" value=\"" + nom + "\" />\r\n"
                + "  <api:set item=\"_input\" attr=\"" + (nom == delimite ? "delimited" : "elementmap") + "path#\" value=\"/ventes/vente/" + nom + "\" />\r\n"
                + "  <api:set item=\"_input\" attr=\"" + (nom == delimite ? "delimited" : "elementmap") + "name#\" value=\"" + nom + "\" />\r\n";
        }
        IO.File.WriteAllText(IO.Path.Combine(dossier, "ventes.rsd"),
            "<api:script xmlns:api=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:other=\"http://www.melmetro.com/ns?MirorelOps/v2/other\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n"
            + "  <api:info title=\"ventes\" desc=\"Les ventes du fichier.\" other:version=\"20\">\r\n"
            + "    <attr name=\"id\" xs:type=\"integer\" key=\"true\" other:xPath=\"/ventes/vente/id\" />\r\n"
            + "    <attr name=\"region\" xs:type=\"string\" other:xPath=\"/ventes/vente/region\" />\r\n"
            + "    <attr name=\"montant\" xs:type=\"double\" other:xPath=\"/ventes/vente/montant\" />\r\n"
            + "  </api:info>\r\n"
            + "  <api:set item=\"_input\" attr=\"uri\" value=\"" + fichier + "\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"repeatelement\" value=\"/ventes/vente\" />\r\n" + colonnes
            + "  <api:script method=\"GET\">\r\n"
            + "    <api:call op=\"OAuthClient." + operation + "\">\r\n"
            + "      <api:push/>\r\n"
            + "    </api:call>\r\n"
            + "  </api:script>\r\n"
            + "</api:script>\r\n");
        using RESTConnection connexion = new RESTConnection("URI=" + fichier + ";Format=XML;Location=" + dossier);
        connexion.Open();
        IDataAccess chaine = connexion.B().Uf();
        IResultSet lignes = chaine.ExecuteQuery(chaine.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1)), new QueryParameterCollection(), 0);
        List<string> vues = new List<string>();
        while (lignes.Next())
        {
            vues.Add(lignes.GetValue(0) + ":" + lignes.GetValue(1));
        }
        lignes.Close();
        return vues;
    }

    [Fact]
    public void Derriere_la_licence_un_select_filtre_les_lignes_d_un_fichier_xml()
    {
        Assert.Equal(new[] { "1:Nord", "3:Nord", "4:Est" }, Executer("SELECT id, region FROM ventes WHERE montant > 5 ORDER BY id",
            "<ventes><vente><id>1</id><region>Nord</region><montant>10.5</montant></vente><vente><id>2</id><region>Sud</region><montant>4</montant></vente>"
            + "<vente><id>3</id><region>Nord</region><montant>7.5</montant></vente><vente><id>4</id><region>Est</region><montant>20</montant></vente></ventes>", "DomGetOperation3"));
    }

    [Fact]
    public void Le_get_xml_joint_les_valeurs_d_un_chemin_delimite()
    {
        Assert.Equal(new[] { "1:Nord,Ouest", "2:Sud" }, Executer("SELECT id, region FROM ventes",
            "<ventes><vente><id>1</id><region>Nord</region><region>Ouest</region></vente><vente><id>2</id><region>Sud</region></vente></ventes>", "XmlGetOperation", "region"));
    }

    [Fact]
    public void Un_fichier_xml_mal_forme_finit_dans_l_erreur_du_lecteur()
    {
        MIRORELException refus = Assert.Throws<MIRORELException>(() => Executer("SELECT id FROM ventes", "<ventes><vente><id>1</id></ventes>", "XmlGetOperation3"));

        Assert.Contains("Expected xml, but could not parse the response.", refus.Message);
    }
}

// The driver's JSON get (JsonGetOperation2, src/JsonGetOperation2.cs, with KeyedTableParser) through the REST connection's
// chain, on a local JSON file given no repeat element: each entry of an array is a row, and the values read before the
// first row (a total, a result code) reach every row.
public class JsonSansRepetitionTests : IDisposable
{
    private readonly string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "restdata9-json-" + Guid.NewGuid().ToString("N"));

    public JsonSansRepetitionTests()
    {
        IO.Directory.CreateDirectory(dossier);
    }

    public void Dispose()
    {
        IO.Directory.Delete(dossier, true);
    }

    [Fact]
    public void Derriere_la_licence_les_valeurs_lues_avant_les_lignes_vont_dans_chaque_ligne()
    {
        string fichier = IO.Path.Combine(dossier, "lots.json");
        IO.File.WriteAllText(fichier, "{\"total\":\"2\",\"lignes\":[{\"a\":\"1\"},{\"a\":\"2\"}]}");
        IO.File.WriteAllText(IO.Path.Combine(dossier, "lots.rsd"),
            "<api:script xmlns:api=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:other=\"http://www.melmetro.com/ns?MirorelOps/v2/other\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n"
            + "  <api:info title=\"lots\" desc=\"Les lots du fichier.\" other:version=\"20\">\r\n"
            + "    <attr name=\"a\" xs:type=\"string\" />\r\n"
            + "    <attr name=\"total\" xs:type=\"string\" />\r\n"
            + "  </api:info>\r\n"
            + "  <api:set item=\"_input\" attr=\"uri\" value=\"" + fichier + "\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"elementmappath#\" value=\"/json/lignes/a\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"elementmapname#\" value=\"a\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"elementmappath#\" value=\"/json/total\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"elementmapname#\" value=\"total\" />\r\n"
            + "  <api:script method=\"GET\">\r\n"
            + "    <api:call op=\"OAuthClient.JsonGetOperation2\">\r\n"
            + "      <api:push/>\r\n"
            + "    </api:call>\r\n"
            + "  </api:script>\r\n"
            + "</api:script>\r\n");
        using RESTConnection connexion = new RESTConnection("URI=" + fichier + ";Format=JSON;Location=" + dossier);
        connexion.Open();
        IDataAccess chaine = connexion.B().Uf();
        IResultSet lignes = chaine.ExecuteQuery(chaine.CreateStatement(new SQLQuery(SqlParser.Parse("SELECT a, total FROM lots"), 1)), new QueryParameterCollection(), 0);
        List<string> vues = new List<string>();
        while (lignes.Next())
        {
            vues.Add(lignes.GetValue(0) + ":" + lignes.GetValue(1));
        }
        lignes.Close();

        Assert.Equal(new[] { "1:2", "2:2" }, vues);
    }
}
