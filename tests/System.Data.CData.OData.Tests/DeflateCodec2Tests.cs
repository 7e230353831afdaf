using System.Linq;
using System.Text;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// XMPP stream compression ("zlib"): each stanza compressed on its own sync flush, inflated by the other side as it arrives.
public class DeflateCodec2Tests
{
    [Fact]
    public void ChaqueStanzaSeDecompresseDesQuElleArriveMemeEnMorceaux()
    {
        var envoi = new DeflateCodec2();
        var reception = new DeflateCodec2();
        byte[] premiere = Encoding.UTF8.GetBytes("<message to='a@b'><body>un</body></message>");
        byte[] seconde = Encoding.UTF8.GetBytes("<presence type='unavailable'/>");

        byte[] z1 = envoi.Compress(premiere);
        Assert.Equal(0x78, z1[0]);
        Assert.Equal(premiere, reception.Decompress(z1, 0, z1.Length));

        byte[] z2 = envoi.Compress(seconde);
        int moitie = z2.Length / 2;
        byte[] debut = reception.Decompress(z2, 0, moitie);
        byte[] fin = reception.Decompress(z2, moitie, z2.Length - moitie);
        Assert.Equal(seconde, debut.Concat(fin).ToArray());
    }
}
