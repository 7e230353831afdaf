/*
 * Passes a fixed third argument of 3 to AsymmetricKeyBase.
 */
namespace DataAccess
{
	internal sealed class ThreeModeStream : AsymmetricKeyBase
	{
        public ThreeModeStream(object owner, object context) : base(owner, context, 3)
		{
		}
	}
}
