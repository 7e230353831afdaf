using EvdeFen.Sql;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The column list of a table as the driver's metadata (GetSchema Columns) serves it.
public class ColumnMetadataTests
{
    private static ColumnInfoCollection Colonnes()
    {
        return new ColumnInfoCollection(new[]
        {
            new ColumnInfo("Ventes", "v", "Id", null, 4, 10),
            new ColumnInfo("Ventes", "v", "Region", "Zone", 12, 50),
        });
    }

    [Fact]
    public void Une_colonne_se_trouve_par_son_nom()
    {
        var colonnes = Colonnes();

        Assert.Equal("Region", colonnes.GetColumnByName("region").GetColumnName());
        Assert.Equal(1, colonnes.IndexOfColumn("Region", null));
        Assert.Equal(-1, colonnes.IndexOfColumn("Montant", null));
    }

    [Fact]
    public void Un_nom_inconnu_est_une_erreur_qui_nomme_la_table()
    {
        var e = Assert.Throws<MIRORELException>(() => Colonnes().GetColumnByName("Montant"));

        Assert.Contains("'Montant' for table 'Ventes'", e.Message);
    }
}
