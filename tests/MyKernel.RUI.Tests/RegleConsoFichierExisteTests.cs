using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun.Regle;

using Xunit;

/// <summary>
/// The desktop check of a consolidation folder (no server): the mask is matched against the folder's files.
/// </summary>
public sealed class RegleConsoFichierExisteTests
{
    [Fact]
    public void A_folder_holding_a_file_that_matches_the_mask_respects_the_rule()
    {
        var dossier = Directory.CreateTempSubdirectory("conso-").FullName;
        try
        {
            File.WriteAllText(Path.Combine(dossier, "ventes.csv"), "a;b");
            var regle = new RegleConsoFichierExiste(() => new MyPath(dossier), () => "*.csv", () => true, null, null);

            regle.Verifier();

            Assert.True(regle.IsRespected, regle.Description);
        }
        finally
        {
            Directory.Delete(dossier, true);
        }
    }
}
