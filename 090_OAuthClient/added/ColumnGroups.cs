using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>Values by key in the order of the given comparer (the SSO settings, the columns grouped by table).</summary>
	internal sealed class ColumnGroups<TKey, TValue> : SortedDictionary<TKey, TValue>
	{
		public ColumnGroups(IComparer<TKey> comparer) : base(comparer)
		{
		}

		/// <summary>The value of a key; the default value when the key is absent.</summary>
		public TValue bs(TKey key)
		{
			TValue value;
			return this.TryGetValue(key, out value) ? value : default(TValue);
		}

		/// <summary>Sets the value of a key.</summary>
		public void nL(TKey key, TValue value)
		{
			this[key] = value;
		}
	}
}
