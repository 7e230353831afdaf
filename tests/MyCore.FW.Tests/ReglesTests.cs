using MyCore.FW.Helper;
using MyFile.Data.Helper;

namespace MyCore.FW.Tests;

public class ReglesTests
{
    [Fact]
    public void PositionCaractere_ne_compte_que_le_niveau_de_parentheses_demande_et_saute_les_guillemets()
    {
        const string texte = "Si(A;\";\";F(B;C);D)";
        // Second ';' at depth 1: the one inside quotes and the one inside F(...) are skipped.
        Assert.Equal(8, StringHelper.PositionCaractere(texte, ';', 2, 1, 0, true));
        Assert.Equal(texte.Length - 1, StringHelper.PositionCaractere(texte, ')', 1, 1, 0, true));
        Assert.Equal(-1, StringHelper.PositionCaractere(texte, ';', 4, 1, 0, true));
    }

    [Fact]
    public void CopieDossierRecursif_copie_les_sous_dossiers_et_LireLigne_signale_un_fichier_absent()
    {
        string racine = Path.Combine(Path.GetTempPath(), "MyCoreFWTests_" + Guid.NewGuid().ToString("N"));
        try
        {
            string source = PathHelper.Combiner(racine, "source");
            DirectoryHelper.CreerDossier(PathHelper.Combiner(source, "sous"));
            File.WriteAllText(PathHelper.Combiner(source, "sous", "a.txt"), "ligne");
            string destination = PathHelper.Combiner(racine, "destination");

            DirectoryHelper.CopieDossierRecursif(source, destination);

            Assert.Equal(new[] { "a.txt" }, DirectoryHelper.EnumererFichiers(destination, true, "*.txt").Select(f => PathHelper.GetNomFichier(f)));
            (bool isExiste, IEnumerable<string> lignes) = FileHelper.LireLigne(PathHelper.Combiner(destination, "absent.txt"), null);
            Assert.False(isExiste);
            Assert.Empty(lignes);
        }
        finally
        {
            DirectoryHelper.SupprimerDossier(racine, true);
        }
    }

    [Fact]
    public void GetValidFileName_remplace_les_caracteres_interdits_et_evite_les_noms_reserves()
    {
        Assert.Equal("a_b_c", FileHelper.GetValidFileName("a/b:c", "defaut"));
        Assert.Equal("_con", FileHelper.GetValidFileName("con", "defaut"));
        Assert.Equal("defaut", FileHelper.GetValidFileName(" ", "defaut"));
    }
}
