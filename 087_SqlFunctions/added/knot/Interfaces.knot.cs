using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	// The members of the engine interfaces of CoreInterfaces.cs that every implementer in the knot declares under the same
	// name and signature (they name types of the knot, so they stand here, out with the knot).

	/// <summary>The settings a query runs under: its statement, connection, value formatter and condition options.</summary>
	internal partial interface IQuerySettings
	{
		ConnectionTypeConverter GetFormatter(bool bMasterGateway);

		IDataStatement GetStatement();

		bool IsMirorelTimeEnabled();

		ConditionProcessor GetOptions();

		IDataContext GetConnection();
	}

	/// <summary>A cursor over the rows of a join (join, union and push-down readers): paging, rewinding and row collection.</summary>
	internal partial interface IJoinCursor
	{
		bool TryAdvance(bool restart);

		bool CanRewind();

		bool IsInnerChain();

		ItemList<IRow> ExecuteJoin(ItemList<IRow> leftRows);

		void SetPaging(int rowLimit, int rowOffset, int pageRows, int pageBlockSize);

		IRowCounter GetStatistics();

		void ReleasePage(bool cascade);

		void WatchPages(INextPageWatcher watcher);

		ItemList<IRow> CollectAllRows();

		IRow AppendNullColumns(IRow row);

		void Initialize(IQueryContext queryContext, int nextAliasIndex, ColumnInfo[] leftColumns);

		bool MatchesJoinType(ItemList<JoinType> joinTypes);

		String BuildFilterSql();
	}

	internal partial interface IRow
	{
		void AddItem(IComparableValue value);

		int ComputeHash();

		int GetInstanceId();

		IRow GetNested();

		void SetMaximum(int value);

		void RemoveAt(int index);

		void Clear();
	}

	/// <summary>A connection to the cache or replication database: statements, queries, transactions and column metadata.</summary>
	internal partial interface CacheConnection
	{
		IDataStatement CreateStatement(SQLQuery sql);

		IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behaviorType);

		void CommitTransaction();

		void RollbackTransaction();

		void BeginTransaction();

		void Disconnect();

		void Connect();

		ProviderOptions ConfigureSettings();

		ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName);

		void SetAutoCommit(bool autoCommit);
	}
}

namespace SqlFunctions
{
	/// <summary>A node of a query's condition or select tree: the members that all its implementers share.</summary>
	internal partial interface ICondition
	{
		EvdeFen.Sql.ColumnInfo GetColumnInfo(int tableNo, int columnNo);

		bool IsAggregate();
	}

	internal partial interface ChildNode
	{
		EvdeFen.Sql.ColumnInfo GetColumnInfo(int ordinal, int index);

		bool IsAggregate();
	}
}
