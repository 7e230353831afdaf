namespace DataAccess
{
	/// <summary>
	/// The base of the XML signature processor (SignatureProcessor): a DigestNameResolver (an XmlTextParser)
	/// whose settings go through GetProperty, which a processor overrides for its own settings and hands the
	/// others back to the parser's; the notifications of the signature state, messages and data that the
	/// processor passes on to its listener; and Reset, which a processor overrides to clear its own state
	/// (the parser's state is its constructor's).
	/// </summary>
	internal abstract class SignatureProcessorBase : DigestNameResolver
	{
		protected SignatureProcessorBase(object owner, object context) : base(owner, context)
		{
		}

		protected internal override string ReadProperty(SettingRequest request)
		{
			return GetProperty(request);
		}

		protected internal virtual string GetProperty(SettingRequest request)
		{
			return base.ReadProperty(request);
		}

		public virtual void NotifyStateChange(int state, string message)
		{
		}

		public virtual void NotifyMessage(string message)
		{
		}

		public virtual void NotifyData(long position, int offset, int length, bool[] result)
		{
		}

		public virtual void Reset()
		{
		}
	}
}
