namespace DataAccess
{
	/// <summary>
	/// The registry of running cache and replicate statements, held by no part of 088: following its readable twin
	/// 087's ConnectionRegistry, which its callers use at the same places under readable names: CacheStatementExecutor and
	/// ReplicateCommand take an id for their executor (GetOrRegisterId: 088's CreateName and f(executor, time)) and enable it
	/// (SetEnabled(id, true): Register, Y), KillStatement disables it (SetEnabled(id, false): StatementR's CancelQuery), the
	/// bulk transfer asks whether it still runs (IsEnabled: f(id)) and adds the bytes sent (AddUsage: g), and the executors
	/// remove it at the end (Remove: Drop, V). An executor keeps one id; an unknown or null id reads as disabled.
	/// </summary>
	internal static partial class TempTableManager
	{
		private static readonly System.Collections.Generic.Dictionary<string, Entry> entries = new System.Collections.Generic.Dictionary<string, Entry>();

		private sealed class Entry
		{
			public readonly string Id = System.Guid.NewGuid().ToString();
			public readonly QueryExecutor Owner;
			public readonly DateTimeValue Started;
			public bool IsEnabled;
			public long TotalBytes;

			public Entry(QueryExecutor owner, DateTimeValue started) { Owner = owner; Started = started; }
		}

		public static string CreateName(QueryExecutor executor, DateTimeValue started)
		{
			lock (entries)
			{
				foreach (Entry entry in entries.Values)
				{
					if (object.ReferenceEquals(entry.Owner, executor))
					{
						return entry.Id;
					}
				}
				Entry created = new Entry(executor, started);
				entries[created.Id] = created;
				return created.Id;
			}
		}

		public static string f(QueryExecutor executor, DateTimeValue started) { return CreateName(executor, started); }

		public static void Register(string id, bool enabled)
		{
			if (id == null)
			{
				return;
			}
			lock (entries)
			{
				if (entries.TryGetValue(id, out Entry entry))
				{
					entry.IsEnabled = enabled;
				}
			}
		}

		public static void Y(string id, bool enabled) { Register(id, enabled); }

		public static void CancelQuery(string id, bool enabled) { Register(id, enabled); }

		public static bool f(string id)
		{
			if (id == null)
			{
				return false;
			}
			lock (entries)
			{
				return entries.TryGetValue(id, out Entry entry) && entry.IsEnabled;
			}
		}

		public static void g(string id, long bytes)
		{
			if (id == null)
			{
				return;
			}
			lock (entries)
			{
				if (entries.TryGetValue(id, out Entry entry))
				{
					entry.TotalBytes += bytes;
				}
			}
		}

		public static void Drop(string id)
		{
			if (id == null)
			{
				return;
			}
			lock (entries)
			{
				entries.Remove(id);
			}
		}

		public static void V(string id) { Drop(id); }
	}
}
