using System.Text;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// A bzip2 stream read back through the driver's decompressor (Bzip2InputStream), its block checksum checked.
public class Bzip2Tests
{
    // "bonjour bonjour bonjour\n" as bzip2 -9 writes it: header BZh9, one block (magic, CRC, data), end of stream.
    private static byte[] Compresse() => new byte[]
    {
        0x42, 0x5a, 0x68, 0x39, 0x31, 0x41, 0x59, 0x26, 0x53, 0x59, 0x82, 0x67,
        0x5d, 0xca, 0x00, 0x00, 0x02, 0xd1, 0x80, 0x00, 0x10, 0x40, 0x00, 0x10,
        0x11, 0x92, 0x00, 0x20, 0x00, 0x31, 0x0c, 0x08, 0x23, 0xd4, 0xd1, 0x91,
        0x05, 0x49, 0x90, 0x64, 0x38, 0xc3, 0xc5, 0xdc, 0x91, 0x4e, 0x14, 0x24,
        0x20, 0x99, 0xd7, 0x72, 0x80,
    };

    private static string Lire(byte[] donnees)
    {
        var stream = new Bzip2InputStream(new SliceStream(new SeekableSource(donnees), 0, donnees.Length), donnees.Length);
        stream.Initialize(true);
        var buffer = new byte[256];
        int n = stream.Read(buffer, 0, buffer.Length);
        return Encoding.ASCII.GetString(buffer, 0, n);
    }

    [Fact]
    public void Un_flux_bzip2_se_decompresse()
    {
        Assert.Equal("bonjour bonjour bonjour\n", Lire(Compresse()));
    }

    [Fact]
    public void Un_bloc_dont_la_somme_ne_correspond_pas_est_refuse()
    {
        var donnees = Compresse();
        donnees[13] ^= 0x01; // the block's stored CRC
        Assert.Throws<CngException>(() => Lire(donnees));
    }
}
