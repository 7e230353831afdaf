/*
 * Element that accepts any tag on decode and keeps the parsed one.
 */
namespace DataAccess
{
	internal sealed class Asn1UntypedElement : Asn1Element
	{
		public Asn1UntypedElement()
		{
			SetValidateTag(false);
		}

		protected internal override void OnDecoded()
		{
			AdoptParsedTag();
		}
	}
}
