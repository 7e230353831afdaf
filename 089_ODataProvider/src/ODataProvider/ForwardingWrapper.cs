/*
 * Wraps an arbitrary object as a MimeMessage whose adapter is a WrappedAdapter built around this
 * wrapper.
 */
namespace ODataProvider
{
	internal sealed class ForwardingWrapper : MimeMessage
	{
		public ForwardingWrapper(object e) : base(null, e)
		{
		}

		protected internal override Adapter CreateAdapter()
		{
			return new WrappedAdapter(false, this);
		}
	}
}
