/*
 * Exception raised under the fixed "Internal" category; PagedResultReader treats it as a failed
 * page it may skip.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class InternalException : MIRORELException
	{
		public InternalException(string message) : base("Internal", message)
		{
		}
	}
}
