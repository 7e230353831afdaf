using System.Data.CData.REST;
using EvdeFen.Sql;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The engine's metadata of a REST connection (src/MetadataProvider.cs, src/CachingMetadataProvider.cs): the tables and
// columns of the connection's schema files; the caching provider asks once per table and gives the same columns after.
public class MetadataProviderTests : IDisposable
{
    private readonly string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "rest9-meta-" + Guid.NewGuid().ToString("N"));

    public MetadataProviderTests()
    {
        IO.Directory.CreateDirectory(dossier);
        IO.File.WriteAllText(IO.Path.Combine(dossier, "ventes.csv"), "id,region\r\n1,Nord\r\n");
        IO.File.WriteAllText(IO.Path.Combine(dossier, "ventes.rsd"),
            "<api:script xmlns:api=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:other=\"http://www.melmetro.com/ns?MirorelOps/v2/other\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n"
            + "  <api:info title=\"ventes\" desc=\"Les ventes du fichier.\" other:version=\"20\">\r\n"
            + "    <attr name=\"id\" xs:type=\"integer\" key=\"true\" />\r\n"
            + "    <attr name=\"region\" xs:type=\"string\" />\r\n"
            + "  </api:info>\r\n"
            + "</api:script>\r\n");
    }

    public void Dispose()
    {
        IO.Directory.Delete(dossier, true);
    }

    [Fact]
    public void Les_colonnes_d_une_table_sont_demandees_une_fois()
    {
        using RESTConnection connexion = new RESTConnection("URI=" + IO.Path.Combine(dossier, "ventes.csv") + ";Format=CSV;Location=" + dossier);
        connexion.Open();
        CachingMetadataProvider metadonnees = new CachingMetadataProvider(connexion.B());

        Assert.Contains(metadonnees.GetTableMetadata(null, null, null), t => t.GetTableName() == "ventes");
        ColumnInfo[] colonnes = metadonnees.GetColumnMetadata(null, null, "ventes");
        Assert.Equal(new[] { "id", "region" }, Array.ConvertAll(colonnes, c => c.GetColumnName()));
        Assert.Same(colonnes[1], metadonnees.GetColumnMetadata(null, null, "ventes")[1]);
        Assert.NotSame(colonnes[1], new MetadataProvider(connexion.B()).GetColumnMetadata(null, null, "ventes")[1]);
    }
}
