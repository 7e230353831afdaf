using System.Text;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// Body bytes decoded to text as they arrive, chunk by chunk.
public class StreamDecoderTests
{
    private sealed class Texte : ICharWriter
    {
        public readonly StringBuilder Lu = new StringBuilder();
        public void WriteChars(char[] buffer, int offset, int count) { Lu.Append(buffer, offset, count); }
    }

    [Fact]
    public void Un_caractere_coupe_entre_deux_morceaux_est_recolle()
    {
        var texte = new Texte();
        var decoder = new StreamDecoder("UTF-8", texte);
        byte[] octets = Encoding.UTF8.GetBytes("café");
        decoder.Write(octets, 0, 4);
        decoder.Write(octets, 4, 1);
        Assert.Equal("café", texte.Lu.ToString());
    }

    [Fact]
    public void Un_octet_invalide_est_remplace_ou_refuse()
    {
        var texte = new Texte();
        new StreamDecoder(64, "utf-8", "?", texte).Write(new byte[] { 0x61, 0xFF, 0x62 }, 0, 3);
        Assert.Equal("a?b", texte.Lu.ToString());
        Assert.Throws<DecoderFallbackException>(() => new StreamDecoder("utf-8", new Texte()).Write(new byte[] { 0x61, 0xFF, 0x62 }, 0, 3));
    }
}
