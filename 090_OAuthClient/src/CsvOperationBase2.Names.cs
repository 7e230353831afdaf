namespace OAuthClient
{
	/// <summary>
	/// The response readers' names of their base's settings (src/CsvOperationBase2.cs got the word partial), as
	/// HttpTransport and JsonStreamHandler read them under the readable names: H LoadSettings, hkc the repeat element
	/// paths, hkd the sub repeat paths, hjz the aggregates, y the elements, hka the delimited fields, hki the row count
	/// (resultCode, which RequestBase tests).
	/// </summary>
	partial class CsvOperationBase2
	{
		public void H(MelmeTro.MIRORELContext a) { this.LoadSettings(a); }

		public ItemList<string> hkc { get { return this.repeatElementPaths; } }

		public ItemList<string> hkd { get { return this.subRepeatPaths; } }

		public HeaderCollection hjz { get { return this.aggregates; } }

		public HeaderCollection y { get { return this.elements; } }

		public HeaderCollection hka { get { return this.delimitedFields; } }

		public int hki { get { return this.resultCode; } set { this.resultCode = value; } }
	}

	/// <summary>
	/// The XML item writer's names that StreamingWriterOperation calls, in the order and with the values of its JSON twin
	/// HttpTransport over JsonItemParser: t vector items, PP the repeat order, q/H the nested (sub) repeat path(s), o the
	/// value map (the aggregates: SetXmlColumns, each element written whole in the aggregate format; XMLGetOps gives it its
	/// aggregatepath map), c the link map (the delimited fields: SetAggregateColumns, the values joined by the field
	/// delimiter; XMLGetOps' delimitedpath map), Pt the item sink, W the content type, W/P
	/// with columns the start over one or several row paths, P the text, E the row count, c() the end.
	/// </summary>
	internal partial class IContentSink
	{
		public void t(bool enabled) { this.SetVectorMode(enabled); }

		public void PP(bool enabled) { this.SetTrackRepeatOrder(enabled); }

		public void q(string nestedPath) { this.AddNestedRepeatPath(nestedPath); }

		public void H(ItemList<string> nestedPaths) { this.AddNestedRepeatPaths(nestedPaths); }

		public void o(HeaderCollection columns) { this.SetXmlColumns(columns); }

		public void c(HeaderCollection columns) { this.SetAggregateColumns(columns); }

		public void Pt(IContextSink sink) { this.SetContextSink(sink); }

		public void W(string contentType) { this.SetContentType(contentType); }

		public void W(HeaderCollection columns, string rowPath, bool unmappedColumns) { this.Begin(columns, rowPath, unmappedColumns); }

		public void P(HeaderCollection columns, ItemList<string> rowPaths, bool unmappedColumns) { this.Begin(columns, rowPaths, unmappedColumns); }

		public void P(string text) { this.Write(text); }

		public int E() { return this.GetRowCount(); }

		public void c() { this.End(); }
	}

	/// <summary>JsonStream's name of its character feed (JsonStreamHandler's and JsonDocumentHandler's WriteChars): ParseChars.</summary>
	internal partial class JsonStream
	{
		public void q(char[] buffer, int offset, int count) { this.ParseChars(buffer, offset, count); }
	}

	/// <summary>The XML readers' name of the content type check (BufferedOperation's and StreamingRowOperation's WriteString, as JsonStreamHandler's SetMarkup): SetHeader.</summary>
	internal static class XmlPathBaseNames
	{
		public static void Y(this XmlPathBase reader, string contentType) { reader.SetHeader(contentType); }
	}
}

namespace OAuthClient
{
	/// <summary>JsonStreamIndexed's names of the path helpers that only it calls: g ParentMarkerPath (the row's key, its last step the % marker), H EscapeName (a name as a path step).</summary>
	internal partial class XPathBuilder
	{
		public static string g(string path, bool escape) { return ParentMarkerPath(path, escape); }

		public static string H(string name, bool escape) { return EscapeName(name, escape); }
	}

	/// <summary>The readers' name of the row receiver's one call (IContextReceiver.SinkContext): zy.</summary>
	internal static class ContextReceiverNames
	{
		public static void zy(this IContextReceiver receiver, MelmeTro.MIRORELContext context) { receiver.SinkContext(context); }
	}
}

namespace OAuthClient
{
	/// <summary>TransformPipelineOperation's names of the pipeline helpers (src/PipelineHelpers.cs got the word partial): i CopyItem, a ContainsType, g CreateInstance.</summary>
	partial class PipelineHelpers
	{
		public static void i(MelmeTro.MIRORELItem from, MelmeTro.MIRORELItem to) { CopyItem(from, to); }

		public static bool a(object[] items, System.Type type) { return ContainsType(items, type); }

		public static object g(System.Type type) { return CreateInstance(type); }
	}

	/// <summary>TransformPipelineOperation's name of the error of a message with its values (code 500): CreateWithArgs.</summary>
	partial class ConnectionErrorFactory
	{
		public static MelmeTro.MIRORELException g(string message, object[] args) { return CreateWithArgs(message, args); }
	}

	/// <summary>RequestBase's error that stops the reading of a response without being an error: kept while streaming, dropped after the request.</summary>
	partial class RequestBase
	{
		internal sealed class SilentException : System.Exception
		{
		}
	}
}
