/*
 * A SymmetricCipher built with algorithm id 0 that adds no behaviour of its own.
 */
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class PassthroughTransform : SymmetricCipher
	{
		public PassthroughTransform(object listener, object context) : base(listener, context, 0)
		{
		}
	}
}
