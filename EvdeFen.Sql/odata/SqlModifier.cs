namespace EvdeFen.Sql
{
	/// <summary>
	/// A rewriter of parsed statements, the base of the drivers' modifiers (OData 089, also named by
	/// 087 and 088): Modify walks a statement clause by clause (table and joins, select list, WHERE,
	/// GROUP BY, HAVING, ORDER BY), with _clause telling the clause and _statement the statement
	/// being walked, and puts back whatever a Visit returns in place of what it was given. Sub-queries and both sides of a union
	/// are walked in turn. A visit that returns null drops what it was given (a select column, a
	/// GROUP BY or ORDER BY term, a condition or one side of AND/OR). The default visits return what
	/// they are given, so a modifier overrides only the visits it rewrites.
	/// </summary>
	public abstract partial class SqlModifier
	{
		protected CLAUSE_TYPE _clause = CLAUSE_TYPE.NONE;
		protected SqlStatement _statement;

		public bool Modify(SqlParser parser)
		{
			return parser.GetStatement() != null && Modify(parser.GetStatement());
		}

		/// <summary>Walks statement; true when a visit replaced part of it.</summary>
		protected virtual bool Modify(SqlStatement statement)
		{
			SqlSelectUnionStatement union = statement as SqlSelectUnionStatement;
			if (union != null)
			{
				return Modify(union.GetLeft()) | Modify(union.GetRight());
			}
			SqlStatement outerStatement = _statement;
			CLAUSE_TYPE outerClause = _clause;
			_statement = statement;
			if (outerStatement != null) _statuses.Push(new SqlModifierStatus(outerStatement, outerClause));
			bool modified = false;
			try
			{
				if (statement.GetTable() != null)
				{
					_clause = CLAUSE_TYPE.TABLE;
					SqlTable table = Visit(statement.GetTable());
					if (table != statement.GetTable())
					{
						statement.SetTable(table);
						modified = true;
					}
				}
				_clause = CLAUSE_TYPE.COLUMNS;
				modified |= VisitColumnList(statement);
				modified |= VisitAll(statement.GetColumns());
				SqlConditionNode criteria = statement.GetCriteria();
				if (criteria != null)
				{
					_clause = CLAUSE_TYPE.CRITERIA;
					SqlConditionNode visited = Visit(criteria);
					if (visited != criteria)
					{
						statement.SetCriteria(visited);
						modified = true;
					}
				}
				SqlSelectStatement select = statement as SqlSelectStatement;
				if (select != null)
				{
					_clause = CLAUSE_TYPE.GROUPBY;
					SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
					for (int i = 0; groupBy != null && i < groupBy.Count; i++)
					{
						SqlExpression e = Visit(groupBy[i]);
						if (e != groupBy[i])
						{
							Replace(groupBy, ref i, e);
							modified = true;
						}
					}
					if (select.GetHavingClause() != null)
					{
						_clause = CLAUSE_TYPE.HAVING;
						SqlConditionNode having = Visit(select.GetHavingClause());
						if (having != select.GetHavingClause())
						{
							select.SetHavingClause(having);
							modified = true;
						}
					}
					_clause = CLAUSE_TYPE.ORDERBY;
					SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
					for (int i = 0; orderBy != null && i < orderBy.Count; i++)
					{
						SqlOrderSpec spec = Visit(orderBy[i]);
						if (spec != orderBy[i])
						{
							Replace(orderBy, ref i, spec);
							modified = true;
						}
					}
				}
			}
			finally
			{
				if (outerStatement != null) _statuses.Pop();
				_statement = outerStatement;
				_clause = outerClause;
			}
			return modified;
		}

		private bool VisitAll(SqlCollection<SqlColumn> columns)
		{
			bool modified = false;
			for (int i = 0; columns != null && i < columns.Count; i++)
			{
				SqlColumn c = Visit(columns[i]);
				if (c != columns[i])
				{
					Replace(columns, ref i, c);
					modified = true;
				}
			}
			return modified;
		}

		/// <summary>Puts item at index, or removes the place when item is null (index then stays on the next one).</summary>
		private static void Replace<T>(SqlCollection<T> items, ref int index, T item) where T : class
		{
			if (item == null)
			{
				items.RemoveAt(index--);
			}
			else
			{
				items[index] = item;
			}
		}

		protected virtual SqlTable Visit(SqlTable table)
		{
			if (table.IsNestedQueryTable() && table.GetQuery() != null)
			{
				Modify(table.GetQuery());
			}
			if (table.HasJoin())
			{
				SqlJoin join = Visit(table.GetJoin());
				if (join != table.GetJoin())
				{
					table.SetJoin(join);
				}
			}
			return table;
		}

		protected virtual SqlJoin Visit(SqlJoin join)
		{
			SqlTable table = Visit(join.GetTable());
			SqlConditionNode condition = join.GetCondition() == null ? null : Visit(join.GetCondition());
			if (table != join.GetTable() || condition != join.GetCondition())
			{
				return new SqlJoin(join.GetJoinType(), table, condition);
			}
			return join;
		}

		protected virtual SqlColumn Visit(SqlColumn column)
		{
			SqlSubQueryExpression sub = column.GetExpr() as SqlSubQueryExpression;
			if (sub != null)
			{
				Modify(sub.GetQuery());
			}
			return column;
		}

		protected virtual SqlExpression Visit(SqlExpression expression)
		{
			if (expression is SqlColumn)
			{
				return Visit((SqlColumn)expression);
			}
			if (expression is SqlConditionNode)
			{
				return Visit((SqlConditionNode)expression);
			}
			if (expression is SqlSubQueryExpression)
			{
				Modify(((SqlSubQueryExpression)expression).GetQuery());
			}
			return expression;
		}

		protected virtual SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCondition)
			{
				SqlCondition c = (SqlCondition)node;
				SqlConditionNode left = Visit(c.GetLeft());
				SqlConditionNode right = Visit(c.GetRight());
				if (left == null || right == null)
				{
					return left ?? right;
				}
				return left != c.GetLeft() || right != c.GetRight() ? new SqlCondition(left, c.GetLogicOp(), right) : node;
			}
			if (node is SqlConditionNot)
			{
				SqlConditionNode inner = Visit(((SqlConditionNot)node).GetCondition());
				if (inner == null)
				{
					return null;
				}
				return inner != ((SqlConditionNot)node).GetCondition() ? new SqlConditionNot(inner) : node;
			}
			if (node is SqlCriteria)
			{
				SqlCriteria c = (SqlCriteria)node;
				SqlExpression left = c.GetLeft() == null ? null : Visit(c.GetLeft());
				if (c.GetValues() != null)
				{
					SqlCollection<SqlExpression> values = c.GetValues();
					bool changed = left != c.GetLeft();
					SqlCollection<SqlExpression> visited = new SqlCollection<SqlExpression>();
					foreach (SqlExpression v in values)
					{
						SqlExpression e = Visit(v);
						changed |= e != v;
						visited.Add(e);
					}
					return changed ? new SqlCriteria(left, c.GetOperator(), visited) : node;
				}
				SqlExpression right = c.GetRight() == null ? null : Visit(c.GetRight());
				return left != c.GetLeft() || right != c.GetRight() ? new SqlCriteria(left, c.GetOperator(), right) : node;
			}
			if (node is SqlConditionExists)
			{
				Modify(((SqlConditionExists)node).GetSubQuery());
				return node;
			}
			if (node is SqlConditionInSelect)
			{
				SqlConditionInSelect c = (SqlConditionInSelect)node;
				Modify(c.GetRightQuery());
				SqlExpression left = Visit(c.GetLeft());
				return left != c.GetLeft() ? new SqlConditionInSelect(left, c.GetRightQuery(), c.IsAll(), c.GetOperator()) : node;
			}
			return node;
		}

		protected virtual SqlOrderSpec Visit(SqlOrderSpec spec)
		{
			SqlExpression e = Visit(spec.GetExpr());
			if (e == null)
			{
				return null;
			}
			return e != spec.GetExpr() ? new SqlOrderSpec(e, spec.GetOrder()) : spec;
		}

		protected virtual SqlColumnDefinition Visit(SqlColumnDefinition definition)
		{
			return definition;
		}
	}
}
