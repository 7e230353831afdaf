using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The file filter of a storage listing (FilteredNodeList): the files kept by the name rules of the query, the
// implicit rules that exclude, and folders that are never filtered; and the extension check of a write target.
public class FileFilterTests
{
    private static ItemList<FilterRule> Regles(params string[] motifs)
    {
        var regles = new ItemList<FilterRule>();
        foreach (string motif in motifs)
        {
            regles.Add(new FilterRule { field = "Name", value = motif });
        }
        return regles;
    }

    private static StorageItem Fichier(string nom) => new StorageItem(ConnectionType.Local, "/donnees/" + nom, nom, true);

    [Fact]
    public void Une_extension_nue_devient_un_motif_et_les_exclusions_l_emportent()
    {
        var liste = new FilteredNodeList(Regles("csv"), Regles("*_old.*"), true);

        liste.Add(Fichier("ventes.csv"));
        liste.Add(Fichier("VENTES2.CSV"));
        liste.Add(Fichier("ventes_old.csv"));
        liste.Add(Fichier("ventes.json"));
        liste.Add(new StorageItem(ConnectionType.Local, "/donnees/archives", "archives", false));

        Assert.Equal(new[] { "ventes.csv", "VENTES2.CSV", "archives" }, liste.ConvertAll(e => e.V()).ToArray());
    }

    [Fact]
    public void NOEXT_garde_les_noms_sans_point_et_sans_filtre_rien_n_est_ecarte()
    {
        var liste = new FilteredNodeList(Regles("NOEXT"), null, true);
        liste.Add(Fichier("LISEZMOI"));
        liste.Add(Fichier("notes.txt"));
        Assert.Equal(new[] { "LISEZMOI" }, liste.ConvertAll(e => e.V()).ToArray());

        var sansFiltre = new FilteredNodeList(null, null, false);
        sansFiltre.Add(Fichier("notes.txt"));
        Assert.Single(sansFiltre);
    }

    [Fact]
    public void Une_cible_d_ecriture_en_majuscules_passe_le_filtre()
    {
        var options = new ItemWrapper(new Item());
        options.SetWritable(true);
        options.SetAttr("IncludeFiles", "csv");
        Assert.Equal(new[] { "/donnees/OUT.CSV" }, PathResolver.ExpandPaths("/donnees/OUT.CSV", options, true, '*'));
    }
}
