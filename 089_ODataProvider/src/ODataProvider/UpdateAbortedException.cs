using System;

namespace ODataProvider
{
	internal sealed class UpdateAbortedException : ProtocolException
	{
		public UpdateAbortedException(string message) : base(310, message)
		{
		}
	}
}
