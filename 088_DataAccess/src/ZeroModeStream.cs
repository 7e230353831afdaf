/*
 * Passes a fixed third argument of 0 to AsymmetricKeyBase.
 */
namespace DataAccess
{
	internal sealed partial class ZeroModeStream : AsymmetricKeyBase
	{
        public ZeroModeStream(object owner, object context) : base(owner, context, 0)
		{
		}
	}
}
