/*
 * Octet string variant whose only difference is ExpectedTag 22.
 */
namespace DataAccess
{
	internal sealed class Asn1Ia5String : Asn1OctetString
	{
		public Asn1Ia5String()
		{
			ExpectedTag = 22;
		}
	}
}
