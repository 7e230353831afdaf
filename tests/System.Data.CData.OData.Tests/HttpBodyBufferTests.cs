using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The body of a request kept with its headers (HttpBodyBuffer): the entries given replace those held before, and
// an empty body is kept as none (its content is then no bytes).
public class HttpBodyBufferTests
{
    [Fact]
    public void LesEntreesRemplacentLesPrecedentesEtUnCorpsVideNeDonneRien()
    {
        var tampon = new HttpBodyBuffer();
        tampon.AddEntries(new ObjectList2 { new HttpHeader("Accept", "application/json"), new HttpHeader("OData-Version", "4.0") });
        tampon.AddEntries(new ObjectList2 { new HttpHeader("Content-Type", "application/json") });
        tampon.SetContent(new byte[0]);

        var entree = (HttpHeader)Assert.Single(tampon.GetStore().C());
        Assert.Equal("Content-Type", entree.N());
        Assert.Empty(tampon.GetContent());
    }
}
