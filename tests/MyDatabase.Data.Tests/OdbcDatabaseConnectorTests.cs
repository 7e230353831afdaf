using System.Data;
using MyDatabase.Interface.MyEnum;
using Xunit;

public class OdbcDatabaseConnectorTests
{
    /// <summary>Opens the connector's table rules to the test (the connector reads them while listing a source's tables).</summary>
    private sealed class Connecteur(EnumConnexion type) : OdbcDatabaseConnector(type, new Dictionary<string, string> { ["Dsn"] = "Ventes", ["UserID"] = "", ["Password"] = "" }, "App")
    {
        public bool Systeme(DataTable schema, DataRow ligne) => IsTableSysteme(schema, ligne);
        public bool DansLaBase(DataTable schema, DataRow ligne, string database) => IsTableAppartientADatabase(schema, ligne, database);
        public MyException.FW.Classe.RetourAvecErreur<Dictionary<Tuple<string, string>, string>> Descriptions(List<string> tables) => GetDescriptions(new System.Data.Odbc.OdbcConnection(), tables);
        public EnumChampDatabase TypeChamp(Type type) => GetTypeDbColumn(type, null);
    }

    private static (DataTable, DataRow) Table(string schema, string nom)
    {
        var tables = new DataTable();
        tables.Columns.Add("TABLE_SCHEMA");
        tables.Columns.Add("TABLE_NAME");
        return (tables, tables.Rows.Add(schema, nom));
    }

    [Fact]
    public void Par_ODBC_MySQL_les_tables_du_serveur_sont_systeme_et_les_tables_sont_rangees_par_base()
    {
        var mysql = new Connecteur(EnumConnexion.ODBCMySQL);
        var (schema, commandes) = Table("ventes", "commandes");
        var (schemaSys, privileges) = Table("mysql", "performance_schema.users");

        Assert.False(mysql.Systeme(schema, commandes));
        Assert.True(mysql.Systeme(schemaSys, privileges));
        Assert.True(mysql.DansLaBase(schema, commandes, "VENTES"));
        Assert.False(mysql.DansLaBase(schema, commandes, "stock"));
        Assert.True(mysql.DansLaBase(schema, commandes, ""));

        // Any other ODBC source keeps the connector base's rules.
        var autre = new Connecteur(EnumConnexion.ODBCPostgreSQL);
        Assert.False(autre.Systeme(schemaSys, privileges));
        Assert.True(autre.DansLaBase(schema, commandes, "stock"));
    }

    [Fact]
    public void Par_ODBC_MySQL_une_table_de_la_base_dont_le_nom_contient_un_mot_systeme_n_est_pas_systeme()
    {
        var (schema, parametres) = Table("ventes", "parametres_systeme");

        Assert.False(new Connecteur(EnumConnexion.ODBCMySQL).Systeme(schema, parametres));
    }

    [Fact]
    public void Par_ODBC_SQL_Server_une_description_refusee_revient_en_erreur_a_l_appelant()
    {
        var sqlServer = new Connecteur(EnumConnexion.ODBCSQLServer);

        // The connector has no reading of descriptions by database: the refusal is the answer, for tables with or without their database.
        var retour = sqlServer.Descriptions(new List<string> { "commandes", "ventes.clients" });
        Assert.False(retour.IsOperationReussie);
        Assert.False(sqlServer.Descriptions(new List<string> { "ventes.clients" }).IsOperationReussie);
    }

    [Fact]
    public void Une_colonne_entiere_de_32_bits_est_un_entier_et_non_un_texte()
    {
        var connecteur = new Connecteur(EnumConnexion.ODBCPostgreSQL);

        Assert.Equal(EnumChampDatabase.Entier, connecteur.TypeChamp(typeof(int)));
        Assert.Equal(EnumChampDatabase.Texte, connecteur.TypeChamp(typeof(string)));
    }
}
