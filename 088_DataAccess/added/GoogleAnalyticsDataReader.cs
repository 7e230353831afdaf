using System;
using DataAccess;
using EvdeFen.Sql;

namespace System.Data.CData.GoogleAnalytics
{
	/// <summary>
	/// The reader over the result set of a Google Analytics command: ResultSetReader2 under the
	/// names GoogleAnalyticsCommand calls. Its five calls after making a reader are ResultSetReader2's five members that
	/// nothing else calls, in the order 087's twin ConnectCommand calls ConnectDataReader's (SetState(1) when the
	/// statement was cancelled, SetOutputHandler, Closed, SetDataTypeExtension, Initialize) and 090's RESTCommand its
	/// reader's (u(1), H, Closed, t, j): setFetchSize(1) of a cancelled statement is the cancel state 1 (AdvanceRow then
	/// reads no row, Read throws), FetchAllRows reads the first row and the columns (AdvanceRow). The properties read
	/// ResultSetReader2's internal members of the same names (GetColumnCount, GetNestingDepth, HasCurrentRow, ...).
	/// </summary>
	public sealed class GoogleAnalyticsDataReader : ResultSetReader2
	{
		internal GoogleAnalyticsDataReader(IResultSet resultSet, string tableName, int behavior) : base(resultSet, tableName, behavior)
		{
		}

		public override int FieldCount { get { return GetColumnCount(); } }
		public override int Depth { get { return GetNestingDepth(); } }
		public override bool HasRows { get { return HasCurrentRow(); } }
		public override bool IsClosed { get { return IsReaderClosed(); } }
		public override int RecordsAffected { get { return GetRecordsAffected(); } }
		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

		public event EventHandler Closed { add { CloseHandler += value; } remove { CloseHandler -= value; } }

		internal void setFetchSize(int size) { SetCancelState(size); }

		internal void AddOutputResultFetchedHandler(EventHandler handler) { AddStoredProcedureCompleted(handler); }

		internal void SetSourceDateTimeFormats(IDataTypeExtension extension) { SetTypeExtension(extension); }

		internal void FetchAllRows() { AdvanceRow(); }
	}
}
