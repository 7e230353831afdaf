using System.Linq;
using EvdeFen.Sql;
using Microsoft.AspNetCore.Builder;
using ODataProvider;
using ODataService;
using Xunit;

namespace System.Data.CData.OData.Tests;

// sys_data.rsd holds one nested script per method (GET, POST, MERGE, DELETE); a statement run through the driver's data
// access (its session taken from the pool, behind the licence check, as ODataGetSchemaTests does) runs only the block of
// its method: a DELETE runs the DELETE block's operation (DeleteOperation), which removes the row at the service.
public class ODataScriptMethodTests
{
    [Fact]
    public void Un_DELETE_ne_lance_que_le_bloc_DELETE_de_sys_data()
    {
        ODataStore magasin = new ODataStore();
        magasin.Produits.Add(new Produit { Id = 1, Nom = "Stylo", Prix = 2.5m, CategorieId = 1 });
        magasin.Produits.Add(new Produit { Id = 2, Nom = "Cahier", Prix = 4m, CategorieId = 1 });
        WebApplication service = ODataStandIn.StartAsync("http://127.0.0.1:0", magasin).GetAwaiter().GetResult();
        try
        {
            using ODataConnection connexion = new ODataConnection("URL=" + service.Urls.First() + "/odata");
            _ = connexion.DataConnection;
            NativeConnectionSession session = (NativeConnectionSession)ConnectionPoolManager.t().R(ProviderInfo.kfi, connexion.ConnectionKey, connexion.Properties, connexion.ConnectionOptions);
            SQLQuery requete = new SQLQuery(SqlParser.Parse("DELETE FROM Produits WHERE Id = 1"), 1);

            session.GetDataAccess().ExecuteQuery(new TempTableLoader(session, requete), null, 0);

            Assert.Equal(new[] { 2 }, magasin.Produits.Select(p => p.Id));
        }
        finally
        {
            service.StopAsync().GetAwaiter().GetResult();
        }
    }
}
