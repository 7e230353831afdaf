using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The LDAP search filter parser (FilterParser, RFC 4515 text to its BER tree): a filter must open with "(", and a
// comparison without "=" is reported as a filter error (335), as any failure of the parse is.
public class FilterParserTests
{
    private static ProtocolException Erreur(string filtre) =>
        Assert.Throws<ProtocolException>(() => new FilterParser(Text.Encoding.UTF8.GetBytes(filtre), 0).Build());

    [Fact]
    public void UnFiltreSansParentheseOuvranteEstRefuse()
    {
        Assert.Equal(335, Erreur("cn=Dupont").GetCode());
    }

    [Fact]
    public void UneComparaisonSansEgalEstUneErreurDeFiltre()
    {
        Assert.Equal(335, Erreur("(&(cn=Dupont)(mail))").GetCode());
    }

}
