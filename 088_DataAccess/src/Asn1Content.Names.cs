namespace DataAccess
{
	// The content bytes of an ASN.1 integer and octet string under the name Y that the key code reads them by (PfxCertificateStore's RSA
	// private key fields, the PFX bags, CmsDecryptor's serial numbers and key identifiers).
	internal partial class Asn1BigInteger
	{
		internal byte[] Y { get { return Content; } set { Content = value; } }
	}

	internal partial class Asn1OctetString
	{
		internal byte[] Y { get { return Content; } set { Content = value; } }
	}
}
