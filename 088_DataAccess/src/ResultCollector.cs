namespace DataAccess
{
	internal sealed partial class ExtraInfoFormatter
	{
		/// <summary>
		/// The JSON reader's events (IChangeSink, as JsonDocument fires them) under ResultCollector's names: an
		/// element's start begins a field (BeginField), a value's text is gathered (AppendText), an element's end records the
		/// field and its text (RecordValue), as the collector pairs them; its OnNodeStart/OnNodeEnd are the bracket events,
		/// which ParseQuery turns off (FireEventsOnBrackets=false). JSON has no prolog items, entity references or comments.
		/// </summary>
		internal sealed partial class ResultCollector
		{
			void IChangeSink.OnStartToken(string token) { BeginField(token); }
			void IChangeSink.OnValue(string text) { AppendText(text); }
			void IChangeSink.OnEndToken(string token) { RecordValue(token); }
			void IChangeSink.OnPrologItem(int kind, string text) { }
			void IChangeSink.OnEntityReference(string name) { }
			void IChangeSink.OnComment(string text) { }
		}
	}
}
