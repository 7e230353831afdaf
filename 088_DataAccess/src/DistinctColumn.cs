using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
	/**
	 * Handling DISTINCT predicates.
	 */
	internal class DistinctColumn : SourceWrapperBase
	{
		/// <summary>
		/// Seen values are kept per grouping key, indexed by the key list's row count; the inner
		/// dictionary is used as a set.
		/// </summary>
		private IDictionary<int, IDictionary<object, object>> seenValues = new Dictionary<int, IDictionary<object, object>>();

		private static IRowItem NullValue = ConstantOperand.Null;

		// single frame for NULL values
		private static IRowList EmptyKey = new ExpressionList(0);

		/**
		 * Stores the <code>expression</code> to be made distinct.
		 *
		 * @param expression the <code>SqlFormulaColumn</code> expression.
		 * @param container the owning container.
		 */
		public DistinctColumn(SqlFormulaColumn expression, BoundaryEvaluator container) : base("DISTINCT", container)
		{
			this.SetValue(expression);
		}

		/**
		 * Rejects '*' as argument.
		 */
		public override void ReplaceArgument(CompositeNode context, CompositeNode column)
		{
			if (column != null && column is BoundarySpec && SqlNames.NamesEqual(((BoundarySpec)column).tF(), "*"))
			{
				throw new System.Exception("Incorrect syntax near '*': " + GetFunctionName());
			}

			base.ReplaceArgument(context, column);
		}

		/** Drops all remembered values. */
		public override void Bind(IQueryContext context)
		{
			base.Bind(context);
			// Seen values are cleared on each bind so a re-run starts with nothing remembered.
			foreach (object vd in this.seenValues.Values)
			{
				((IDictionary<object, object>)vd).Clear();
			}
		}

		/** Passes the slot on to the parent */
		public override void SetRowSlot(int context)
		{
			if (GetParent() != null)
			{
				GetParent().SetRowSlot(context);
			}
		}

		/** Returns the value the first time it is seen for the current key, else NULL */
		protected override IRowItem MapReadRow(IRowItem sortKey)
		{
			// NULL is never remembered and is always passed through as NULL.
			if (sortKey == null || sortKey.IsNull())
			{
				return NullValue;
			}

			// remember current grouping key
			IRowList k = GetParent() != null && GetParent().IsDeterministic() ? ((IColumnFlags)GetParent()).Xv() : EmptyKey;

			if (!this.seenValues.ContainsKey(k.GetRowCount()))
			{
				this.seenValues.Add(k.GetRowCount(), new Dictionary<object, object>());
			}
			IDictionary<object, object> ch = this.seenValues[k.GetRowCount()];
			// A repeat gives NULL instead of the value, so each value is counted only once.
			if (ch.ContainsKey(sortKey.GetValue()))
			{
				return NullValue;
			}
			ch.Add(sortKey.GetValue(), NullValue);
			return sortKey;
		}

		/** Leaves the grand total as is */
		protected override IRowItem MapRow(IRowItem grand)
		{
			return grand;
		}
	}
}
