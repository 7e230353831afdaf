using System;
using System.Collections.Specialized;

namespace OAuthClient
{
	/// <summary>
	/// Insertion-ordered map whose single operations lock the inner dictionary.
	/// </summary>
	internal sealed class OrderedMap
	{
		public OrderedMap()
		{
			this.dictionary = new OrderedDictionary();
		}

		public OrderedMap(OrderedDictionary dictionary)
		{
			this.dictionary = dictionary;
		}

		public bool ContainsKey(object key)
		{
			lock (this.dictionary)
			{
				return this.dictionary.Contains(key);
			}
		}

		public object GetValue(string key)
		{
			lock (this.dictionary)
			{
				return this.dictionary[key];
			}
		}

		public void AddEntry(object key, object value)
		{
			lock (this.dictionary)
			{
				this.dictionary.Add(key, value);
			}
		}

		public void RemoveKey(object key)
		{
			lock (this.dictionary)
			{
				this.dictionary.Remove(key);
			}
		}

		/// <summary>
		/// Enumerates a copy of the entries taken under the lock that these methods take, so
		/// callers that lock on the OrderedMap object itself still see a consistent set.
		/// </summary>
		public System.Collections.IDictionaryEnumerator GetEnumerator()
		{
			return this.Clone().dictionary.GetEnumerator();
		}

		/// <summary>
		/// Copies entries into a new map for copy-on-write swaps. The enumeration is locked.
		/// </summary>
		public OrderedMap Clone()
		{
			lock (this.dictionary)
			{
				OrderedDictionary orderedDictionary = new OrderedDictionary(this.dictionary.Count);
				System.Collections.IDictionaryEnumerator enumerator = this.dictionary.GetEnumerator();
				while (enumerator.MoveNext())
				{
					System.Collections.DictionaryEntry dictionaryEntry = (System.Collections.DictionaryEntry)enumerator.Current;
					orderedDictionary.Add(dictionaryEntry.Key, dictionaryEntry.Value);
				}
				return new OrderedMap(orderedDictionary);
			}
		}

		private OrderedDictionary dictionary;
	}
}
