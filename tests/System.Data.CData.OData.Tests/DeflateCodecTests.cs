using System.IO;
using System.IO.Compression;
using System.Text;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The permessage-deflate codec: a message is compressed up to a sync flush whose tail 00 00 FF FF
// is taken off before sending and put back before inflating.
public class DeflateCodecTests
{
    [Fact]
    public void UnMessageSansSaQueueSeDecompresseApresRemiseDeLaQueue()
    {
        byte[] message = Encoding.UTF8.GetBytes("SELECT Nom FROM Produits WHERE Prix > 10");

        byte[] compressed = new DeflateCodec().Compress(message, 0, message.Length, false);
        Assert.Equal(new byte[] { 0x00, 0x00, 0xFF, 0xFF }, compressed[^4..]);

        byte[] envoye = DeflateCodec.StripTrailer(compressed);
        Assert.Equal(compressed.Length - 4, envoye.Length);

        using var inflater = new System.IO.Compression.DeflateStream(new MemoryStream(DeflateCodec.AppendTrailer(envoye)), CompressionMode.Decompress);
        using var lu = new MemoryStream();
        inflater.CopyTo(lu);
        Assert.Equal(message, lu.ToArray());
    }

    [Fact]
    public void SansLaQueueUnOctetNulEstAjouteEtLaQueueNEstPasDoublee()
    {
        Assert.Equal(new byte[] { 1, 2, 0 }, DeflateCodec.StripTrailer(new byte[] { 1, 2 }));

        byte[] avecQueue = { 7, 0x00, 0x00, 0xFF, 0xFF };
        Assert.Same(avecQueue, DeflateCodec.AppendTrailer(avecQueue));
    }

    // The inflater's input stream (DeflateCodec2.FeedInput): later input goes after the bytes not yet read.
    [Fact]
    public void UneEntreeSuivanteSAjouteApresCeQuiResteALire()
    {
        ByteBufferStream flux = new ByteBufferStream(new byte[] { 1, 2, 3 });
        Assert.Equal(1, flux.ReadByte());
        flux.WriteAll(new byte[] { 7, 8, 9 });

        byte[] lus = new byte[6];
        Assert.Equal(5, flux.ReadAll(lus));
        Assert.Equal(new byte[] { 2, 3, 7, 8, 9, 0 }, lus);
    }
}
