/*
 * Session subclass that supplies a state object tied back to itself.
 */
namespace OAuthClient
{
	internal sealed class ContextWrapper : SessionBase
	{
		/// <summary>
		/// The base receives null first, then the given object unchanged.
		/// </summary>
		public ContextWrapper(object p) : base(null, p)
		{
		}

		protected internal override IAttachmentContent CreateState()
		{
			return new SessionState2(false, this);
		}
	}
}
