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

    [Fact]
    public void StripHtml_ote_les_balises_apres_des_blancs_ou_un_signe_superieur_isole()
    {
        var f = new StripHtmlFormatter();

        Assert.Equal("  gras", f.Format("  <b>gras</b>", new string[0]));
        Assert.Equal("a > b c", f.Format("a > b <i>c</i>", new string[0]));
    }
}
