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

// CyberArk's cookie text (CookieInfo) and the PKCE verifier's URL-safe base 64 of the OAuth chain.
public class CookieAndPkceTests
{
    [Fact]
    public void Un_cookie_donne_sa_valeur_et_son_expiration()
    {
        var cookie = CookieInfo.Parse("CASTGC=TGT-42-abc; Path=/cas; Expires=Mon, 14 Dec 2026 03:00:00 GMT; Secure");
        Assert.Equal("TGT-42-abc", cookie.GetValue());
        Assert.Equal("Mon, 14 Dec 2026 03:00:00 GMT", cookie.GetExpires());

        var sansExpiration = CookieInfo.Parse("id=7");
        Assert.Equal("7", sansExpiration.GetValue());
        Assert.Null(sansExpiration.GetExpires());
        Assert.Null(CookieInfo.Parse(""));
    }

    [Fact]
    public void Le_verificateur_pkce_est_en_base64_url_sans_remplissage()
    {
        Assert.Equal(new string('A', 43), PkceHelper.GenerateCodeVerifier(true));
        string aleatoire = PkceHelper.GenerateCodeVerifier(false);
        Assert.Equal(43, aleatoire.Length);
        Assert.DoesNotContain('=', aleatoire);
        Assert.DoesNotContain('+', aleatoire);
        Assert.DoesNotContain('/', aleatoire);
        Assert.Equal("-__8", PkceHelper.Base64Url(new byte[] { 0xFB, 0xFF, 0xFC }));
    }
}
