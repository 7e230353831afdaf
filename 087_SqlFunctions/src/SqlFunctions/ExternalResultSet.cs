/*
 * Reads rows from an IPositionTracker: GetCount returns its GetLength and each raw value is
 * Slice(RowIndex, column). Without a tracker the set is empty.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class ExternalResultSet : SqlResultSetBase
	{
		private IPositionTracker tracker;

		public ExternalResultSet(IDataContext context, SqlStatement statement, IPositionTracker source) : base(context, statement)
		{
            tracker = source;
        }

		public override void Initialize(TypedHashtable<string, ColumnInfoCollection> tables)
		{
            base.Initialize(tables);
        }

		public override int GetCount()
		{
			if (this.tracker != null)
			{
				return this.tracker.GetLength();
			}
			return 0;
        }

		protected internal override string GetRawValue(int index)
		{
			if (this.tracker != null)
			{
				return this.tracker.Slice(RowIndex, index);
			}
			return null;
        }

		internal override void SetSource(object source)
		{
			this.tracker = (IPositionTracker)source;
			// Rewinds to before the first row, so the next Next call reads row 0 of the new
			// tracker.
			Absolute(-1);
        }
	}
}
