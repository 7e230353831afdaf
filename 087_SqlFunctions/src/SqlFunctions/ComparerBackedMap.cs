/*
 * A sorted table whose keys are ordered by each key's own CompareRow under the query settings,
 * with its keys and values exposed through the row-index interface.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
	internal partial class ComparerBackedMap<TKey, TValue> : FunctionTable<TKey, TValue>, IRowIndex<TKey, TValue> where TKey : RowKey
	{
		public sealed class KeyComparer : IComparer<TKey>
		{
			private IQuerySettings settings;

			public KeyComparer(IQuerySettings settings)
			{
				this.settings = settings;
			}

			public int Compare(TKey x, TKey y)
			{
				// A non-null left key decides the order itself, even against a null right key. A
				// null left key sorts before any non-null key and equals another null.
				if (x != null)
				{
					return x.CompareRow(y, settings);
				}
				if (y != null)
				{
					return -int.MaxValue;
				}
				return 0;
			}
		}

		public ComparerBackedMap(IQuerySettings settings)
			: base(new KeyComparer(settings))
		{
		}

		public ICollection<TKey> GetKeys()
		{
			return Keys;
		}

		public ICollection<TValue> GetValues()
		{
			return Values;
		}
	}
}
