/*
 * A base for row sources backed by an IResultSet. Subclasses supply how to start opening, open the
 * result set for a row, read the column metadata and build each column value. Accept stores the
 * settings, runs the base Accept, closes any open set, calls BeginOpen, then reads the column
 * infos once and builds an all-null empty row. Resolve opens the set lazily and returns one
 * RowValue per call. When Next fails, it closes the set and returns the empty row, and the
 * following Resolve opens the set again. Refresh also closes the set.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	abstract class ResultSetSource : ExpressionGroup, JoinPredicate {

		/// <summary>
		/// Built once in InitializeColumns, and that same object is returned for every exhausted or
		/// unopened result.
		/// </summary>
		private MatchValue emptyRow;
		private IResultSet resultSet;
		private ColumnInfo[] columnInfos;
		private IQuerySettings settings;

		protected abstract void BeginOpen(IQueryContext tableResolver);

		protected abstract IResultSet OpenResultSet(IRow resolver);

		protected abstract ColumnInfo[] ReadColumnInfos();

		protected abstract IComparableValue CreateColumn(IResultSet res, int cur);

		protected ResultSetSource(String fName, ICondition dependent) : base(fName, dependent) {
		}

		private void Open(IQueryContext tableResolver) {
			CloseResultSet();
			this.BeginOpen(tableResolver);
		}

		private void EnsureResultSet(IRow resolver) {
			if(resultSet == null) {
				resultSet = this.OpenResultSet(resolver);
			}
		}

		protected void CloseResultSet() {
			if(resultSet != null) {
				resultSet.Close();
			}
			resultSet = null;
		}

		private void InitializeColumns() {
			if(columnInfos == null) {
				columnInfos = this.ReadColumnInfos();
			}
			if(emptyRow == null) {
				// Holds one null item for each column info, so its width matches the metadata.
				emptyRow = new RowValueRef(GetLabel(), settings);
				for(int i = 0; i < columnInfos.Length; i++) {
					emptyRow.AddItem(LiteralValue.NullValue);
				}
			}
		}

		/// <summary>
		/// The width comes from the result set's own column count, not from the column infos.
		/// </summary>
		private RowValue ReadRow() {
			var result = new RowValue(GetLabel(), null, settings);
			for(int i = 0; i < resultSet.GetColumnCount(); i++) {
				var column = CreateColumn(resultSet, i);
				result.AddItem(column);
			}
			return result;
		}

		protected ExpressionGroup GetChildRowSource(IRow resolver) {
			return (ExpressionGroup)base.Resolve(resolver);
		}

		/// <summary>
		/// Reaches the base nodes directly, bypassing the override below.
		/// </summary>
		protected ICondition[] IsGrouped() {
			return base.GetNodes();
		}

		protected ColumnInfo[] GetColumnInfos() {
			return columnInfos;
		}

		public override void Accept(IQueryContext tableResolver) {
			settings = tableResolver.GetOptions();
			base.Accept(tableResolver);
			Open(tableResolver);
			InitializeColumns();
		}

		public override IComparableValue Resolve(IRow resolver) {
			EnsureResultSet(resolver);
			// When OpenResultSet yields null, the source behaves as having no rows.
			if(resultSet == null) {
				return emptyRow;
			}
			if(!resultSet.Next()) {
				CloseResultSet();
				return emptyRow;
			}
			return ReadRow();
		}

		public override void Refresh() {
			CloseResultSet();
			base.Refresh();
		}

		/// <summary>
		/// Returns one entry per column info, every one being this source, so three columns give
		/// [this, this, this]. columnInfos is set only by Accept, so Accept must run first.
		/// </summary>
		public override ICondition[] GetNodes() {
			int n = columnInfos.Length;
			ICondition[] nodes = new ICondition[n];
			while(n > 0) {
				nodes[--n] = this;
			}
			return nodes;
		}

		public override ColumnInfo GetColumnInfo(int tableNo, int columnNo) {
			// Out-of-range indexes get a generic column description (type 13, object) named after
			// this source.
			if(columnNo < 0 || columnNo >= columnInfos.Length) {
				String name = GetDescription();
				if(name == null) {
					name = "";
				}
				return new MetaInfo(tableNo, "", "", name, name, GetLabel(), GetAlias3(),
				                    ColumnInfo.DATA_TYPE_OBJECT, 0, CM(), 0, 0,
		                            false, false, false, true, true, false, false, null, null, null);
			}
			// An in-range column copies its stored info under the given table number.
			ColumnInfo info = columnInfos[columnNo];
			return MetaInfo.CreateFrom(tableNo, info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info);
		}
	}
}
