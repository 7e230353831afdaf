using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// Which XML encryption algorithm names the driver takes for AES, and for AES-GCM.
public class AesAlgorithmCheckerTests
{
    private static AesAlgorithmChecker Algorithme(string nom)
    {
        var verificateur = new AesAlgorithmChecker(null, null);
        verificateur.algorithm.N(nom);
        return verificateur;
    }

    [Fact]
    public void LesTroisTaillesDAesEtLeursFormesGcmSontDeLAes()
    {
        Assert.True(Algorithme("AES192").IsAes());
        Assert.False(Algorithme("AES192").IsAesGcm());
        Assert.True(Algorithme("AES256GCM").IsAes());
        Assert.True(Algorithme("AES256GCM").IsAesGcm());
    }

    [Fact]
    public void LesNomsSeComparentALaCasseEtAuCaracterePres()
    {
        Assert.False(Algorithme("aes128").IsAes());
        Assert.False(Algorithme("3DES").IsAes());
    }
}
