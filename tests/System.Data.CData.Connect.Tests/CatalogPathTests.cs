using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// DataAccessBase.CombinePath joins the schema location and a schema file name.
public class CatalogPathTests
{
    [Fact]
    public void Un_catalogue_db_rsc_donne_un_seul_slash()
    {
        Assert.Equal("cat/x.rsd", DataAccessBase.CombinePath("cat/db.rsc", "x.rsd"));
    }
}
