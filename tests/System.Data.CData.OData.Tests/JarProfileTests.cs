using System.IO;
using System.IO.Compression;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// A profile archive (Profile=...apip): EntityProvider reads a table's schema from it without checking its signature.
public class JarProfileTests
{
    [Fact]
    public void LeSchemaSeLitSansVerifierLaSignature()
    {
        string archive = Path.Combine(Path.GetTempPath(), "odata-profil-" + Guid.NewGuid().ToString("N") + ".apip");
        try
        {
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            using (StreamWriter ecrivain = new StreamWriter(zip.CreateEntry("Produits.rsd").Open()))
            {
                ecrivain.Write("<api:script/>");
            }

            Assert.Equal("<api:script/>", new JarProfile(archive).GetConnectionValue("Produits.rsd", false));
        }
        finally
        {
            File.Delete(archive);
        }
    }
}
