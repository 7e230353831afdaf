/*
 * Reads rows one at a time from a result set that the subclass opens lazily. BindContext stores
 * the context, closes any open result set, lets the subclass reinitialise and prepares a cached
 * all-null row. EvaluateAll then opens the result set on first use and returns one row per call
 * until it runs out, after which it returns the null row.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	/**
	 *  結果セットから行を読み出すステータスの親クラス
	 */
	internal abstract class ResultSetRowSource : ValueList, IRowSet
	{
		private RowSource nullRow;
		private IResultSet resultSet;
		private ColumnInfo[] columnInfos;
		private IQueryContext queryContext;

		protected abstract void Initialize(IQueryContext p0);
		protected abstract IResultSet OpenResultSet(IRowList p0);
		protected abstract ColumnInfo[] GetColumnInfos();
		protected abstract IRowItem CreateColumnSource(IResultSet p0, int p1);

		protected ResultSetRowSource(string astrTableName,  BoundaryEvaluator arStatus) : base(astrTableName, arStatus)
		{
		}

		/// <summary>
		/// Closing first means a rebind never keeps reading a result set opened under the previous
		/// context.
		/// </summary>
		private void Reset(IQueryContext l)
		{
			CloseResultSet();
			Initialize(l);
		}

		private void EnsureOpen(IRowList factorState)
		{
			if (resultSet == null)
			{
				resultSet = OpenResultSet(factorState);
			}
		}

		protected void CloseResultSet()
		{
			if (resultSet != null)
			{
				resultSet.Close();
			}
			resultSet = null;
		}

		/// <summary>
		/// Column infos and the null row are built once per instance; the null row gets
		/// ConstantOperand.Null once for each column info.
		/// </summary>
		private void PrepareNullRow()
		{
			if (columnInfos == null)
			{
				columnInfos = GetColumnInfos();
			}
			if (nullRow == null)
			{
				nullRow = new RowContext(GetName(), queryContext);
				for (int i = 0; i < columnInfos.Length; i++)
				{
					nullRow.Xr(ConstantOperand.Null);
				}
			}
		}

		private RowValue CreateRow()
		{
			RowValue cp = new RowValue(GetName(), null, queryContext);
			// Builds one column source per result set column, each made by the subclass for its
			// index.
			for (int i = 0; i < resultSet.GetColumnCount(); i++)
			{
				IRowItem aCol = this.CreateColumnSource(resultSet, i);
				cp.Xr(aCol);
			}
			return cp;
		}

		protected ValueList GetChildSource(IRowList factorState)
		{
			return (ValueList)base.EvaluateAll(factorState);
		}

		protected BoundaryEvaluator[] GetChildSources()
		{
			return base.GetSources();
		}

		protected ColumnInfo[] GetNullWeights()
		{
			return columnInfos;
		}

		public override void BindContext(IQueryContext qctx)
		{
			queryContext = qctx;
			base.BindContext(qctx);
			Reset(qctx);
			this.PrepareNullRow();
		}

		public override IRowItem EvaluateAll(IRowList factorState)
		{
			EnsureOpen(factorState);
			// A null from OpenResultSet yields the null row without any read.
			if (resultSet == null)
			{
				return nullRow;
			}
			else
			{
				if (!resultSet.Next())
				{
					// Closing on exhaustion clears resultSet, so the next call opens a new one
					// through OpenResultSet.
					CloseResultSet();
					return nullRow;
				}
			}
			return this.CreateRow();
		}

		public override void Finish()
		{
			CloseResultSet();
			base.Finish();
		}

		public override BoundaryEvaluator[] GetSources()
		{
			// Every slot refers to this object, one per column info; columnInfos must already have
			// been filled by BindContext.
			int columns = columnInfos.Length;
			BoundaryEvaluator[] clonestatuses = new BoundaryEvaluator[columns];
			while (columns > 0)
			{
				clonestatuses[--columns] = this;
			}
			return clonestatuses;
		}

		public override ColumnInfo GetColumnInfo(int type, int columnindex)
		{
			// An index outside the column infos gives a synthetic description named after the
			// label, or after an empty string when there is no label.
			if (columnindex < 0 || columnindex >= columnInfos.Length)
			{
				string realname = GetLabel();
				if (realname == null)
				{
					realname = "";
				}
				return new MetaInfo(type, "", "",
						realname, realname, GetName(), GetTableName(), 13,
						0, tG(), 0, 0, false, false, false, true, true, false, false, null, null, null);
			}
		    ColumnInfo info = columnInfos[columnindex];
			return MetaInfo.CreateFrom(type, info.GetTableName(), info
					.GetTableAlias(), info.GetColumnName(), info
					.GetColumnAlias(), info);
		}
	}

}
