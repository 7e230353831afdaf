using System;

namespace SqlFunctions
{
	// IRowSink (src/SqlFunctions/IRowSink.cs) under ResultSet's own names: each of its four members has the parameters of one
	// ResultSet member and of no other (the affected count, a column's metadata row, a data row, the error).
	internal partial class ResultSet
	{
		public void ReportWarning(int code, string message) { this.SetRowsAffected(code, message); }

		public void ReportAttributes(int code, TypedHashtable<string, string> attributes) { this.AddMetadataRow(code, attributes); }

		public void ReportMessages(int code, ItemList<string> messages) { this.AddRow(code, messages); }

		public void ReportException(Exception exception) { this.SetError(exception); }
	}
}
