namespace OAuthClient
{
 /// <summary>This class is internally used to store private key information.</summary>
 internal sealed class BagEntry
 {
 internal ShroudedKeyBag CertificateBag;
 internal PlainKeyBag KeyBag;
 internal string LocalKeyId = "";
 internal string FriendlyName = "";

 public BagEntry()
 {
 }
 }
}
