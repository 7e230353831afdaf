using Xunit;

namespace System.Data.CData.Connect.Tests;

// GetSchema's own collections, which 087 builds without a server: a "SELECT name, ... FROM TABLE_EMPTY" over its rows,
// whose plain columns WrapperResultSet binds by their alias (the engine's SqlGeneralColumn gives its name).
public class SchemaCollectionTests
{
    [Fact]
    public void Les_collections_et_leurs_restrictions_se_lisent_sans_serveur()
    {
        using var connexion = new ConnectConnection("");

        DataTable collections = connexion.GetSchema("MetaDataCollections");
        Assert.Equal(15, collections.Rows.Count);
        Assert.Contains(collections.Rows.Cast<DataRow>(), r => (string)r["CollectionName"] == "Columns");
        Assert.Equal(40, connexion.GetSchema("Restrictions").Rows.Count);
    }
}
