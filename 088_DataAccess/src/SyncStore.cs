/*
 * Declares the abstract contract every store fills in: a run step, name lookup and listing, value
 * reads and writes, removal and index attachment, plus a large set of settings fields. Create is
 * the factory that picks, from a mode string, either a two-store chain or a single store.
 */
using System;
using System.Collections.Generic;

namespace DataAccess
{
	internal abstract partial class SyncStore
	{
		/// <summary>
		/// Compares ordinally while ignoring case, so names differing only by case count as equal
		/// wherever subclasses use this comparer.
		/// </summary>
		protected StringComparer NameComparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Protected internal lets both subclasses and any code in the same assembly read and set
		/// these settings directly.
		/// </summary>
		protected internal string Title;
		protected internal string Description;
		protected internal bool IsActive;
		protected internal int Priority;
		protected internal string Owner;
		protected internal string Region;
		protected internal string Address;
		protected internal bool IsLocked;
		protected internal string Mode;
		protected internal int Retries;
		protected internal int Timeout;
		protected internal string Host;
		protected internal string Account;
		protected internal int Attempts;
		protected internal string Password;
		protected internal string Endpoint;
		protected internal string Scope;
		protected internal bool IsEnabled;
		protected internal bool IsVisible;
		protected internal string Culture;
		protected internal string Label;
		protected internal string Note;
		protected internal string Version;
		protected internal int Revision;
		protected internal string Category;
		protected internal int Weight;
		protected internal string Reference;
		protected internal string Route;
		protected internal string Checksum;
		protected internal string Signature;
		protected internal string Comment;
		protected internal string Tag;
		protected internal string Alias;
		protected internal string Locale;
		protected internal string Format;
		protected internal string Encoding;
		protected internal string Prefix;
		protected internal string Suffix;
		protected internal string Header;
		protected internal string Footer;
		protected internal bool IsDefault;
		protected internal string Template;
		protected internal int Limit;
		protected internal int Offset;
		protected internal int Batch;
		protected internal int Depth;
		protected internal int Interval;
		protected internal string Filter;
		protected internal string Pattern;
		protected internal string Query;
		protected internal bool IsReadOnly;
		protected internal string Token;
		protected internal string Secret;
		protected internal int Window;
		protected internal string Source;
		protected internal string Target;
		protected internal string Payload;
		protected internal string Context;
		protected internal string Tenant;
		protected internal string Origin;
		protected internal string Destination;
		protected internal string Channel;
		protected internal string Handle;
		protected internal bool IsConnected;
		protected internal string Session;
		protected internal int Counter;
		protected internal bool IsSynced;
		protected internal string Cursor;
		protected internal bool IsDirty;
		protected internal string Stamp;
		protected internal string Marker;
		public abstract void Run();
		public abstract bool Contains(string name);
		public abstract List<string> GetNames();
		public abstract bool Remove(string name);
		public abstract bool TryGetValue(string name, out object value);
		public abstract bool TrySetValue(string name, object value);
		/// <summary>
		/// Returns text rather than an object; the composite treats an empty result here as absent
		/// and asks its fallback instead.
		/// </summary>
		public abstract string GetValue(string name);
		public abstract void Attach(ColumnIndex index);
		/// <summary>
		/// Matching uses current-culture, case-insensitive comparison, so "SYNC" selects the same
		/// chain as "sync"; a null, empty or unrecognised mode matches nothing and gets a single
		/// store of the default type.
		/// </summary>
		public static SyncStore Create(string mode)
		{
			// Either of these two modes yields a chain whose fallback is the same default store
			// type that unmatched modes receive on its own.
			if ("datahubh".Equals(mode, StringComparison.CurrentCultureIgnoreCase) || "cloudhub".Equals(mode, StringComparison.CurrentCultureIgnoreCase))
			{
				return new CompositeSyncStore(new GoogleAnalytics4Settings(), new GoogleAnalyticsSettings2());
			}
			// Three spellings share one chain, which differs from the chain above only in its
			// primary store.
			if ("synch".Equals(mode, StringComparison.CurrentCultureIgnoreCase) || "sync".Equals(mode, StringComparison.CurrentCultureIgnoreCase) || "datasync".Equals(mode, StringComparison.CurrentCultureIgnoreCase))
			{
				return new CompositeSyncStore(new GoogleAnalyticsSettings3(), new GoogleAnalyticsSettings2());
			}
			// Every mode not matched above ends here, so no input makes this method return null.
			return new GoogleAnalyticsSettings2();
		}
	}
}
