/*
 * EdiTranslator subclass set to component type 4, which is reapplied after each Reset so
 * base.Reset cannot leave another value.
 */
namespace DataAccess {
  internal sealed class GisbSenderRetryDefaults : EdiTranslator
{
	public GisbSenderRetryDefaults(object owner, object context) : base(owner, context)
	{
		SetComponentType(4);
	}

	public override void Reset()
	{
		base.Reset();
		SetComponentType(4);
	}
}
}
