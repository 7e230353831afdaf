namespace DataAccess
{
	// Interfaces that no part declares, the types their callers and implementers name: each member is one that
	// the callers call and that every implementing class has, with the same signature.
	/// <summary>Implemented by LogicalCondition, ComparisonCondition, ValueList, AliasedCondition, NotCondition, OrderByClause, AggregatedColumn, FunctionColumn, ExpressionColumnBase, FormulaColumnBase2, AliasedColumn.</summary>
	internal partial interface BoundaryEvaluator
	{
		EvdeFen.Sql.ColumnInfo GetColumnInfo(int position, int offset);
		bool IsCorrelated();
		bool IsEquivalentTo(BoundaryEvaluator other, IQueryContext context);
		void SetPosition(int position);
	}

	/// <summary>Implemented by AliasedColumn, also a BoundaryEvaluator: the callers ask a BoundarySpec the expression nodes'
	/// questions (parent, flags), so it is one.</summary>
	internal partial interface BoundarySpec : BoundaryEvaluator
	{
		void Assign(ColumnSource source);
		ColumnSource CloneForCurrent();
		int CompareTo(IRowItem other, IQueryContext context);
		string GetColumnAlias();
		string GetColumnName();
		ExpressionCollection GetExpressionSet();
		int GetIndex();
		int GetLength();
		EvdeFen.Sql.SqlExpression GetMainExpression();
		int GetPosition();
		ColumnProvider GetSource();
		EvdeFen.Sql.SqlTable GetTable2();
		string GetTableAlias();
		object GetValue();
		EvdeFen.Sql.SqlExpression GetValueExpression();
		int GetValueIndex();
		bool HasValueExpression();
		bool IsNull();
		void Resolve(IQueryContext context);
		void SetParent(ColumnProvider parent);
		void SetTable(EvdeFen.Sql.SqlTable newTable);
		// The members FormulaColumnWrapper.cs calls on a ColumnSource, the same interface: its implementers, the column
		// nodes, all have them.
		void SetValueIndex(int newIndex);
		ColumnSource CloneAt(int newIndex, ExpressionCollection collection);
		bool IsParameter();
		bool IsRootSource();
		void SetPosition(int newPosition);
	}

	/// <summary>Implemented by RowCursor.</summary>
	internal partial interface ColumnKey
	{
		void InsertRow(IRowItem row);
		void SetDescending(bool value);
	}

	/// <summary>Implemented by PartialPacketStream.</summary>
	internal partial interface IByteWriter
	{
		void Finish(bool endOfData);
		void Flush();
		void Write(byte[] data, int length);
	}

	/// <summary>Implemented by ChannelProxy.</summary>
	internal partial interface IChannelProxy
	{
		void Write(byte[] buffer, int offset, int count);
	}

	/// <summary>Implemented by FunctionColumn.</summary>
	internal partial interface IColumnFlags
	{
		bool IsCountFunction();
	}

	/// <summary>Implemented by StreamTransport, HttpsTransport.</summary>
	internal partial interface IDnsTransport
	{
		void CloseBase();
		void ConnectBase();
		void FlushBase();
		bool IsActive();
		void Send(byte[] message);
		void SetActive(bool value);
	}

	/// <summary>Implemented by AliasedCondition, NotCondition.</summary>
	internal partial interface IJoinCondition
	{
		EvdeFen.Sql.SqlJoin GetJoin();
	}

	/// <summary>Implemented by RowCursor.</summary>
	internal partial interface IRowGroup
	{
		int Count { get; }
		void AddRow(IRowList row);
		void Clear();
		IRowItem GetRowAt(int d);
		IRowList ReadNext();
		void ResetCursor();
		int tG();
	}

	/// <summary>Implemented by ValueList.</summary>
	internal partial interface IValueSink
	{
		int CompareRows(IValueSink other, IQueryContext context);
		IRowItem GetAt(int d);
		int GetCapacity();
		IRowItem GetRowAt(int d);
		void InsertRow(IRowItem item);
		void SetDescending(bool value);
	}

	/// <summary>Implemented by ExpressionMap.</summary>
	internal partial interface JoinResultSet
	{
		void AddIfAbsent(ColumnKey key, ColumnItem item);
		void Clear();
		System.Collections.Generic.ICollection<ColumnKey> GetKeys();
		ColumnItem GetValueOrNull(ColumnKey key);
		System.Collections.Generic.ICollection<ColumnItem> GetValues();
		bool IsEmpty();
		void RemoveKeys(ItemList2<ColumnKey> keys);
	}

	/// <summary>Implemented by ValueList, AliasedCondition, NotCondition, OrderByClause, FunctionColumn, ExpressionColumnBase, AliasedColumn,
	/// each of which is also a BoundaryEvaluator: the callers hand a CompositeNode where a BoundaryEvaluator is taken, so it is one.</summary>
	internal partial interface CompositeNode : BoundaryEvaluator
	{
		EvdeFen.Sql.ColumnInfo GetColumnInfo(int ordinal, int index);
	}
}

namespace DataAccess
{
	// A member that callers call on IAggregateTarget of DataAccess.StructsAndInterfaces.cs and that its implementer has.

	/// <summary>Implemented by AggregatedColumn.</summary>
	internal partial interface IAggregateTarget
	{
		void ReplaceArgument(CompositeNode oldNode, CompositeNode newNode);
	}
}
