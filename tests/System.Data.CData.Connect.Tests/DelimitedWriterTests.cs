using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The settings of the delimited writer given as "Name=Value" (DelimitedWriter.HandleConfig through the components' Config).
public class DelimitedWriterTests
{
    [Fact]
    public void Les_reglages_se_donnent_et_se_lisent_par_leur_nom()
    {
        var writer = new DelimitedWriter(null, null);
        Assert.Equal("", writer.Config("QuoteChar='"));
        Assert.Equal('\'', writer.GetQuoteChar());
        Assert.Equal("'", writer.Config("quotechar"));
        writer.Config("CloseStream=false");
        Assert.False(writer.GetCloseStream());
        Assert.Equal("False", writer.Config("CloseStream"));
    }

    [Fact]
    public void Un_caractere_de_citation_vide_est_refuse()
    {
        var writer = new DelimitedWriter(null, null);
        Assert.ThrowsAny<Exception>(() => writer.Config("QuoteChar="));
        Assert.Equal('"', writer.GetQuoteChar());
    }
}
