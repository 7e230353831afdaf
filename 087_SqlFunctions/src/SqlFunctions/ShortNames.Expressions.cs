namespace SqlFunctions
{
	internal partial interface IRow
	{
		/// <summary>The row's number, as ROW_NUMBER() reads it (RowNumberColumn): the sequence that the join cursor gives each
		/// row it makes with SetMaximum (rowSequence + 1, index + 1), read back by GetMaximum.</summary>
		int GetRowNumber() { return this.GetMaximum(); }
	}
}

namespace SqlFunctions
{
	internal partial interface ICondition
	{
		/// <summary>The position that SetPosition gives (ColumnNode2 copies it from the node it copies): QueryNode's
		/// GetColumnIndex (SetPosition is its SetColumnIndex), ExpressionNode's GetArity (AggregateNode's SetPosition keeps
		/// its arity; int.MaxValue where SetPosition keeps nothing), ExpressionGroup's GetMaxValue (SetDepthHint keeps nothing),
		/// as 089's twins pair SetIndex and GetIndex (CompositeTerm's no-op and int.MaxValue).</summary>
		int GetColumnIndex();
	}

	internal abstract partial class ExpressionNode
	{
		public int GetColumnIndex() { return this.GetArity(); }
	}

	internal abstract partial class ExpressionGroup
	{
		public int GetColumnIndex() { return this.GetMaxValue(); }
	}
}

namespace SqlFunctions
{
	internal abstract partial class ValueConverter2
	{
		/// <summary>The converter that parses a raw text (source, as the class tells it; formatter renders values as text), as
		/// CrossApplyResultSet parses a column's text with it.</summary>
		public ConnectionTypeConverter p { get { return this.source; } }
	}

	internal partial class ConnectionTypeConverter
	{
		/// <summary>ConvertByTypeCode, the only member with these parameters and result (CrossApplyResultSet's v).</summary>
		public object v(string data, int type, int scale, bool useTimezone) { return this.ConvertByTypeCode(data, type, scale, useTimezone); }
	}
}
