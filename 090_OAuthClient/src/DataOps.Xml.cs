using System;
using System.Collections;
using EvdeFen.Sql;

namespace OAuthClient
{
	// The names of DataOps.Names.cs's types that XmlSchemaOperation, XmlGetOperation2, DkW, XMLGetOps and the CSV writers
	// call (with src/OAuthClient.ListViewsAndXPath.cs's closure).
	public static partial class StringUtil2
	{
		/// <summary>The text, or the default when it is null or empty (XmlGetOperation2's and XmlSchemaOperation's name of kq).</summary>
		public static string GetString(string text, string defaultValue) { return kq(text, defaultValue); }

		/// <summary>A file of a folder (V), XmlSchemaOperation's name.</summary>
		public static string CreateURI(string folder, string file) { return V(folder, file); }
	}

	internal abstract partial class IConnection
	{
		/// <summary>The connection's Location folder (gC), as RsdConnection reads it for the schema files.</summary>
		public string GetLocation() { return this.gC(); }

		/// <summary>An operation of a kind noted in the log (D), XmlSchemaOperation's name.</summary>
		public void Log(string kind, string operation) { this.D(kind, operation); }
	}

	/// <summary>
	/// The schema writer's output file (XmlSchemaOperation): OpenOutputStream opens the file to be written, replacing it,
	/// as F does (the mode and flag that every caller gives, 2 and false, change nothing, as for V); WriteToOutputStream
	/// writes a text to it in the character set.
	/// </summary>
	internal static partial class FileLoader
	{
		public static System.IO.Stream OpenOutputStream(MelmeTro.MIRORELContext context, string path, int mode, bool flag) { return F(context, path, mode); }

		public static void WriteToOutputStream(System.IO.Stream stream, string text, string charset)
		{
			byte[] data = System.Text.Encoding.GetEncoding(charset).GetBytes(text ?? "");
			stream.Write(data, 0, data.Length);
		}

		/// <summary>The JSON schema writer's names (DkW, which makes the same two calls as XmlSchemaOperation with the same arguments).</summary>
		public static System.IO.Stream Y(MelmeTro.MIRORELContext context, string path, int mode, bool flag) { return OpenOutputStream(context, path, mode, flag); }

		public static void u(System.IO.Stream stream, string text, string charset) { WriteToOutputStream(stream, text, charset); }
	}

	/// <summary>
	/// XMLGetOps' names of the XML item writer's settings that their arguments tell: PU the page size (SetBatchSize), E the
	/// prefix of the pushed columns (SetColumnPrefix), g the aggregate format (SetOutputFormat; iei its default, xml, the
	/// writer's own), x the field delimiter (SetValueSeparator), Ps the path delimiter (SetPathSeparator), i() the values
	/// read at the result code and error message paths (GetGlobalValues), M outputprefix (SetKeepNamespacePrefix), Pn
	/// pushrowifmissingsubrepeat (SetIncludeParentRows), k indexparentnodes (SetTrackIndexes), a the element array map
	/// (SetExtraColumns: mapped names, as the JSON twin JsonGetOperation gives its elementarraymap to SetNameMap); the
	/// column detection's l(false), V(true) and i(true) are its JSON twin GetColumnsOperation's SetIncludeIndex(false)
	/// (SetLowerCaseColumns: both lower a vector item's names), SetTrimValues(true) (SetKeepIndexBrackets: both keep "[n]"
	/// in a column's name) and SetRawStrings(true) (SetSkipContainerElements, the one left).
	/// </summary>
	internal partial class IContentSink
	{
		public static string iei { get { return FormatXml; } }

		public void M(bool enabled) { this.SetKeepNamespacePrefix(enabled); }

		public void Pn(bool enabled) { this.SetIncludeParentRows(enabled); }

		public void k(bool enabled) { this.SetTrackIndexes(enabled); }

		public void a(HeaderCollection columns) { this.SetExtraColumns(columns); }

		public void l(bool enabled) { this.SetLowerCaseColumns(enabled); }

		public void V(bool enabled) { this.SetKeepIndexBrackets(enabled); }

		public void i(bool enabled) { this.SetSkipContainerElements(enabled); }

		public void PU(int size) { this.SetBatchSize(size); }

		public void E(string prefix) { this.SetColumnPrefix(prefix); }

		public void g(string format) { this.SetOutputFormat(format); }

		public void x(string separator) { this.SetValueSeparator(separator); }

		public void Ps(char separator) { this.SetPathSeparator(separator); }

		public VariableDictionary<string, ItemQueue<string>> i() { return this.GetGlobalValues(); }
	}

	/// <summary>XMLGetOps' name of the response headers a header capture kept (GetHeaders3).</summary>
	internal static class HeaderCaptureNames
	{
		public static VariableDictionary<string, string> V(this HttpHeaderCapture capture) { return capture.GetHeaders3(); }
	}

	/// <summary>XMLGetOps' name of the source's match of a file or text it was opened on (MatchesPath).</summary>
	internal static class XPathSourceNames
	{
		public static bool MatchesFile(this IXPathSource source, string uri) { return source.MatchesPath(uri); }

		/// <summary>DomSearchOperation2's name of the same test (its code is XMLGetOps' DomSearchOperation's, line for line).</summary>
		public static bool MatchesSource(this IXPathSource source, string uri) { return source.MatchesPath(uri); }
	}
}
