using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The LZMA match finder of the driver's compressor: at each position it reports the earlier copies of
// the bytes ahead as (length, distance - 1) pairs, longest last.
public class MatchFinderTests
{
    [Fact]
    public void UneSuiteRepeteeEstTrouveeASaPremiereCopie()
    {
        var finder = new MatchFinder();
        finder.MoveStart(4);
        finder.SetRange(1 << 16, 4096, 273, 274);
        finder.Attach(new IO.MemoryStream(Text.Encoding.ASCII.GetBytes("abcdefgh-abcdefgh-xyz")));
        finder.Start();
        var paires = new uint[2 * 274];
        for (int i = 0; i < 9; i++)
        {
            finder.ReadValues(paires);
        }

        uint n = finder.ReadValues(paires);

        Assert.True(n >= 2);
        Assert.Equal(9u, paires[n - 2]);
        Assert.Equal(8u, paires[n - 1]);
    }

    [Fact]
    public void UnSecondFluxNeVoitRienDuPremier()
    {
        var finder = new MatchFinder();
        finder.MoveStart(4);
        finder.SetRange(1 << 16, 4096, 273, 274);
        var paires = new uint[2 * 274];
        var octets = Text.Encoding.ASCII.GetBytes("abcdefgh-abcdefgh-xyz");
        finder.Attach(new IO.MemoryStream(octets));
        finder.Start();
        for (int i = 0; i < octets.Length; i++)
        {
            finder.ReadValues(paires);
        }
        finder.Finish();

        finder.Attach(new IO.MemoryStream(octets));
        finder.Start();

        Assert.Equal(0u, finder.ReadValues(paires));
    }
}
