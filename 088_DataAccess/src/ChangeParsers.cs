namespace DataAccess
{
	/// <summary>
	/// The handler a JsonReader is made with (Wal2JsonParser.ParseLog: new JsonReader((IJsonHandler)this); ExtraInfoFormatter's
	/// ResultCollector): given as the reader's options, it gets the parse events, so it is the reader's TextFilterSettings
	/// (IChangeSink's events), as JsonReader's constructor casts it. 087's twin IJsonHandler is the parser's event handler too.
	/// </summary>
	internal interface IJsonHandler : ITextFilterOptions, TextFilterSettings
	{
	}

	/// <summary>
	/// wal2json's events under the reader's names: the parser counts its depth by OnPropertyStart/OnPropertyEnd (root
	/// "json" 1, a top member 2, a change "[" 3, its members 4, their items 5 and 6), as JsonDocument fires an element for each
	/// member and array item, and gathers a value's text by AppendText; a document's end is OnStreamEnd. JSON has no prolog
	/// items or entity references, and the parser keeps no state at a document's start.
	/// </summary>
	internal partial class Wal2JsonParser
	{
		// ReadText takes the raw JSON text (it unquotes a string, reads a bare null as NULL): the reader gives it decoded.
		void IChangeSink.OnValue(string text) { AppendText(text == null ? "null" : "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""); }
		void IChangeSink.OnStartToken(string token) { OnPropertyStart(token); }
		void IChangeSink.OnEndToken(string token) { OnPropertyEnd(token); }
		void IChangeSink.OnDocumentStart() { }
		void IChangeSink.OnDocumentEnd() { OnStreamEnd(); }
		void IChangeSink.OnPrologItem(int kind, string text) { }
		void IChangeSink.OnEntityReference(string name) { }
	}

	internal partial class ValueConverterAdapter
	{
		/// <summary>Type code 9 (DbType.Guid, the driver's type codes): the value as a Guid, as the change parsers' and
		/// SyncResultSet2's type switches call it with one argument.</summary>
		public System.Guid Y(object value) { return GetValueAsGuid(value); }

		/// <summary>Type code 17 (DbType.Time): GetValueAsObject's conversion of code 17, the date object (a time stays a time).</summary>
		public object U(object value, DateTimeValue defaultValue) { return GetValueAsDateObject(value, defaultValue); }
	}
}
