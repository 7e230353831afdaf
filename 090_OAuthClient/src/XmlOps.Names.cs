using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// XmlGetOperation2's names: Remove a parameter of a procedure's list (the twin JsonGetOperation3 removes the same
	/// parameters, those not of type 6, under its short name q), IsExtra and SetFalseFieldFor of its pager (the twin
	/// JsonGetOperation3 makes the same pair of calls, E then c, on the same PagingHelper before an item is pushed: whether
	/// the answer has a next page, and the page's offset advanced past the item).
	/// </summary>
	internal static class XmlGetOperationNames
	{
		public static void Remove(this ProcedureParameterList parameters, EvdeFen.Sql.SpParameterInfo parameter) { parameters.o().Remove(parameter); parameters.W(); }

		public static bool IsExtra(this PagingHelper pager, MIRORELItem item) { return pager.HasMorePages(item); }

		public static void SetFalseFieldFor(this PagingHelper pager, MIRORELItem item) { pager.Complete(item); }
	}

	/// <summary>
	/// The levels the schema discovery logs its invalid resources at (XmlDiscoveryOperation, CreateTableJSON): an error at
	/// 1, written at every verbosity (087's ErrorLogLevel), a warning at 2, the level of ProviderUtilities' own "Warning:" lines.
	/// </summary>
	internal static partial class LogLevel
	{
		public const int Error = 1;

		public const int Warning = 2;
	}

	public static partial class StringUtil2
	{
		/// <summary>
		/// XmlSchemaOperation's names, as its JSON twin DkW (JsonSchemaCreator) calls the same two: ResolveKeyword a column or
		/// table name as the schema writes it (Eu), Escape a location that is not a local path with the characters a URI may
		/// not hold percent-encoded (UTF-8), its separators and escapes kept.
		/// </summary>
		public static string ResolveKeyword(string name, bool first, bool second) { return Eu(name, first, second); }

		/// <summary>Whether a name begins with a prefix, without case (ColumnsParser: a column under an excluded path and its
		/// "."; the equality of the two names tried before it is kC, without case).</summary>
		public static bool EE(string prefix, string text) { return StartsWith(text, prefix, true); }

		public static string Escape(string uri)
		{
			if (uri == null)
			{
				return null;
			}
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(uri))
			{
				char c = (char)b;
				if (b < 128 && (char.IsLetterOrDigit(c) || "-._~:/?#[]@!$&'()*+,;=%".IndexOf(c) >= 0))
				{
					text.Append(c);
				}
				else
				{
					text.Append('%').Append(b.ToString("X2"));
				}
			}
			return text.ToString();
		}
	}

	/// <summary>
	/// The JSON reader's names in ColumnsParser and JsonGetOperation2: r the dropprefixcount (SetMaxDepth: the JSON rows
	/// twin JsonStreamRow takes the same input in the same place of the same method as AddValueIndex, which sets the same
	/// ValueBuilder.SetMaxDepth; its neighbours AddValueKey and SetValueLevel are the reader's SetStructure and
	/// SetFlattenRowLimit), N the flag set first after the item sink, before the path separator, where JsonGetOperation2's
	/// JSON branch sets SetCollectValues (getallrepeatelementtags).
	/// </summary>
	internal static class JsonStreamColumnNames
	{
		public static void r(this JsonStream stream, int depth) { stream.SetMaxDepth(depth); }

		public static void N(this JsonStream stream, bool value) { stream.SetCollectValues(value); }
	}
}
