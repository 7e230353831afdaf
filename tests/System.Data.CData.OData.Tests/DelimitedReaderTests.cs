using System.Text;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The driver's line splitter over bytes that arrive in pieces.
public class DelimitedReaderTests
{
    private static string Lire(DelimitedReader r, out bool complete)
    {
        var fin = new bool[1];
        byte[] b = r.ReadNext(fin);
        complete = fin[0];
        return b == null ? null : Encoding.ASCII.GetString(b);
    }

    [Fact]
    public void LesLignesSortentAuDelimiteurEtLaFinAttendLaSuite()
    {
        var r = new DelimitedReader { delimiter = Encoding.ASCII.GetBytes("\r\n") };
        r.Append(Encoding.ASCII.GetBytes("ab\r\ncd\r\ne"));

        Assert.Equal("ab", Lire(r, out bool c1));
        Assert.True(c1);
        Assert.Equal("cd", Lire(r, out _));
        Assert.Null(Lire(r, out _));

        r.Append(Encoding.ASCII.GetBytes("f\r\n"));
        Assert.Equal("ef", Lire(r, out bool c2));
        Assert.True(c2);
    }

    [Fact]
    public void UneLigneTropLongeSortParMorceauxIncomplets()
    {
        var r = new DelimitedReader { delimiter = Encoding.ASCII.GetBytes("\n"), chunkSize = 4 };
        r.Append(Encoding.ASCII.GetBytes("abcdefghij\n"));

        Assert.Equal("abcd", Lire(r, out bool complete));
        Assert.False(complete);
        Assert.Equal("efgh", Lire(r, out _));
        Assert.Equal("ij", Lire(r, out bool fin));
        Assert.True(fin);
    }
}
