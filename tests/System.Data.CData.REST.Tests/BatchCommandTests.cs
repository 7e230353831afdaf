using System.ComponentModel;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// A batch of inserts through RESTBatchCommand: its rows are grouped, and the batch is refused by the licence check before
// they are staged or run (the check stays in force: no key is made).
public class BatchCommandTests : IDisposable
{
    private readonly string fichier = IO.Path.Combine(IO.Path.GetTempPath(), "r5-ventes-" + Guid.NewGuid().ToString("N") + ".json");

    public BatchCommandTests()
    {
        IO.File.WriteAllText(fichier, "{\"ventes\":[{\"id\":1,\"region\":\"Nord\"}]}");
    }

    public void Dispose()
    {
        IO.File.Delete(fichier);
    }

    [Fact]
    public void Un_lot_d_insertions_est_refuse_sans_cle_de_licence()
    {
        using RESTConnection connexion = new RESTConnection("URI=" + fichier + ";Format=JSON");
        connexion.Open();
        using RESTCommand commande = new RESTCommand("INSERT INTO ventes (id, region) VALUES (@id, @region)", connexion);
        RESTBatchCommand lot = new RESTBatchCommand(commande);
        for (int i = 2; i <= 3; i++)
        {
            lot.SetParameterValue("@id", i, DbType.Int32);
            lot.SetParameterValue("region", "Sud", DbType.String);
            lot.AddBatch();
        }

        LicenseException refus = Assert.Throws<LicenseException>(() => lot.ExectueBatch());
        Assert.Contains("No runtime license key (RTK) was given", refus.Message);
        lot.Dispose();
    }
}
