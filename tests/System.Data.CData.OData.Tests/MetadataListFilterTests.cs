using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The procedure listing's filters (ODataConnection2 hands them to the list): a LIKE-like name pattern on
// a field, and 1001, which the procedure list reads as "not hidden".
public class MetadataListFilterTests
{
    [Fact]
    public void LaListeDesProceduresGardeLesNomsDuMotifNonCaches()
    {
        var liste = new StoredProcedureCollection(new[]
        {
            new SpInfo("OData", "dbo", "GetProduits", "PROCEDURE", false, null, null),
            new SpInfo("OData", "dbo", "GetProduitsCaches", "PROCEDURE", true, null, null),
            new SpInfo("OData", "dbo", "SetPrix", "PROCEDURE", false, null, null),
        });
        var filtres = new ItemList2<PGB>();
        filtres.Add(PGB.A("get%", "ProcedureName", true));
        filtres.Add(new PGB(1001, null, null, "ProcedureName"));

        liste.S(filtres);

        Assert.Equal(1, liste.t());
        Assert.Equal("GetProduits", liste.GetItem(0).GetProcedureName());
    }
}
