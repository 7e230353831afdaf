/*
 * Sub-query expression that binds outer columns into an inner query and reports whether that query
 * returns any row. The constructor links each bound column's source and parent to this node and
 * keeps the columns in a condition batch. Resolve and LoadValue apply and bind that batch.
 * BuildQuery first tries to inline the columns' current values into a copy of the SQL, and passes
 * the batch along when that fails. With no bound columns, a single placeholder child stands in for
 * them.
 */
namespace DataAccess
{
	using EvdeFen.Sql;

	internal class SubQueryStatement : SubQueryValueExpression
	{
		private ItemList2<CompositeNode> placeholderColumns;
		/// <summary>
		/// Holds the bound columns; CopyInnerStatements, Attach, GetChildren and BuildQuery read
		/// them through GetNodes.
		/// </summary>
		private ConditionBatch conditions;

		/// <summary>
		/// The base receives true when there are no bound columns.
		/// </summary>
		public SubQueryStatement(ItemList2<BoundColumn> columns, SqlSubQueryExpression subQuery, string alias, BoundaryEvaluator parent, bool flag, QueryContext context, IQueryContext queryContext) : base(subQuery, alias, parent, flag, columns == null || columns.tG() == 0, context, queryContext)
		{
			this.conditions = new ConditionBatch(columns);
			ItemEnumerator<BoundColumn> enumerator = columns.i();
			try
			{
				while (enumerator.MoveNext())
				{
					BoundarySpec column = enumerator.Current;
					BoundaryEvaluator source = column.GetSource();
					if (source != null)
					{
						// Each column's source is told about the new parent before the column's
						// parent is switched to this node.
						source.Attach(column, this);
					}
					column.SetParent(this);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			// The placeholder gives GetChildren something to return when there are no bound
			// columns.
			if (columns.tG() == 0)
			{
				this.placeholderColumns = new ItemList2<CompositeNode>();
				this.placeholderColumns.Add(new FormulaColumnWrapper(new SqlFormulaColumn("dummy", new SqlCollection<SqlExpression>()), this, new SqlTable("dummy")));
			}
		}

		/// <summary>
		/// Returns a new list that holds the same column objects, so copies share the bound
		/// columns.
		/// </summary>
		protected ItemList2<BoundColumn> CopyInnerStatements()
		{
			ItemList2<BoundColumn> copy = new ItemList2<BoundColumn>();
			ItemEnumerator<BoundColumn> enumerator = this.conditions.GetNodes().i();
			try
			{
				while (enumerator.MoveNext())
				{
					BoundColumn item = enumerator.Current;
					copy.Add(item);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return copy;
		}

		public override void Attach(CompositeNode oldNode, CompositeNode newNode)
		{
			// Only BoundarySpec replacements are handled; anything else leaves the columns and
			// placeholder untouched. Every bound column is told of the replacement, then the first
			// matching placeholder is swapped.
			if (!(newNode is BoundarySpec))
			{
				return;
			}
			ItemList2<BoundColumn> nodes = this.conditions.GetNodes();
			for (int i = 0; i < nodes.tG(); i++)
			{
				BoundColumn column = nodes.yG(i);
				column.Attach(oldNode, newNode);
			}
			if (this.placeholderColumns != null)
			{
				for (int j = 0; j < this.placeholderColumns.tG(); j++)
				{
					if (oldNode == this.placeholderColumns.yG(j))
					{
						this.placeholderColumns.n(j, newNode);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Returns a new list of the bound columns when there are any; otherwise it returns the
		/// placeholder list itself.
		/// </summary>
		public override ItemList2<CompositeNode> GetChildren()
		{
			if (this.conditions.GetNodes().tG() > 0)
			{
				ItemList2<CompositeNode> children = new ItemList2<CompositeNode>();
				ItemEnumerator<BoundColumn> enumerator = this.conditions.GetNodes().i();
				try
				{
					while (enumerator.MoveNext())
					{
						BoundarySpec current = enumerator.Current;
						children.Add(current);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
				return children;
			}
			return this.placeholderColumns;
		}

		protected override QueryExpressionBase CreateSubQueryCopy(SqlSubQueryExpression subQuery, string alias, BoundaryEvaluator parent, bool flag, QueryContext context, IQueryContext queryContext)
		{
			return new SubQueryStatement(this.CopyInnerStatements(), subQuery, alias, parent, flag, context, queryContext);
		}

		/// <summary>
		/// Always reports itself as a root source; ScalarSubQueryStatement overrides this with its
		/// constructor flag.
		/// </summary>
		public override bool IsRootSource()
		{
			return true;
		}

		/// <summary>
		/// The batch is applied only after the base has resolved.
		/// </summary>
		public override void Resolve(IQueryContext context)
		{
			base.Resolve(context);
			this.conditions.ApplyAll(context);
		}

		public override IRowItem LoadValue(IRowList row)
		{
			this.conditions.BindAll(row);
			return base.LoadValue(row);
		}

		protected override FormulaQuery BuildQuery(SqlQueryStatement statement, ConditionBatch batch)
		{
			// Without bound columns the statement is built as it is, with no batch.
			if (this.conditions == null || this.conditions.GetNodes() == null || this.conditions.GetNodes().tG() == 0)
			{
				return base.BuildQuery(statement, null);
			}
			ColumnValueSubstituter substituter = new ColumnValueSubstituter(this.conditions);
			// Substitution works on a clone, so the original statement stays unmodified for the
			// fallback path.
			SqlQueryStatement substituted = (SqlQueryStatement)statement.Clone();
			substituter.Modify(new SqlParser(substituted));
			// The inlined SQL is used only if every bound column was found in it; otherwise the
			// original statement is built together with the batch. For example, with two bound
			// columns of which only one is referenced, the fallback runs.
			if (substituter.AllSubstituted())
			{
				return base.BuildQuery(substituted, null);
			}
			return base.BuildQuery(statement, this.conditions);
		}

		protected override bool ValidateResult(IResultSet result)
		{
			// Any non-null result counts as valid.
			return result != null;
		}

		protected override IRowItem ReadResult(IResultSet result)
		{
			// True when the inner result has at least one row; only the first row is read.
			if (!result.Next())
			{
				return BoolValue.False;
			}
			return BoolValue.True;
		}
	}
}
