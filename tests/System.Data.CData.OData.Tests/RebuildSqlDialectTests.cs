using System.Text.RegularExpressions;
using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The primary key constraint that a rebuilt table gets: pk_, 8 hex digits of a hash of the table and
// its keys, 8 hex digits of the clock, then the key columns quoted as the rebuild options quote.
public class RebuildSqlDialectTests
{
    private static SqlCollection<SqlColumnDefinition> Colonnes(params (string nom, bool cle)[] colonnes)
    {
        var liste = new SqlCollection<SqlColumnDefinition>();
        foreach (var (nom, cle) in colonnes)
            liste.Add(new SqlColumnDefinition(nom) { IsKey = cle });
        return liste;
    }

    [Fact]
    public void LesClesFontLaContrainteNommeeParLeHachageEtLHorloge()
    {
        var dialecte = new RebuildSqlDialect(null);
        dialecte.SetTable(SqlTable.CreateBuilder(null, null, "Produits").Build());

        string contrainte = dialecte.BuildTableConstraint(Colonnes(("Id", true), ("Nom", false), ("Code", true)));

        Assert.Matches(new Regex("^CONSTRAINT pk_[0-9a-f]{8}_[0-9a-f]{8} PRIMARY KEY\\(\"Id\", \"Code\"\\)$"), contrainte);
    }

    [Fact]
    public void SansCleIlNYAPasDeContrainte()
    {
        Assert.Null(new RebuildSqlDialect(null).BuildTableConstraint(Colonnes(("Nom", false))));
    }
}
