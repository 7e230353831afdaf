/*
 * Keeps a stack of layers of NamespaceEntry items for nested scopes and looks keys up from the
 * innermost layer outward. Layers are created lazily: BeginScope only counts a pending scope, and
 * a list is added when the first item arrives, so scopes that never receive an item add no layer.
 * GetCurrentList returns the list items are going into, or null.
 */
using System;
using System.Collections.Generic;
namespace SqlFunctions
{
	internal sealed class LayeredList
	{
		private List<NamespaceEntry> currentList;
		private int pendingScopes;
		private List<List<NamespaceEntry>> layers = new List<List<NamespaceEntry>>();
		public LayeredList()
		{
		}
		public List<NamespaceEntry> GetCurrentList()
		{
			return currentList;
		}
		public void ResetAll()
		{
			layers.Clear();
			currentList = null;
			pendingScopes = 0;
		}
		public void AddItem(NamespaceEntry item)
		{
			if (currentList == null)
			{
				// For several pending scopes, each but the last gets a null placeholder so one
				// layer per scope remains; after two BeginScope calls the first AddItem adds one
				// null and then the new list.
				if (pendingScopes > 0)
				{
					for (int i = 0; i < pendingScopes - 1; i++)
					{
						layers.Add(null);
					}
					pendingScopes = 0;
				}
				currentList = new List<NamespaceEntry>();
				layers.Add(currentList);
			}
			currentList.Add(item);
		}
		public void BeginScope()
		{
			currentList = null;
			pendingScopes++;
		}
		public void EndScope()
		{
			bool scopeWasEmpty = false;
			// A pending scope never got a layer, so closing it removes nothing; only closing the
			// last pending one falls through to point currentList at the top layer again. Without
			// pending scopes the top layer is popped.
			if (pendingScopes > 0)
			{
				pendingScopes--;
				if (pendingScopes != 0)
				{
					return;
				}
				scopeWasEmpty = true;
			}
			int count = layers.Count;
			if (!scopeWasEmpty && count > 0)
			{
				count--;
				layers.RemoveAt(count);
			}
			currentList = count > 0 ? layers[count - 1] : null;
		}
		public NamespaceEntry FindByKey(string key)
		{
			if (key == null)
			{
				key = "";
			}
			// Searches the newest layer first and skips null placeholders, so an inner entry hides
			// an outer one with the same key; a null key is matched as an empty string.
			for (int i = layers.Count - 1; i >= 0; i--)
			{
				List<NamespaceEntry> layer = layers[i];
				if (layer != null)
				{
					for (int j = 0; j < layer.Count; j++)
					{
						NamespaceEntry entry = layer[j];
						if (key.Equals(entry.GetKey()))
						{
							return entry;
						}
					}
				}
			}
			return null;
		}
	}
}
