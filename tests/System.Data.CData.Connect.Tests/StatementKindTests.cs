using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The levels of the join planner's criteria.
public class StatementKindTests
{
    [Fact]
    public void Au_niveau_du_AND_des_filtres_egalite_et_plage_restent_et_la_sous_requete_est_ecartee()
    {
        var equality = new CriteriaTerm(null, ComparisonType.EQUAL, ColumnKind.Full);
        var subquery = new CriteriaTerm(null, ComparisonType.EQUAL, ColumnKind.Loose);
        var range = new CriteriaTerm(null, ComparisonType.BIGGER, ColumnKind.Partial);
        var terms = new AndGroup();
        terms.Add(equality);
        terms.Add(subquery);
        terms.Add(range);

        // The level at which FilterCondition ANDs two filters, where OrGroup merges a column's ranges.
        AndGroup kept = terms.FilterByValue(ColumnKind.And);
        Assert.Equal(2, kept.CM());
        Assert.Same(equality, kept.hx(0));
        Assert.Same(range, kept.hx(1));
    }
}
