/*
 * EdiDocumentWriter subclass whose constructor does nothing beyond calling jy(5).
 */
namespace DataAccess {
  internal sealed class GisbSenderLogDefaults : EdiDocumentWriter
{
	public GisbSenderLogDefaults(object owner, object context) : base(owner, context)
	{
		jy(5);
	}
}
}
