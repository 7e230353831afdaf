using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;
using Xunit;

public class TableurHelperTests
{
    private sealed class Grille : ITableau<string>
    {
        private readonly string[,] _cellules;
        public Grille(string[,] cellules) => _cellules = cellules;
        public string this[int x, int y] => _cellules[x, y];
        public int Largeur => _cellules.GetLength(0);
        public int Hauteur => _cellules.GetLength(1);
        public IEnumerable<string> Enumerer() => _cellules.Cast<string>();
    }

    [Fact]
    public void Adresses_colonnes_lignes_et_RC()
    {
        Assert.Equal("AZ", TableurHelper.GetLettreDuNumero(52));
        Assert.Equal(53, TableurHelper.GetNumeroColonne(TableurHelper.GetLettreDuNumero(53)));
        Assert.Equal("AB", TableurHelper.GetLettreColonne("AB12:C3"));
        Assert.Equal(10, TableurHelper.GetNumeroLigne("A10:B20"));
        Assert.Equal("R3C2", TableurHelper.GetAdresseRC("B3"));
        Assert.Equal("B1:D3", TableurHelper.GetAdresseA1FromRC("R1C2:R3C4"));
    }

    [Fact]
    public void GrouperDansTableau_regroupe_les_cellules_egales_en_plages()
    {
        // Première dimension : lignes à partir de la ligne 1 ; seconde : colonnes à partir de B.
        var grille = new Grille(new[,] { { "a", "a", "b" }, { "a", "a", null } });

        var groupes = TableurHelper.GrouperDansTableau(grille, 2, 1, EqualityComparer<string>.Default, false);

        Assert.Equal(new[] { "B1:C2" }, groupes["a"]);
        Assert.Equal(new[] { "D1" }, groupes["b"]);
        Assert.Equal(2, groupes.Count);
    }

    [Fact]
    public void GetZonePerName_prend_la_zone_de_feuille_avant_la_zone_globale()
    {
        var zones = new List<Zone>
        {
            new Zone("Ventes", false, string.Empty, "=Feuil2!$A$1", string.Empty),
            new Zone("Feuil1!Ventes", true, "Feuil1", "=Feuil1!$B$2", string.Empty)
        };

        Assert.Equal("Feuil1!Ventes", TableurHelper.GetZonePerName("Ventes", null, zones)?.Nom);
        Assert.Equal("Feuil1!Ventes", TableurHelper.GetZonePerName("Feuil1!Ventes", null, zones)?.Nom);
        Assert.Null(TableurHelper.GetZonePerName("Ventes", "Feuil3", zones));
    }

    [Fact]
    public void Adresse_invalide_et_tableur_non_enregistre()
    {
        Assert.Null(TableurHelper.GetLettreColonne("12A"));
        Assert.Throws<KeyNotFoundException>(() => FabriqueTableur.IsTableurOuvert(EnumTableur.Spire));
        Assert.Throws<ArgumentOutOfRangeException>(() => ((EnumTableur)999).GetLibelle());
    }
}
