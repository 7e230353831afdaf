using EvdeFen.Sql;
using ODataProvider;
using Xunit;
using SqlTokenizer = EvdeFen.Sql.SqlTokenizer; // ODataProvider holds a SqlTokenizer of its own (src/ODataProvider/SqlTokenizer.cs)

namespace System.Data.CData.OData.Tests;

// The driver's CREATE SCHEMA statement and its in-memory results, through its own classes.
public class ODataSchemaAndResultTests
{
    [Fact]
    public void CreateSchemaLitLeNomEtIfNotExists()
    {
        var statement = new SqlCreateSchemaStatement(new SqlTokenizer("CREATE SCHEMA IF NOT EXISTS ventes"), null);

        Assert.Equal("ventes", statement.GetSchemaName());
        Assert.True(statement.GetCreateIfNotExists());
    }

    [Fact]
    public void CreateSchemaSansNomEstUneErreurDeSyntaxe()
    {
        Assert.Throws<SqlParseException>(() => new SqlCreateSchemaStatement(new SqlTokenizer("CREATE SCHEMA IF NOT EXISTS"), null));
    }

    [Fact]
    public void UnResultatEnMemoireRendSesLignesDansLeTypeDemande()
    {
        var colonnes = new[] { new ColumnDefinition("Nom", 50, ColumnInfo.DATA_TYPE_VARCHAR), new ColumnDefinition("Prix", 10, ColumnInfo.DATA_TYPE_DECIMAL) };
        var lignes = new ObjectList { new ObjectList { "Stylo", 1.5m }, new ObjectList { "Cahier", 3.25m } };

        var resultat = MetaInfoFactory.CreateResultSet(colonnes, lignes);

        Assert.Equal("Prix", resultat.GetMetadata()[1].GetColumnName());
        Assert.True(resultat.Next());
        Assert.Equal(1.5m, resultat.GetValue(1, ColumnInfo.DATA_TYPE_DECIMAL));
        Assert.True(resultat.Next());
        Assert.Equal(3.25d, resultat.GetValue(1, ColumnInfo.DATA_TYPE_DOUBLE));
        Assert.False(resultat.Next());
    }
}
