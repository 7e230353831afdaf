using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The engine's comparison of two values in a local filter (WHERE, HAVING, CASE).
public class ValueComparerTests
{
    [Fact]
    public void DeuxDatesSansHeureSontOrdonnees()
    {
        var comparateur = new ValueComparer(ConverterEngine.CultureFormatter);

        Assert.Equal(true, comparateur.Compare(new DateTimeParts(2024, 1, 2), new DateTimeParts(2024, 1, 1), ComparisonType.BIGGER));
    }
}
