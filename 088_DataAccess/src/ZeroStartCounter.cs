/*
 * An EdiTranslator whose component type is set to 0 at construction and again after each Reset.
 */
namespace DataAccess
{
	internal sealed class ZeroStartCounter : EdiTranslator
	{
		public ZeroStartCounter(object d, object d1) : base(d, d1)
		{
			base.SetComponentType(0);
		}

		public override void Reset()
		{
			base.Reset();
			base.SetComponentType(0);
		}
	}
}
