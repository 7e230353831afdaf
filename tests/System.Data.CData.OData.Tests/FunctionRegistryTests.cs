using ODataProvider;
using Xunit;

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
        Assert.Equal(5, Appel("LOCATE", "b", "abcabcb", 3));
        Assert.Equal("R163", Appel("SOUNDEX", "Robert"));
        Assert.Equal(3.0, Appel("EXPR", "1 + 2 * (3 - 2)"));
        Assert.Equal(2.0, Appel("JSON_SUM", "{\"l\":[{\"p\":1.5},{\"p\":null},{\"p\":0.5}]}", "$.l[*].p"));
        var fin = (DateTimeParts)Appel("LDQUARTER", new DateTime(2024, 5, 10));
        Assert.Equal(new DateTime(2024, 6, 30), fin.ToDateTime());
        Assert.Equal(733321L, Appel("TO_DAYS", new DateTime(2007, 10, 7)));
        Assert.Equal(new DateTime(2007, 10, 7), ((DateTimeParts)Appel("FROM_DAYS", 733321)).ToDateTime());
    }

    [Fact]
    public void UneExpressionFausseEtUnJsonNonNumeriqueLeventUneErreurDeFonction()
    {
        var syntaxe = Assert.ThrowsAny<ConnectorException>(() => Appel("EXPR", "1 + * 2"));
        Assert.Contains("Invalid expression syntax", syntaxe.Message);
        var json = Assert.ThrowsAny<ConnectorException>(() => Appel("JSON_MAX", "[1, \"x\"]"));
        Assert.Contains("is not a numeric", json.Message);
    }
}
