using System.Collections.Generic;
using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// SOUNDEX codes, EXISTS joins and client-side functions over an aliased column.
public class SoundexExistsAndClientFunctionTests
{
    [Theory]
    [InlineData("Pfister", "P236")]
    [InlineData("Ashcraft", "A261")]
    [InlineData("Tymczak", "T522")]
    [InlineData("Lloyd", "L300")]
    public void SOUNDEX_fusionne_les_codes_repetes(string name, string code)
    {
        Assert.Equal(code, new SoundexFunction2().Invoke(new[] { name }));
        Assert.Equal(code, new SoundexFunction().Evaluate(null, new object[] { name }));
    }

    [Theory]
    [InlineData("EXISTS (SELECT c.Id FROM Categories c WHERE c.Id = p.CatId) AND p.Prix > 10 AND p.Stock > 0", " WHERE (\"p\".\"Prix\" > 10 AND \"p\".\"Stock\" > 0)")]
    [InlineData("EXISTS (SELECT c.Id FROM Categories c WHERE c.Id = p.CatId) AND EXISTS (SELECT f.Id FROM F f WHERE f.Id = p.FId)", "ON \"c\".\"Id\" = \"p\".\"CatId\"")]
    public void Un_EXISTS_joint_ne_reste_pas_dans_le_WHERE(string where, string end)
    {
        var parser = new SqlParser("SELECT p.Nom FROM Produits p WHERE " + where);
        new SemiJoinNormalizer(NormalizationOptions.SemiAntiJoinEXISTS, null, new List<Exception>()).Run(parser.GetStatement(), null);

        string sql = SqlBuilder.CreateBuilder().Build(parser.GetStatement());
        Assert.DoesNotContain("EXISTS", sql);
        Assert.EndsWith(end, sql);
    }

    [Fact]
    public void Une_fonction_cote_client_lit_la_colonne_sous_l_alias_de_gauche()
    {
        var parser = new SqlParser("SELECT Amount AS Total, MYFN(Total * 2) FROM T");
        new ServerFunctionModifier(new ClientSideFunctions(), parser).Modify(parser);

        Assert.Equal("SELECT \"Amount\" AS \"Total\", \"Amount\" FROM \"T\"", SqlBuilder.CreateBuilder().Build(parser.GetStatement()));
    }

    private sealed class ClientSideFunctions : IFunctionResolver
    {
        public IFunction ResolveFunction(SqlFormulaColumn formula) { return null; }
        public IFunction Lookup(string name, int searchOption, string resolvesFunctionBehavior) { return null; }
        public void Register(IFunction function) { }
        public bool IsServerSideFunction(SqlTable table, SqlFormulaColumn formula) { return false; }
    }
}
