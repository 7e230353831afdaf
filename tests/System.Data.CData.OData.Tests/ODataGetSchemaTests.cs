using System.Linq;
using Microsoft.AspNetCore.Builder;
using ODataProvider;
using ODataService;
using Xunit;

namespace System.Data.CData.OData.Tests;

// Item 8 of the issue: GetSchema of the OData driver, its URL at the stand-in (stubs/ODataService, loopback). The licence
// check at Open stays in force; these tests begin behind it, as ODataConnection.Open runs past it: the connection's
// properties read (DataConnection), its session taken from the pool (AdoConnection.Open), GetSchema2 asked.
public class ODataGetSchemaTests : IDisposable
{
    private readonly WebApplication service;
    private readonly ODataConnection connexion;

    public ODataGetSchemaTests()
    {
        ODataStore store = new ODataStore();
        store.Categories.Add(new Categorie { Id = 1, Nom = "Fruits" });
        store.Produits.Add(new Produit { Id = 1, Nom = "Pomme", Prix = 2.5m, CategorieId = 1 });
        service = ODataStandIn.StartAsync("http://127.0.0.1:0", store).GetAwaiter().GetResult();
        connexion = new ODataConnection("URL=" + service.Urls.First() + "/odata");
        _ = connexion.DataConnection;
        connexion.ProviderConnection = (NativeConnectionSession)ConnectionPoolManager.t().R(ProviderInfo.kfi, connexion.ConnectionKey, connexion.Properties, connexion.ConnectionOptions);
    }

    public void Dispose()
    {
        connexion.Dispose();
        service.StopAsync().GetAwaiter().GetResult();
    }

    [Fact]
    public void MetaDataCollections_liste_les_collections_que_GetSchema_sert()
    {
        DataRow[] collections = connexion.GetSchema2("MetaDataCollections", null).Rows.Cast<DataRow>().ToArray();

        Assert.Subset(collections.Select(c => (string)c["CollectionName"]).ToHashSet(), new[] { "MetaDataCollections", "DataSourceInformation", "DataTypes", "Restrictions", "ReservedWords", "Tables", "Columns", "Views", "Procedures" }.ToHashSet());
        Assert.Equal(4, Convert.ToInt32(Assert.Single(collections, c => (string)c["CollectionName"] == "Columns")["NumberOfRestrictions"]));
    }

    [Fact]
    public void Restrictions_donne_celles_des_tables_dans_leur_ordre()
    {
        DataRow[] lignes = connexion.GetSchema2("Restrictions", null).Rows.Cast<DataRow>().Where(r => (string)r["CollectionName"] == "Tables").ToArray();

        Assert.Equal(new[] { "Catalog", "Schema", "Table", "TableType" }, lignes.Select(r => (string)r["RestrictionName"]));
    }

    [Fact]
    public void DataTypes_donne_le_type_dotnet_de_chaque_type()
    {
        DataRow varchar = Assert.Single(connexion.GetSchema2("DataTypes", null).Rows.Cast<DataRow>(), r => (string)r["TypeName"] == "VARCHAR");

        Assert.Equal("System.String", varchar["DataType"]);
    }

    [Fact]
    public void Tables_et_Columns_lisent_les_tables_systeme_sous_les_noms_INFORMATION_SCHEMA()
    {
        DataTable tables = connexion.GetSchema2("Tables", null);
        DataTable colonnes = connexion.GetSchema2("Columns", null);

        Assert.Equal(new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE", "DESCRIPTION", "IS_UPDATEABLE" }, tables.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(new[] { "Categories", "Produits" }, tables.Rows.Cast<DataRow>().Select(r => (string)r["TABLE_NAME"]));
        Assert.Equal("ORDINAL_POSITION", colonnes.Columns[4].ColumnName);
        DataRow prix = Assert.Single(colonnes.Rows.Cast<DataRow>(), r => (string)r["TABLE_NAME"] == "Produits" && (string)r["COLUMN_NAME"] == "Prix");
        Assert.Equal("decimal", prix["DATA_TYPE"]);
        Assert.Contains(colonnes.Rows.Cast<DataRow>(), r => (string)r["TABLE_NAME"] == "Categories" && (string)r["COLUMN_NAME"] == "Nom" && (string)r["DATA_TYPE"] == "string");
    }

    [Fact]
    public void Une_collection_inconnue_est_refusee()
    {
        Exception refus = Assert.ThrowsAny<Exception>(() => connexion.GetSchema2("Catalogs", null));

        Assert.Contains("The requested collection (Catalogs) is not defined.", refus.Message);
    }
}
