/*
 * Plain element that keeps the base defaults, ExpectedTag 5 and raw Content.
 */
namespace DataAccess
{
	internal class Asn1GenericElement : Asn1Element
	{
		public Asn1GenericElement()
		{
		}
	}
}
