/*
 * Maps column keys to column items and accepts null keys. A null key is replaced by one shared
 * sentinel key, so inserts and lookups with null act like an ordinary key.
 */
namespace DataAccess
{
	using EvdeFen.Sql;

	internal class ExpressionMap : ComparableDictionary<ColumnKey, ColumnItem>, JoinResultSet, JoinMatchIndex<ColumnKey, ColumnItem>
	{
		private static RowCursor PseudoNull;

		public ExpressionMap(IQueryContext context) : base(context)
		{
		}

		/// <summary>
		/// Keeps the first item stored for a key; later adds for an equal key are ignored.
		/// </summary>
		public void AddIfAbsent(ColumnKey key, ColumnItem item)
		{
			if (key == null)
			{
				key = ExpressionMap.PseudoNull;
			}
			if (!base.ContainsKey(key))
			{
				base.Add(key, item);
			}
		}

		public ColumnItem GetValueOrNull(ColumnKey key)
		{
			if (key == null)
			{
				key = ExpressionMap.PseudoNull;
			}
			if (base.ContainsKey(key))
			{
				return base.yj(key);
			}
			// A missing key gives null rather than an exception.
			return null;
		}

		public void RemoveKeys(ItemList2<ColumnKey> keys)
		{
			// A null list clears the whole map rather than removing nothing.
			if (keys == null)
			{
				this.Clear();
				return;
			}
			ItemEnumerator<ColumnKey> enumerator = keys.i();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnKey current = enumerator.Current;
					this.Remove(current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}

		public bool IsEmpty()
		{
			return base.Count == 0;
		}

		static ExpressionMap()
		{
			ExpressionMap.PseudoNull = new ExpressionMap.PseudoNullNode();
		}

		/// <summary>
		/// Sentinel that stands in for a null key; it reports a hash code of 0.
		/// </summary>
		private sealed class PseudoNullNode : RowCursor
		{
			public PseudoNullNode() : base("pseudonull", null)
			{
			}

			public override int GetHashCode()
			{
				return 0;
			}
		}
	}
}
