using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// ByteStreamWriter over WriterBase and the HTTP chain's ByteSink: the bytes written, their count, and Reset empties it.
public class ByteWriterTests
{
    [Fact]
    public void Les_octets_ecrits_se_relisent_et_reset_vide_le_tampon()
    {
        var ecrivain = new ByteStreamWriter();
        ecrivain.Write(new byte[] { 1, 2, 3, 4, 5 }, 1, 3);
        ecrivain.Write(new byte[] { 9 }, 0, 1);

        Assert.Equal(4, ecrivain.Size());
        Assert.Equal(new byte[] { 2, 3, 4, 9 }, ecrivain.ToArray());

        ecrivain.Reset();
        Assert.Equal(0, ecrivain.Size());
        ecrivain.Write(new byte[] { 7 }, 0, 1);
        Assert.Equal(new byte[] { 7 }, ecrivain.ToArray());
    }

    [Fact]
    public void Une_ecriture_hors_bornes_devient_une_erreur_500()
    {
        var ecrivain = new ByteStreamWriter();
        var erreur = Assert.Throws<MelmeTro.MIRORELException>(() => ecrivain.Write(new byte[] { 1 }, 0, 5));
        Assert.IsType<ArgumentException>(erreur.InnerException, exactMatch: false);
    }
}
