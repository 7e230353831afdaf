using System.IO;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// What the driver's JSON get operations (JsonGetOperation2's KeyedTableParser and JsonGetOperation3) call under short
	/// names, each the member of the same work that the reader or its helper holds: the reader's settings F
	/// SetConcatMode (JsonStream.NumberMode/StringMode are OutputFlattener's joined and list modes), i SetPathSeparator, x
	/// SetValueSeparator, j SetFlattenRowLimit and P SetElementNameMap (the repeat elements' names by path); the row
	/// builder's Z EnterPath (a row at a path) and g(name, value) AddValue; the answer's headers and cookies P/W of
	/// ResponseHeaderCollector; a procedure's parameter list q, the removal of a parameter (XmlGetOperation2 removes the same parameters under the name Remove);
	/// PagingHelper's E/c (IsExtra/SetFalseFieldFor in XmlGetOperation2), its only member pair that asks of an item and
	/// then acts on it: HasMorePages and Complete; JsonStreamCore.ico the line-delimited format (FormatLines, which
	/// SetParserMode("LDJSON") sets, where each line's root json element starts a row); IntStack's capacity.
	/// </summary>
	internal static class JsonGetNames
	{
		public static void F(this JsonStream stream, int mode) { stream.SetConcatMode(mode); }

		public static void i(this JsonStream stream, char separator) { stream.SetPathSeparator(separator); }

		public static void x(this JsonStream stream, string separator) { stream.SetValueSeparator(separator); }

		public static void j(this JsonStream stream, int limit) { stream.SetFlattenRowLimit(limit); }

		public static void P(this JsonStream stream, HeaderCollection names) { stream.SetElementNameMap(names); }

		public static void Z(this OutputFlattener rows, string path) { rows.EnterPath(path); }

		public static void g(this OutputFlattener rows, string name, string value) { rows.AddValue(name, value); }

		public static VariableDictionary<string, string> P(this ResponseHeaderCollector collector) { return collector.GetHeaders(); }

		public static VariableDictionary<string, string> W(this ResponseHeaderCollector collector) { return collector.GetCookies(); }

		public static void q(this ProcedureParameterList parameters, EvdeFen.Sql.SpParameterInfo parameter) { parameters.o().Remove(parameter); parameters.W(); }

		public static bool E(this PagingHelper pager, MIRORELItem item) { return pager.HasMorePages(item); }

		public static void c(this PagingHelper pager, MIRORELItem item) { pager.Complete(item); }
	}

	internal partial class JsonStreamCore
	{
		public static int ico { get { return FormatLines; } }
	}

	internal sealed partial class IntStack
	{
		public IntStack() { }

		public IntStack(int capacity) { this.values.Capacity = capacity; }
	}
}
