/*
 * An EdiDocumentWriter that calls SetEdiStandard(1) right after base construction.
 */
namespace DataAccess
{
	internal sealed class OneStartIndex : EdiDocumentWriter
	{
		public OneStartIndex(object d, object d1) : base(d, d1)
		{
			base.SetEdiStandard(1);
		}
	}
}
