/*
 * Rewrites right outer joins in the FROM tables of select queries into left outer joins by
 * swapping the two sides. It recurses through both sides of unions and runs a NestedQueryVisitor
 * over each select first. Each table holding a RIGHT join is rebuilt into left-nested joins with
 * one join per level, and then each RIGHT join at those levels is swapped. The table list is
 * written back only when a table changed.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Modifies the right outer joins into left outer joins.
	/// </summary>
	internal sealed class RightJoinRewriter : ChainedNormalizer
	{
		public RightJoinRewriter(ChainedNormalizer link, IList<Exception> errors) : base(link, errors)
		{
		}

		public override void Apply(SqlStatement stmt, IDataMetadata dmd)
		{
			if (!(stmt is SqlQueryStatement))
			{
				return;
			}

			if (stmt is SqlSelectUnionStatement)
			{
				Apply(((SqlSelectUnionStatement) stmt).GetLeft(), dmd);
				Apply(((SqlSelectUnionStatement) stmt).GetRight(), dmd);
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement) stmt;
			NestedQueryVisitor checker = new NestedQueryVisitor(this, this.Errors, dmd);
			select.Accept(checker);

			SqlCollection<SqlTable> tables = select.GetTables();
			bool modified = false;
			for (int i = 0; i < tables.Size(); i++)
			{
				SqlTable table = tables.Get(i);
				if (ContainsRightOrFulLOuterJoins(table))
				{
					modified = true;
					// The chain must be nested first, because the swap only looks at a table's own
					// join and its nested join, not further along a flat chain.
					SqlTable newTable = TransformRightToLeftOuterJoin(ConvertFullToRightOuterJoin(table));
					tables.Set(i, newTable);
				}
			}
			if (modified)
			{
				select.SetTables(tables);
			}
		}

		/// <summary>
		/// Rebuilds a flat join chain as left-deep nesting, keeping each join's type, outer and
		/// each flags and condition. For A RIGHT JOIN B LEFT JOIN C, the first pass gives A RIGHT
		/// JOIN B. On the second pass curr already has a join, so it is wrapped as a nested join
		/// table and becomes (A RIGHT JOIN B) LEFT JOIN C.
		/// </summary>
		private static SqlTable ConvertFullToRightOuterJoin(SqlTable table)
		{
			if (table == null || table.GetJoin() == null)
			{
				return table;
			}

			SqlTable curr;
			if (table.IsNestedJoinTable())
			{
				curr = table.GetNestedJoin();
			} else if (table.IsNestedQueryTable())
			{
				curr = new SqlTable(table.GetQuery(), table.GetAlias());
			} else
			{
				curr = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias());
			}
			SqlJoin prev = table.GetJoin();
			do
			{
				SqlTable temp1 = prev.GetTable();
				// The joined table is copied with a null join so links of the old chain do not
				// carry into the new tree. The next link is read from temp1 instead.
				SqlTable temp2 = new SqlTable(temp1.GetCatalog(), temp1.GetSchema(), temp1.GetName(), temp1.GetAlias(), null, temp1.GetNestedJoin(), temp1.GetQuery(), temp1.GetTableValueFunction(), temp1.GetCrossApply(), temp1.GetPivot());
				if (curr.HasJoin())
				{
					curr = new SqlTable(null, curr);
				}
				curr = SqlRewriteHelpers.AddJoin(curr, temp2, prev.GetJoinType(), prev.HasOuter(), prev.IsEach(), prev.GetCondition());
				prev = temp1.GetJoin();
			} while (prev != null);
			return curr;
		}

		/// <summary>
		/// True when a RIGHT join sits on this table, further along its join chain, or inside a
		/// nested join.
		/// </summary>
		private static bool ContainsRightOrFulLOuterJoins(SqlTable table)
		{
			bool contains = false;

			if (table != null)
			{
				if (table.IsNestedJoinTable())
				{
					contains = ContainsRightOrFulLOuterJoins(table.GetNestedJoin());
				}
				if (!contains && table.HasJoin())
				{
					SqlJoin join = table.GetJoin();
					if (JoinType.RIGHT == join.GetJoinType())
					{
						contains = true;
					} else
					{
						contains = ContainsRightOrFulLOuterJoins(join.GetTable());
					}
				}
			}

			return contains;
		}

		/// <summary>
		/// Modifies right outer joins into left outer joins or recursively calls left table of the declared table.
		/// </summary>
		/// <param name="table"> the table to be modified. </param>
		/// <returns> modified statement if right outer join exists else simply returns the parameter. </returns>
		private static SqlTable TransformRightToLeftOuterJoin(SqlTable table)
		{
			if (table == null || (!table.HasJoin() && !table.IsNestedJoinTable()))
			{
				return table;
			}

			// Nested joins are rewritten first, so (A RIGHT JOIN B) LEFT JOIN C becomes (B LEFT
			// JOIN A) LEFT JOIN C, with the outer LEFT join kept.
			if (table.IsNestedJoinTable())
			{
				SqlTable oldJoin = table.GetNestedJoin();
				SqlTable newJoin = TransformRightToLeftOuterJoin(oldJoin);
				if (oldJoin != newJoin)
				{
					table = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), newJoin, table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
				}
			}

			if (table.GetJoin() != null)
			{
				SqlJoin join = table.GetJoin();
				if (JoinType.RIGHT == join.GetJoinType())
				{
					SqlTable joinTable = join.GetTable();
					if (joinTable.IsNestedJoinTable())
					{
						joinTable = TransformRightToLeftOuterJoin(joinTable);
					}

					// The former right side becomes the new left table, and the current table,
					// without its join, becomes the joined one. So X RIGHT JOIN Y turns into Y
					// LEFT JOIN X under the same condition.
					SqlTable temp = joinTable;
					if (table.IsNestedJoinTable())
					{
						SqlTable nestedJoin = table.GetNestedJoin();
						joinTable = new SqlTable(null, nestedJoin);
					} else if (table.IsNestedQueryTable())
					{
						joinTable = new SqlTable(table.GetQuery(), table.GetName(), table.GetAlias());
					} else if (table.IsFunctionValueTable())
					{
						joinTable = new SqlTable(table.GetTableValueFunction());
					} else
					{
						joinTable = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), null, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
					}

					join = new SqlJoin(JoinType.LEFT, joinTable, join.GetCondition(), join.IsEach(), join.HasOuter());
					// Only the new LEFT join is attached to temp, so this expects the right-hand
					// table to have no join of its own, as the chain rebuild leaves it.
					table = new SqlTable(temp.GetCatalog(), temp.GetSchema(), temp.GetName(), temp.GetAlias(), join, temp.GetNestedJoin(), temp.GetQuery(), temp.GetTableValueFunction(), temp.GetCrossApply(), temp.GetPivot());
				}
			}
			return table;
		}
	}
}
