using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// Which columns a "Pseudo Columns" option marks as pseudo columns.
public class PseudoColumnMatchTests
{
    [Theory]
    [InlineData("Id", true)]
    [InlineData("Name", false)]
    public void Une_colonne_nommee_ne_marque_qu_elle_meme(string column, bool expected)
    {
        Assert.Equal(expected, SqlMetadataHelpers.MatchesPseudoColumn(SqlMetadataHelpers.ParsePseudoColumnSpec("Orders=Id"), column));
    }
}
