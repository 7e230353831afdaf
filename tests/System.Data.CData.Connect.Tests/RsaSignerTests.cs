using System.Security.Cryptography;
using System.Text;
using Xunit;
namespace SqlFunctions.Tests {
public class RsaSignerTests {
  [Fact] public void SignsAsBothCallersCallIt() {
    using RSA rsa = RSA.Create(2048);
    string pem = rsa.ExportPkcs8PrivateKeyPem();
    var signer = new SqlFunctions.RsaSigner(null, new object());
    signer.SetHashAlgorithm(2);
    signer.SetCertificateWithConfig(7, pem, "", "*", "UseInternalSecurityAPI=true");
    signer.SetInput("a.b");
    signer.Sign();
    Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes("a.b"), signer.GetSignature(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
    var s2 = new SqlFunctions.RsaSigner();
    s2.G("base"); s2.s(0); s2.n(); s2.O(pem); s2.Q("PEMKEY_BLOB"); s2.a("*"); s2.k(""); s2.X();
    Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes("base"), s2.i(), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
    var buf = new SqlFunctions.ByteBuffer();
    SqlFunctions.CryptoHelpers.StoreEncodedBlock(new byte[]{1,171}, 2, buf);
    Assert.Equal("01AB", buf.GetString());
    var dec = new SqlFunctions.ByteBuffer();
    SqlFunctions.CryptoHelpers.StoreHexDecoded("01AB", dec);
    Assert.Equal(new byte[]{1,171}, dec.e());
  }
}}
