using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A stream over bytes in memory (src/ByteBufferStream.cs): its bytes are read in order then -1; a write goes in at the
// end, after what has not been read yet; a range read without a buffer skips the bytes.
public class ByteBufferStreamTests
{
    [Fact]
    public void Les_octets_se_lisent_puis_la_fin_donne_moins_un()
    {
        ByteBufferStream flux = new ByteBufferStream(new byte[] { 1, 2, 200 });
        byte[] lus = new byte[2];

        Assert.Equal(2, flux.ReadBuffer(lus));
        Assert.Equal(new byte[] { 1, 2 }, lus);
        Assert.Equal(200, flux.ReadNextByte());
        Assert.Equal(-1, flux.ReadNextByte());
    }

    [Fact]
    public void Une_ecriture_s_ajoute_apres_ce_qui_reste_a_lire()
    {
        ByteBufferStream flux = new ByteBufferStream(new byte[] { 1, 2, 3 });
        Assert.Equal(1, flux.ReadBlock(null, 0, 1));

        flux.WriteAll(new byte[] { 7, 8, 9 });

        byte[] lus = new byte[4];
        Assert.Equal(4, flux.ReadBlock(lus, 0, 4));
        Assert.Equal(new byte[] { 2, 3, 7, 8 }, lus);
    }
}
