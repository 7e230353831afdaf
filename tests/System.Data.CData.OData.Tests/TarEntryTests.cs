using System.IO;
using System.Text;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// An entry of the driver's archives: where its size comes from.
public class TarEntryTests
{
    [Fact]
    public void LaTailleVientDeLArchiveSinonDuFichier()
    {
        string dossier = Path.Combine(Path.GetTempPath(), "odata-tar-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dossier);
        try
        {
            string fichier = Path.Combine(dossier, "produits.csv");
            File.WriteAllText(fichier, "Id;Nom\n1;Stylo\n");
            var entree = new TarEntry();
            entree.SetFileName(fichier);
            entree.SetDeclaredSize(99);

            Assert.Equal(new FileInfo(fichier).Length, entree.GetEffectiveSize());

            entree.SetDataOffset(512);
            Assert.Equal(99, entree.GetEffectiveSize());

            var absente = new TarEntry();
            absente.SetFileName(Path.Combine(dossier, "absent.csv"));
            Assert.Equal(-1, absente.GetEffectiveSize());
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }
}
