/*
 * Passes kind 6 to AsymmetricKeyBase, then calls x(2048) during construction.
 */
namespace DataAccess
{
	internal sealed class RsaKeyGenerator : AsymmetricKeyBase
	{
		public RsaKeyGenerator(object listenerObject, object owner) : base(listenerObject, owner, 6)
		{
			x(2048);
		}
	}
}
