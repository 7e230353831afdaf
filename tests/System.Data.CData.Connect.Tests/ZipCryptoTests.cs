using System.Text;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// An entry of a ZIP archive with traditional PKWARE encryption, read through a window of the archive (SliceStream)
// and decrypted (DecryptingStream).
public class ZipCryptoTests
{
    private const long Crc = 0x5A000000L;

    // Two bytes before the entry, the 12-byte header (check byte = high byte of the CRC), the data, a byte after.
    private static byte[] Archive(string password, string text)
    {
        var keys = new ZipCryptoKeys(Encoding.ASCII.GetBytes(password));
        var plain = new byte[12 + text.Length];
        plain[11] = (byte)(Crc >> 24);
        Encoding.ASCII.GetBytes(text).CopyTo(plain, 12);
        var archive = new byte[plain.Length + 3];
        for (int i = 0; i < plain.Length; i++)
        {
            archive[2 + i] = (byte)(plain[i] ^ keys.GetKeyStreamByte());
            keys.UpdateKeys(plain[i]);
        }
        archive[archive.Length - 1] = 0x7F;
        return archive;
    }

    private static IDataStream Entry(byte[] archive, string password, int length)
    {
        var window = new SliceStream(new SeekableSource(archive), 2, 12 + length);
        return new DecryptingStream(window, Encoding.ASCII.GetBytes(password), Crc, 0);
    }

    [Fact]
    public void Une_entree_chiffree_se_lit_en_clair_dans_sa_fenetre()
    {
        var stream = Entry(Archive("secret", "bonjour"), "secret", 7);
        var buffer = new byte[16];
        int n = stream.Read(buffer, 0, buffer.Length);
        Assert.Equal("bonjour", Encoding.ASCII.GetString(buffer, 0, n));
        Assert.Equal(-1, stream.ReadByte());
    }

    [Fact]
    public void Un_mauvais_mot_de_passe_est_refuse_a_l_entete()
    {
        Assert.Throws<CngException>(() => Entry(Archive("secret", "bonjour"), "autre", 7));
    }
}
