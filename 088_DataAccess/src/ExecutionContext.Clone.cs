namespace DataAccess
{
	/// <summary>
	/// A child context of a script run (MirorelIterator.CloneContext; 087's RequestContext.CreateChildContext, which 087's
	/// MirorelIterator.CreateContext calls at the same place): jyc the payload read (087's inputStream), L the stream written
	/// (pY), O the cancel flag the child shares (087's isCancelled), N the items by name.
	/// </summary>
	internal partial class ExecutionContext
	{
		internal StreamWrapper jyc;

		internal bool O;

		internal StreamWrapper L { get { return this.writer; } set { this.writer = value; } }

		/// <summary>The items by name (MirorelIterator copies the shared ones to a child; 087's items table).</summary>
		internal ItemTable N { get { return new ItemTable(this.items); } }

		/// <summary>087's CreateChildContext: a context for the callback over the payloads, the meta item merged in, the objects copied.</summary>
		public ExecutionContext x(IResultApplier callback, StreamWrapper input, StreamWrapper output, DataItem meta)
		{
			if (callback == null)
			{
				throw new ProviderException("newCleanContext", "Callback can't be null.");
			}
			ExecutionContext child = new ExecutionContext(callback, null);
			child.jyc = input;
			child.writer = output;
			if (meta != null)
			{
				child.D().sd(meta, true);
			}
			foreach (System.Collections.DictionaryEntry entry in this.objects)
			{
				child.objects[entry.Key] = entry.Value;
			}
			return child;
		}

		/// <summary>The items of a context by name: T an item or null, Y an item put under a name.</summary>
		internal sealed class ItemTable
		{
			private readonly System.Collections.Generic.Dictionary<string, DataItem> items;

			public ItemTable(System.Collections.Generic.Dictionary<string, DataItem> items)
			{
				this.items = items;
			}

			public DataItem T(string name)
			{
				DataItem item;
				return this.items.TryGetValue(name, out item) ? item : null;
			}

			public void Y(string name, DataItem item)
			{
				this.items[name] = item;
			}
		}
	}

	internal partial class DataItem
	{
		/// <summary>Adds the values of another item (MirorelIterator gives each read item out through the output; 087's AttributeItem.CopyFrom): CopyFrom.</summary>
		public void U(DataItem source, bool flag) { CopyFrom(source, flag); }

		/// <summary>
		/// A new item of the same name and case with the values of the attributes matching a pattern, the parents' included
		/// (MirorelIterator's input from a sample row; 087's AttributeItem.SelectAttributes).
		/// </summary>
		public DataItem jr(string pattern, bool lookup)
		{
			DataItem result = new DataItem(this.name, new MirorelItem());
			result.Ia(l());
			ObjectList names = GetNames(pattern, lookup);
			for (int i = 0; i < names.Count; i++)
			{
				string key = (string)names[i];
				ObjectList values = GetList(key, lookup);
				if (values != null)
				{
					result.SetList(key, new ObjectList(values));
				}
			}
			return result;
		}
	}
}
