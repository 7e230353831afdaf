using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The statement dispatch of the Connect connection and the levels of the join planner's criteria.
public class StatementKindTests
{
    [Fact]
    public void KILL_arrete_le_cache_en_cours_que_son_id_nomme()
    {
        var connection = new ProviderConnection2();
        var factory = new CommandBuilder();
        // A running CACHE registers and enables itself so (CacheStatementExecutor); its bulk copy stops once disabled.
        SqlStatementExecutor running = factory.Create(connection, 1, "SELECT * FROM Orders");
        string id = ConnectionRegistry.GetOrRegisterId(running, DateValue.Now());
        ConnectionRegistry.SetEnabled(id, true);

        SqlStatementExecutor kill = factory.Create(connection, 1, "KILL '" + id + "'");
        Assert.IsType<KillStatement>(kill);
        kill.ExecuteQuery2(null);

        Assert.False(ConnectionRegistry.IsEnabled(id));
    }

    [Fact]
    public void Sous_un_OR_Partial_garde_egalite_et_plage_et_ecarte_la_sous_requete_comme_le_AND_des_filtres()
    {
        var equality = new CriteriaTerm(null, ComparisonType.EQUAL, ColumnKind.Full);
        var subquery = new CriteriaTerm(null, ComparisonType.EQUAL, ColumnKind.Loose);
        var range = new CriteriaTerm(null, ComparisonType.BIGGER, ColumnKind.Partial);
        var terms = new AndGroup();
        terms.Add(equality);
        terms.Add(subquery);
        terms.Add(range);

        // "Partial at most" under an OR (the join planner), and the level at which FilterCondition ANDs two filters,
        // where OrGroup merges a column's ranges.
        foreach (ColumnKind level in new[] { ColumnKind.Partial, ColumnKind.And })
        {
            AndGroup kept = terms.FilterByValue(level);
            Assert.Equal(2, kept.CM());
            Assert.Same(equality, kept.hx(0));
            Assert.Same(range, kept.hx(1));
        }
    }
}
