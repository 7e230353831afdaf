using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The string formatters sqlescape and striphtml.
public class StringFormatterTests
{
    [Fact]
    public void SqlEscape_reprend_le_codage_SQL_apres_un_appel_SQLite()
    {
        var f = new SqlEscapeFormatter();

        Assert.Equal("'a' || x'27' || 'b'", f.Format("a'b", new[] { "sqlite" }));
        Assert.Equal("'a' + CHAR(39) + 'b'", f.Format("a'b", new string[0]));
    }
}
