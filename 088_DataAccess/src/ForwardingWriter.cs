/*
 * Passes character writes and flushes straight to a wrapped sink; closing deliberately leaves that
 * sink untouched.
 */
namespace DataAccess
{
	internal class ForwardingWriter:ICharSink
	{
		private ICharSink target;
		public void WriteChars(char[] a)
		{
			target.WriteChars(a);
		}
		public void WriteCharRange(char[] a, int b, int e)
		{
			target.WriteCharRange(a, b, e);
		}
		public void FlushChars()
		{
			target.FlushChars();
		}
		public void CloseChars()
		{
		}
	}
}
