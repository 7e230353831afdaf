using System.Security.Cryptography;
using System.Text;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// A digest signed through the driver's RSA engine (RsaEngine over the crypto layer's RSA), checked by .NET's RSA.
public class RsaEngineTests
{
    private static (RsaEngine, RSA) Moteur()
    {
        var cle = RSA.Create(2048);
        var engine = new RsaEngine(new RsaImplementation(), 2048);
        engine.ImportParameters(cle.ExportParameters(true));
        return (engine, cle);
    }

    [Fact]
    public void Une_empreinte_signee_se_verifie_avec_la_cle_publique()
    {
        var (engine, cle) = Moteur();
        byte[] empreinte = SHA256.HashData(Encoding.UTF8.GetBytes("bonjour"));
        Assert.Equal(2048, engine.GetKeySize());
        Assert.True(cle.VerifyHash(empreinte, engine.ComputeSignature(empreinte, "SHA256", false, -1), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        Assert.True(cle.VerifyHash(empreinte, engine.ComputeSignature(empreinte, "SHA-256", true, 32), HashAlgorithmName.SHA256, RSASignaturePadding.Pss));
    }
}
