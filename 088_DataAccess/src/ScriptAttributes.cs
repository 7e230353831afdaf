namespace DataAccess
{
	/// <summary>
	/// An attribute of a script element (ParseNode.X): its local name, namespace, prefix and value. The twin is 090's
	/// ScriptAttribute (090_OAuthClient/src/OAuthClient.ScriptNodes.cs); the keywords read it as Y (the local name) and q (the value),
	/// RelationalDataAccess as GetName and GetValue.
	/// </summary>
	internal sealed class AttributeEntry
	{
		private readonly string localName;
		private readonly string namespaceUri;
		private readonly string prefix;
		private readonly string attributeValue;

		public AttributeEntry(string localName, string namespaceUri, string prefix, string attributeValue)
		{
			this.localName = localName ?? "";
			this.namespaceUri = namespaceUri ?? "";
			this.prefix = prefix ?? "";
			this.attributeValue = attributeValue ?? "";
		}

		public string Y() { return this.localName; }

		public string q() { return this.attributeValue; }

		public string GetName() { return this.localName; }

		public string GetValue() { return this.attributeValue; }

		/// <summary>The prefix ("other" of other:isinternal; FeedInfo keeps the info's other:* attributes).</summary>
		public string GetPrefix() { return this.prefix; }
	}

	/// <summary>
	/// The leave of a loop or call (mirorel:break): the enumerations and scripts catch it and stop there. The twin is 090's
	/// BreakException (090_OAuthClient/src/OAuthClient.ScriptNodes.cs), with its code and message.
	/// </summary>
	internal sealed class BreakException : FormatterError
	{
		public BreakException(ParseNode element) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", element)
		{
		}
	}
}
