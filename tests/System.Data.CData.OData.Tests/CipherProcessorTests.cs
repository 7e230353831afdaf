using System.Text;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// AES with the IV written ahead of the data, decrypted chunk by chunk.
public class CipherProcessorTests
{
    [Fact]
    public void UnPremierMorceauPlusCourtQueLIvSeDechiffreAvecLaSuite()
    {
        byte[] cle = new byte[32];
        byte[] iv = new byte[16];
        iv[0] = 7;
        var chiffreur = new CipherEngine(null, null);
        chiffreur.SetKey(cle);
        chiffreur.SetIv(iv);
        chiffreur.SetIncludeIv(true);
        byte[] chiffre = chiffreur.Encrypt(Encoding.UTF8.GetBytes("Bonjour le monde, en plusieurs blocs."), true);

        var dechiffreur = new CipherEngine(null, null);
        dechiffreur.SetKey(cle);
        dechiffreur.SetIncludeIv(true);
        byte[] debut = dechiffreur.Decrypt(chiffre[..5], false);
        byte[] fin = dechiffreur.Decrypt(chiffre[5..], true);

        Assert.Equal("Bonjour le monde, en plusieurs blocs.", Encoding.UTF8.GetString(debut) + Encoding.UTF8.GetString(fin));
    }
}
