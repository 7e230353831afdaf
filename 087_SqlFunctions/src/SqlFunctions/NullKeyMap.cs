/*
 * A keyed store of pending rows in which a null key is swapped for one shared placeholder group,
 * so null can be stored and looked up like any other key. Entries are added only when absent, and
 * removal takes either a list of keys or, when given null, clears everything.
 */
namespace SqlFunctions
{
	internal class NullKeyMap : ComparerBackedMap<IValueChain, IPendingRow>, IHint, IRowIndex<IValueChain, IPendingRow>
	{
		private static ExpandableGroup nullKey = new NullKey();

		public NullKeyMap(IQuerySettings settings)
			: base(settings)
		{
		}

		public void AddIfAbsent(IValueChain key, IPendingRow value)
		{
			if (key == null)
			{
				key = nullKey;
			}
			// The first value stored under a key wins; later values for an equal key are dropped.
			if (!ContainsKey(key))
			{
				Add(key, value);
			}
		}

		public IPendingRow GetValue(IValueChain key)
		{
			if (key == null)
			{
				key = nullKey;
			}
			return Lookup(key);
		}

		public void RemoveKeys(ItemList<IValueChain> keys)
		{
			if (keys == null)
			{
				Clear();
				return;
			}
			using (ItemEnumerator2<IValueChain> enumerator = keys.GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IValueChain current = enumerator.Current;
					Remove(current);
				}
			}
		}

		public bool IsEmpty()
		{
			return base.Count == 0;
		}

		private sealed class NullKey : ExpandableGroup
		{
			public NullKey()
				: base("pseudonull", null)
			{
			}

			public override int GetHashCode()
			{
				return 0;
			}
		}
	}
}
