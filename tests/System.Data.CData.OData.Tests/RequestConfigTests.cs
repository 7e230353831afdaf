using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// An HTTP request's settings read from the connection's (RequestConfig): the URL parameters to mask in the log are
// read with a verbosity only, as a comma list of trimmed names.
public class RequestConfigTests
{
    [Fact]
    public void LesParametresMasquesSeLisentAvecUneVerbositeSeulement()
    {
        var reglages = new DataRow2();
        reglages.Lc("sensitiveurlparams", "token, cle");
        Assert.Empty(new RequestConfig(reglages, null).GetSensitiveUrlParams());

        reglages.Lc("verbosity", "3");
        Assert.Equal(new[] { "token", "cle" }, new RequestConfig(reglages, null).GetSensitiveUrlParams());
    }
}
