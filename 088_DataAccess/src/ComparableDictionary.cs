/*
 * Dictionary whose keys are compared through their own CompareRows against a shared query context,
 * and which exposes its keys and values as collections.
 */
namespace DataAccess
{
	using System.Collections.Generic;

	internal class ComparableDictionary<TKey, TValue> : GroupedDictionary<TKey, TValue>, JoinMatchIndex<TKey, TValue>
	where TKey : IValueSink
	{
		public ComparableDictionary(IQueryContext context) : base(new ComparableDictionary<TKey, TValue>.KeyComparer(context))
		{
		}

		public ICollection<TKey> GetKeys()
		{
			return base.Keys;
		}

		public ICollection<TValue> GetValues()
		{
			return base.Values;
		}

		public sealed class KeyComparer : IComparer<TKey>
		{
			private IQueryContext context;

			public KeyComparer(IQueryContext context) : base()
			{
				this.context = context;
			}

			/// <summary>
			/// A null key sorts before any non-null key and equals another null key; a non-null key
			/// decides the order itself through CompareRows.
			/// </summary>
			public int Compare(TKey a, TKey b)
			{
				if (a != null)
				{
					return a.CompareRows(b, this.context);
				}
				if (b != null)
				{
					return -2147483647;
				}
				return 0;
			}
		}
	}
}
