/*
 * An expression node for a GROUP or ORDER BY clause whose child terms live in an expression group
 * that is built on first use. ReplaceTerm must run before any member that reads the group, because
 * it creates the group on its first call and keeps the node-to-order-spec lookup in step. Visit
 * passes sort directions and null placement to the group before visiting it. RemoveOrder drops an
 * ordering term from the group, the spec list and the attached specs together.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SortGroupClause : ExpressionNode, ChildNode, ICondition, IAliasable, IComparableValue
	{
		private ExpressionGroup group;

		private bool hasGroupBy;

		private SqlCollection<SqlOrderSpec> orderSpecs;

		private TypedHashtable<ICondition, SqlOrderSpec> orderLookup;

		public SortGroupClause(SqlCollection<SqlExpression> groupBy, SqlCollection<SqlOrderSpec> orderBy)
			: base(groupBy == null ? "ORDER BY" : "GROUP", null)
		{
			// An empty GROUP BY list counts as no grouping.
			hasGroupBy = groupBy != null && groupBy.Size() > 0;
			if (orderBy != null && orderBy.Size() > 0)
			{
				orderSpecs = new SqlCollection<SqlOrderSpec>();
				foreach (SqlOrderSpec spec in orderBy)
				{
					orderSpecs.Add(spec);
				}
			}
			// When specs were copied, each one is attached to this node, as are the GROUP BY
			// expressions below.
			if (IsWindowed())
			{
				foreach (SqlOrderSpec spec in orderSpecs)
				{
					AddAttached(spec);
				}
			}
			if (!hasGroupBy)
			{
				return;
			}
			foreach (SqlExpression expression in groupBy)
			{
				AddAttached(expression);
			}
		}

		public SqlCollection<SqlOrderSpec> OrderSpecs()
		{
			return orderSpecs;
		}

		public override ItemList<ChildNode> GetTerms()
		{
			return group.GetChildren();
		}

		protected override ColumnInfo BuildColumnInfo(int row, int column)
		{
			return group.GetColumnInfo(row, column);
		}

		protected override IComparableValue ResolveType(IRow row)
		{
			return group.Resolve(row);
		}

		public override void ReplaceTerm(ChildNode oldNode, ChildNode newNode)
		{
			if (group == null)
			{
				group = ExpressionGroup.Create(hasGroupBy, GetSourceName(), this, null, null);
			}
			group.Replace(oldNode, newNode);
			// The order spec is re-keyed to the replacement node so that later RemoveOrder calls
			// still find it.
			if (oldNode != null && orderLookup != null && orderLookup.ContainsKey(oldNode))
			{
				SqlOrderSpec spec = orderLookup.Get(oldNode);
				orderLookup.Take(oldNode);
				orderLookup.Put(newNode, spec);
			}
		}

		public override void Visit(IQueryContext context)
		{
			if (IsWindowed() && orderSpecs != null)
			{
				int[] array = new int[orderSpecs.Size()];
				int[] array2 = new int[orderSpecs.Size()];
				int num = 0;
				foreach (SqlOrderSpec spec in orderSpecs)
				{
					// Any order other than Desc counts as ascending. Specs [a DESC NULLS FIRST, b
					// ASC] give directions {-1, 1} and null placement {1, -1}.
					array[num] = ((!spec.GetOrder().Equals(SortOrder.Desc)) ? 1 : (-1));
					array2[num++] = (spec.IsNullsFirst() ? 1 : (-1));
				}
				group.SetCounts(array, array2);
			}
			group.Accept(context);
		}

		public override IComparableValue ResolveTypeWith(IRow row)
		{
			return group.EvaluateChildren(row);
		}

		public override bool IsConstant()
		{
			return group.IsConstant();
		}

		public override bool IsOuterJoined()
		{
			return GetParent() != null && GetParent().IsOuterJoined() || hasGroupBy;
		}

		public override bool IsWindowed()
		{
			return GetParent() != null && GetParent().IsWindowed() || orderSpecs != null;
		}

		public override bool IsDeterministic()
		{
			// The result is true when the parent is deterministic or the group reports itself
			// repeated.
			return GetParent() != null && GetParent().IsDeterministic() || group != null && group.IsRepeated();
		}

		public override void ApplyHint(IHint hint)
		{
			if (group != null)
			{
				group.BindHandle(hint);
			}
		}

		public override string GetDisplayName()
		{
			return null;
		}

		public override string GetColumnAlias()
		{
			return null;
		}

		/// <summary>
		/// Both report the largest int whatever the clause holds.
		/// </summary>
		public override int GetArity()
		{
			return int.MaxValue;
		}

		public override int GetDepth()
		{
			return int.MaxValue;
		}

		internal void MoveToFront(ChildNode targetNode)
		{
			if (group == null)
			{
				return;
			}
			// For each group item, walks from the target up through its ancestors and compares
			// each one with the item by reference. The first match moves to index 0. The topmost
			// ancestor, which has no parent, is never compared.
			for (int i = 0; i < group.GetCount(); i++)
			{
				IComparableValue item = group.GetItem(i);
				for (ICondition node = targetNode; node.GetParent() != null; node = node.GetParent())
				{
					if ((object)item == (object)node)
					{
						IComparableValue moved = group.GetItem(i);
						group.RemoveAt(i);
						group.Insert(0, moved);
						return;
					}
				}
			}
		}

		public override ICondition[] GetChildren()
		{
			return group.GetNodes();
		}

		public void RemoveOrder(ChildNode column)
		{
			if (!IsWindowed() || orderLookup == null)
			{
				return;
			}
			if (!orderLookup.ContainsKey(column))
			{
				return;
			}
			SqlOrderSpec spec = orderLookup.Get(column);
			group.Remove(column);
			orderSpecs.Remove(spec);
			// With no specs left, IsWindowed falls back to the parent's answer alone.
			if (orderSpecs.Size() == 0)
			{
				orderSpecs = null;
			}
			base.RemoveAttached(spec);
		}

		public void SetOrderLookup(TypedHashtable<ICondition, SqlOrderSpec> lookup)
		{
			orderLookup = lookup;
		}
	}
}
