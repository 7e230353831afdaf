/*
 * Expression node for an ORDER BY, grouping or OVER window clause. The constructor copies the
 * order specs and passes every order and partition expression to SetValue. A ValueList created in
 * ReplaceArgument holds the argument nodes, and Bind turns each spec's direction and null
 * placement into numeric weights before binding that list to the query context. Evaluation,
 * children, operands and column info all go to that list. RemoveOrderSpec and ReplaceArgument use
 * an orderLookup, supplied by SetOrderLookup, that maps argument nodes to their order specs.
 */
namespace DataAccess
{
	using EvdeFen.Sql;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	internal sealed class OrderByClause : FormulaColumnBase2, CompositeNode, BoundaryEvaluator, IValueStore, IRowItem
	{
		/// <summary>
		/// Created on the first ReplaceArgument call; the members that use it without a null check
		/// depend on that call having happened.
		/// </summary>
		private ValueList values;

		/// <summary>
		/// True only when a non-null, non-empty partition list was given.
		/// </summary>
		private bool hasPartition;

		/// <summary>
		/// Null when no order specs were given or when the last one has been removed;
		/// IsPartOfOrderBy tests exactly this.
		/// </summary>
		private SqlCollection<SqlOrderSpec> orderSpecs;

		private KeyValueMap<BoundaryEvaluator, SqlOrderSpec> orderLookup;

		/// <summary>
		/// The base name follows from two facts. No parent and no partition gives "ORDER BY", no
		/// parent with a partition gives "GROUP", a parent without a partition gives "OVER(ORDER
		/// BY)", and a parent with a partition gives "OVER(PARTITION BY)". Only a null check is
		/// made here, so an empty partition list still selects a partition name but leaves
		/// hasPartition false.
		/// </summary>
		public OrderByClause(SqlCollection<SqlExpression> partitionBy, SqlCollection<SqlOrderSpec> orderSpecs, BoundaryEvaluator parent) : base((parent == null ? (partitionBy == null ? "ORDER BY" : "GROUP") : (partitionBy == null ? "OVER(ORDER BY)" : "OVER(PARTITION BY)")), parent)
		{
			this.hasPartition = (partitionBy == null ? false : partitionBy.Size() > 0);
			// The specs are copied into a new collection, so later removals leave the caller's
			// collection alone.
			if (orderSpecs != null && orderSpecs.Size() > 0)
			{
				this.orderSpecs = new SqlCollection<SqlOrderSpec>();
				using (IEnumerator<SqlOrderSpec> enumerator = orderSpecs.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						SqlOrderSpec current = enumerator.Current;
						this.orderSpecs.Add(current);
					}
				}
			}
			if (this.IsPartOfOrderBy())
			{
				using (IEnumerator<SqlOrderSpec> specEnumerator = this.orderSpecs.GetEnumerator())
				{
					while (specEnumerator.MoveNext())
					{
						this.SetValue(specEnumerator.Current);
					}
				}
			}
			if (this.hasPartition)
			{
				using (IEnumerator<SqlExpression> partitionEnumerator = partitionBy.GetEnumerator())
				{
					while (partitionEnumerator.MoveNext())
					{
						this.SetValue(partitionEnumerator.Current);
					}
				}
			}
		}

		public SqlCollection<SqlOrderSpec> GetOrderSpecs()
		{
			return this.orderSpecs;
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		public override ItemList2<CompositeNode> GetChildren()
		{
			return this.values.GetChildren();
		}

		protected override ColumnInfo CreateColumnInfo(int index, int count)
		{
			return this.values.GetColumnInfo(index, count);
		}

		protected override IRowItem ComputeValue(IRowList row)
		{
			return this.values.EvaluateAll(row);
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		public override void ReplaceArgument(CompositeNode oldNode, CompositeNode newNode)
		{
			if (this.values == null)
			{
				// The list is built from hasPartition and the function name, so both must be set
				// before the first replacement; the constructor sets them before any SetValue
				// call.
				this.values = ValueList.CreateRowCursor(this.hasPartition, this.GetFunctionName(), this, null, null);
			}
			this.values.ReplaceChild(oldNode, newNode);
			// Runs only when the replaced node is registered in orderLookup. newNode is cast to
			// BoundaryEvaluator here, so a node of another type throws InvalidCastException.
			if (oldNode != null && this.orderLookup != null && this.orderLookup.ContainsKey(oldNode))
			{
				SqlOrderSpec item = this.orderLookup.J(oldNode);
				this.orderLookup.k(oldNode);
				this.orderLookup.x((BoundaryEvaluator)newNode, item);
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		public override void Bind(IQueryContext context)
		{
			// Weights are set only for order-by clauses. A direction is -1 for DESC and 1
			// otherwise. The null weight is 1 for NULLS FIRST and -1 otherwise, then multiplied by
			// the direction. DESC NULLS FIRST gives -1 and -1, ASC NULLS FIRST gives 1 and 1, and
			// DESC NULLS LAST gives -1 and 1.
			if (this.IsPartOfOrderBy())
			{
				int[] directions = new int[this.orderSpecs.Size()];
				int[] nullOrders = new int[this.orderSpecs.Size()];
				int index = 0;
				using (IEnumerator<SqlOrderSpec> enumerator = this.orderSpecs.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						SqlOrderSpec current = enumerator.Current;
						directions[index] = (current.GetOrder().Equals(SortOrder.Desc) ? -1 : 1);
						nullOrders[index] = (current.IsNullsFirst() ? 1 : -1);
						nullOrders[index] *= directions[index];
						index++;
					}
				}
				this.values.SetWeights(directions, nullOrders);
			}
			this.values.BindContext(context);
		}

		public override IRowItem Evaluate2(IRowList row)
		{
			return this.values.EvaluateEach(row);
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		public override bool HasArguments()
		{
			return this.values.IsConstant();
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		public override bool IsGroupKey()
		{
			// True when the parent is a group key or this clause has a non-empty partition; a
			// clause with no parent and no partition is not a group key.
			if ((this.GetParent() == null || !this.GetParent().IsGroupKey()) && !this.hasPartition)
			{
				return false;
			}
			return true;
		}

		public override bool IsPartOfOrderBy()
		{
			return this.orderSpecs != null;
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		public override bool IsSortable()
		{
			// True when the parent is sortable or the value list reports special items; a missing
			// list counts as having none.
			if ((this.GetParent() == null || !this.GetParent().IsSortable()) && (this.values == null || !this.values.HasSpecialItems()))
			{
				return false;
			}
			return true;
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		public override bool HasWindowSpec()
		{
			// Follows the same pattern: the parent is checked first, then the list's IsFinal, and
			// a missing list counts as false.
			if ((this.GetParent() == null || !this.GetParent().HasWindowSpec()) && (this.values == null || !this.values.IsFinal()))
			{
				return false;
			}
			return true;
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		public override void ApplySortSpec(JoinResultSet resultSet)
		{
			if (this.values != null)
			{
				this.values.ApplyPlan(resultSet);
			}
		}

		public override string GetAlias2()
		{
			return null;
		}

		public override string GetExpressionText()
		{
			return null;
		}

		/// <summary>
		/// Returns int.MaxValue rather than a real position; GetRowSlot does the same.
		/// </summary>
		public override int GetColumnPosition()
		{
			return 2147483647;
		}

		public override int GetRowSlot()
		{
			return 2147483647;
		}

		/// <summary>
		/// Moves to index 0 the first argument that is the given node or one of its ancestors, then
		/// stops. Nothing happens if the list is absent or nothing matches.
		/// </summary>
		internal void MoveToFront(CompositeNode node)
		{
			if (this.values == null)
			{
				return;
			}
			for (int i = 0; i < this.values.tG(); i++)
			{
				IRowItem item = this.values.yG(i);
				// The walk stops at the first node that has no parent, so that topmost node is
				// never compared, and a node without a parent matches nothing.
				for (BoundaryEvaluator j = node; j.GetParent() != null; j = j.GetParent())
				{
					if (item == j)
					{
						IRowItem moved = this.values.yG(i);
						this.values.RemoveAt(i);
						this.values.l(0, moved);
						return;
					}
				}
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="This method was newly introduced into the existing architecture")]
		public override BoundaryEvaluator[] GetOperands()
		{
			return this.values.GetSources();
		}

		/// <summary>
		/// Does nothing unless this is an order-by clause whose lookup knows the node. Removing the
		/// last spec sets orderSpecs to null, after which IsPartOfOrderBy is false and Bind sets no
		/// weights.
		/// </summary>
		public void RemoveOrderSpec(CompositeNode node)
		{
			if (!this.IsPartOfOrderBy() || this.orderLookup == null)
			{
				return;
			}
			if (!this.orderLookup.ContainsKey(node))
			{
				return;
			}
			SqlOrderSpec item = this.orderLookup.J(node);
			this.values.Remove(node);
			this.orderSpecs.Remove(item);
			if (this.orderSpecs.Size() == 0)
			{
				this.orderSpecs = null;
			}
			base.UnregisterReference(item);
		}

		/// <summary>
		/// The lookup is kept as given, not copied.
		/// </summary>
		public void SetOrderLookup(KeyValueMap<BoundaryEvaluator, SqlOrderSpec> lookup)
		{
			this.orderLookup = lookup;
		}
	}
}
