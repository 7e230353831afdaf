using System.Collections;
using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The result set that the driver hands back for a table's rows: pseudo columns left out (unless they are
// keys or listed), read-only columns made writable, values read through the kept positions.
public class ColumnFilterResultSetTests
{
    private static ColumnInfo Colonne(string nom, bool cle, bool lectureSeule, bool pseudo)
    {
        var infos = new Hashtable();
        if (pseudo) infos["IsPseudoColumn"] = "true";
        return new ColumnInfo(0, "", "", "Produits", "Produits", nom, nom, ColumnInfo.DATA_TYPE_VARCHAR, 100, 0, 0, false, false, false, true, lectureSeule, cle, false, null, null, infos);
    }

    [Fact]
    public void LesColonnesPseudoSontRetireesEtLesAutresLues()
    {
        var colonnes = new[] { Colonne("Id", true, false, false), Colonne("Calcul", false, false, true), Colonne("Nom", false, true, false) };
        var source = new InMemoryResultSet(colonnes);
        source.AddRow(new object[] { "1", "x", "Stylo" });
        var filtre = new ColumnFilterResultSet(source, new ColumnSet(colonnes), new string[0], null);

        var meta = filtre.GetMetadata();

        Assert.Equal(new[] { "Id", "Nom" }, meta.Select(c => c.GetColumnName()).ToArray());
        Assert.False(meta[1].GetIsReadonly());
        Assert.True(filtre.Next());
        Assert.Equal("Stylo", filtre.GetValue(1));
    }
}
