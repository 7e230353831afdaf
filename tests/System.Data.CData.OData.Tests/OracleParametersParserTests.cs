using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The parser of an Oracle data source written as (KEY=value) groups, as the connection reads it: the
// line ends and spaces of a data source written over several lines are only filler.
public class OracleParametersParserTests
{
    [Fact]
    public void UnRetourALaLigneFinalNeRendPasLaSourceMalFormee()
    {
        var parser = new OracleParametersParser();
        parser.Parse("DESCRIPTION=\n  (ADDRESS=(HOST=db)(PORT=1521))\n");

        Assert.Equal("db", parser.Get("DESCRIPTION").GetChild(0).GetChild(0).GetText());
    }
}
