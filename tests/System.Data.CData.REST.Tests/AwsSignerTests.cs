using System.Security.Cryptography;
using System.Text;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The AWS request signature (Signature Version 4) of AwsSigner, over the HMAC, hash and hex components of the HTTP chain.
public class AwsSignerTests
{
    private static byte[] Hmac(byte[] cle, string texte) => HMACSHA256.HashData(cle, Encoding.UTF8.GetBytes(texte));

    [Fact]
    public void La_signature_enchaine_les_hmac_de_la_date_de_la_region_et_du_service()
    {
        var date = new DateParser(new DateTime(2026, 12, 14, 1, 30, 0, DateTimeKind.Utc));
        var entetes = new HeaderCollection();
        string url = "https://sts.amazonaws.com/?Action=GetSessionToken&Version=2011-06-15";

        string entete = AwsSigner.BuildAuthorizationHeader("sts", "AKIDEXEMPLE", "secret/EXEMPLE", date, "us-east-1", "GET", url, "", entetes);

        string aSigner = AwsSigner.BuildStringToSign("sts", date, "us-east-1", AwsSigner.BuildCanonicalRequest("GET", url, "", entetes));
        byte[] cle = Hmac(Hmac(Hmac(Hmac(Encoding.UTF8.GetBytes("AWS4secret/EXEMPLE"), "20261214"), "us-east-1"), "sts"), "aws4_request");
        string attendue = Convert.ToHexString(Hmac(cle, aSigner)).ToLowerInvariant();
        Assert.StartsWith("AWS4-HMAC-SHA256 Credential=AKIDEXEMPLE/20261214/us-east-1/sts/aws4_request,", entete);
        Assert.EndsWith(", Signature=" + attendue, entete);
        Assert.Equal("e3b0c44298fc1c149afbf4c8996fb92427ae41e4649b934ca495991b7852b855", AwsSigner.ComputeSha256Hex(""));
    }

    [Fact]
    public void Les_points_du_chemin_ne_comptent_pas_dans_l_hote()
    {
        var reglages = new HttpRequestSettings();

        AwsSigner.ApplySignature(reglages, "AKIDEXEMPLE", "secret", "https://s3.eu-west-1.amazonaws.com/seau/archive.tar.gz", "GET", "");

        Assert.Contains("/eu-west-1/s3/aws4_request,", reglages.GetAuthorization());
    }
}
