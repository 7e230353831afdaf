namespace DataAccess
{
	/// <summary>
	/// A namespace declaration of a set or unset keyword's ns attribute ("xmlns:p=\"uri\""): F its prefix (in lower case),
	/// k its namespace URI; both null when the text is no such declaration. The twin is 090's XmlnsDeclaration
	/// (090_OAuthClient/src/XmlnsDeclaration.cs, Parse), step for step.
	/// </summary>
	internal sealed class NamespaceSpec
	{
		internal string F;
		internal string k;

		public NamespaceSpec(string text)
		{
			if (text == null || text.Length <= 6 || !text.StartsWith("xmlns:", System.StringComparison.Ordinal))
			{
				return;
			}
			int length = text.Length;
			bool inPrefix = true;
			for (int index = 6; index < length; index++)
			{
				char c = text[index];
				if (c == '=')
				{
					if (index + 1 < length && text[index + 1] == '"')
					{
						index++;
						length--;
					}
					inPrefix = false;
				}
				else if (inPrefix)
				{
					if (c >= 'A' && c <= 'Z')
					{
						F = (F ?? "") + (char)(c + ' ');
					}
					else if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))
					{
						F = (F ?? "") + c;
					}
					else
					{
						break;
					}
				}
				else
				{
					k = (k ?? "") + c;
				}
			}
			if (F == null || k == null)
			{
				F = null;
				k = null;
			}
		}
	}

	/// <summary>
	/// The skip to the next round of a loop (an if keyword's action "continue"): the enumerations and selects catch it and
	/// go on with the next item. Its code and message follow the break's (BreakException).
	/// </summary>
	internal sealed class ScriptSkipException : FormatterError
	{
		public ScriptSkipException(ParseNode element) : base("mirorel:continue", "mirorel:continue can only be used within a loop.", element)
		{
		}
	}
}
