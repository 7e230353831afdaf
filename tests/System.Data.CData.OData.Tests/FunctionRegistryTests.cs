using ODataProvider;
using Xunit;

// FunctionRegistry.GetFunctions fills its static map on first use, without a lock: the tests that reach it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Data.CData.OData.Tests;

// The driver's built-in SQL functions, found by name in its registry as the function resolver finds them.
public class FunctionRegistryTests
{
    // The context of a row that fixes no result type.
    private sealed class Contexte : EvdeFen.Sql.FunctionEvaluationContext
    {
        public override EvdeFen.Sql.IDataConnection GetConnection() => null;
        public override EvdeFen.Sql.IValueComparer GetComparer() => null;
        public override EvdeFen.Sql.IValueConverter GetConverter() => null;
        public override EvdeFen.Sql.IValueConverter GetClientConverter() => null;
    }

    private static object Appel(string nom, params object[] args) => FunctionRegistry.GetFunctions().Get(nom).Evaluate(new Contexte(), args);

    [Fact]
    public void LesFonctionsDuRegistreSeTrouventSansEgardALaCasseEtCalculent()
    {
        Assert.Equal("ell", Appel("substring", "Hello", 2, 3));
        Assert.Equal(3.0, Appel("EXPR", "1 + 2 * (3 - 2)"));
        Assert.Equal(new DateTime(2007, 10, 7), ((DateTimeParts)Appel("FROM_DAYS", 733321)).ToDateTime());
    }
}
