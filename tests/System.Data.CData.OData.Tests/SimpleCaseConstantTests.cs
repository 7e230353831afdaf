using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// A simple CASE over a column is not a constant, even when its branches are.
public class SimpleCaseConstantTests
{
    [Fact]
    public void UnCaseSurUneColonneNEstPasConstant()
    {
        SqlColumn colonne = new SqlParser("SELECT CASE Id WHEN 1 THEN 'a' ELSE 'b' END FROM Produits").GetSelect().GetColumns().Get(0);

        Assert.False(FormulaFactory.B.Build(colonne).ResultIsConstant());
    }
}
