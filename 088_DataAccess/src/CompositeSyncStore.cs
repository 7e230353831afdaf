/*
 * Chains two stores so that reads, writes and removals try the primary store first and turn to the
 * fallback only when the primary reports failure or gives empty text; Run and Attach reach both
 * stores, primary first.
 */
using System.Collections.Generic;
using System.Linq;

namespace DataAccess
{
	internal sealed class CompositeSyncStore : SyncStore
	{
		private SyncStore primary;

		private SyncStore fallback;

		public CompositeSyncStore(SyncStore first, SyncStore second)
		{
			primary = first;
			fallback = second;
		}

		public override void Run()
		{
			primary.Run();
			fallback.Run();
		}

		public override bool Contains(string name)
		{
			return primary.Contains(name) || fallback.Contains(name);
		}

		public override List<string> GetNames()
		{
			// Union keeps the primary's names first and drops exact duplicates only, so names
			// differing by case both appear.
			return primary.GetNames().Union(fallback.GetNames()).ToList();
		}

		public override bool Remove(string name)
		{
			// A name held by both stores is removed only from the primary, and the call still
			// returns true.
			if (!primary.Remove(name))
			{
				return fallback.Remove(name);
			}
			return true;
		}

		public override bool TryGetValue(string name, out object value)
		{
			if (!primary.TryGetValue(name, out value))
			{
				return fallback.TryGetValue(name, out value);
			}
			return true;
		}

		public override bool TrySetValue(string name, object value)
		{
			if (!primary.TrySetValue(name, value))
			{
				return fallback.TrySetValue(name, value);
			}
			return true;
		}

		public override string GetValue(string name)
		{
			string text = primary.GetValue(name);
			if (StringUtil.IsNullOrEmpty(text))
			{
				text = fallback.GetValue(name);
			}
			return text;
		}

		public override void Attach(ColumnIndex index)
		{
			primary.Attach(index);
			fallback.Attach(index);
		}
	}
}
