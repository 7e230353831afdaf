// The members that the flatteners (JsonFlattener, JsonIndexedFlattener, JsonAggregatesFlattener, XmlStreamFlattener)
// call on RecordFlattener under short names: their readable twins (090's JsonStreamFlatten, XmlStreamIndexed,
// XmlStreamAggregate, XmlStreamFlatten) call 090's OutputFlattener at the same places, whose members RecordFlattener
// holds under readable names.
namespace ODataProvider
{
	internal partial class RecordFlattener
	{
		// HasParent: HasCurrentNode.
		public bool N() { return HasCurrentNode(); }

		// CurrentPath: GetCurrentPath.
		public string R() { return GetCurrentPath(); }

		// GetHeaderNames.
		public KeyValueMap<string, string> K() { return GetHeaderNames(); }

		// EnterPath (XmlStreamFlatten.WriteNode's first call).
		public void K(string path) { EnterPath(path); }

		// HasPendingRows: HasRows.
		public bool H() { return HasRows(); }

		// ExitPath.
		public void f() { ExitPath(); }

		// AddValue(path, value): AddField.
		public void Q(string path, string value) { AddField(path, value); }

		// AddNamedValue(path, column, value): AddFieldWithPrefix.
		public void l(string path, string columnName, string value) { AddFieldWithPrefix(path, columnName, value); }

		// RemoveColumnValues(path): ClearField (JsonAggregatesFlattener, when a repeated path becomes an aggregate).
		public void S(string path) { ClearField(path); }

		// 090's OutputFlattener.SetRecordHeaders, which JsonStreamFlatten's and XmlStreamFlatten's constructors call:
		// trackHeaders is read when a column is added (AddFieldValue) and set by no file.
		public void SetTrackHeaders(bool value) { trackHeaders = value; }
	}
}
