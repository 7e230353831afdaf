/*
 * Presents request settings as an attribute item named _settings, backed by a named request and a
 * static cache shared by every instance. Reads send GET, or GETIFNEW once the port has a cached
 * entry, through SendRequest with this object as the feed. StoreSettings, its IFeedBase callback,
 * caches what it receives under the port id. Reads then work on AttributeItem.Duplicate of that
 * entry. Writes send SET or DELETE and then drop the port's entry. All names carry a settings:
 * prefix on the wire.
 */
using System;

namespace SqlFunctions
{
	internal sealed class SettingsAccessor : SettingsBase, IFeedBase
	{ void IFeedBase.Process(RequestContext context, AttributeItem item) { this.StoreSettings(context, item); }
		private static object syncRoot = new object();

		/// <summary>
		/// Settings items keyed by port id, guarded by syncRoot, which every instance shares.
		/// </summary>
		private static TypedHashtable<string, AttributeItem> cache = new TypedHashtable<string, AttributeItem>();

		private RequestContext context;

		public SettingsAccessor(RequestContext requestContext)
		{
			context = requestContext;
			ItemName = "_settings";
		}

		public override AttributeItem SelectAttributes(string pattern, bool caseSensitive)
		{
			return new SettingsAccessor(context);
		}

		/// <summary>
		/// A name like timeout#3 reads the third value of timeout. The index is 1-based, and a
		/// missing or unparsable suffix leaves it at 1.
		/// </summary>
		public override string GetFirstValue(string attrName, bool caseSensitive)
		{
			int index = 1;
			if (!StringUtil2.IsEmpty(attrName))
			{
				string[] parts = StringUtil2.SplitBy(attrName, true, '#');
				attrName = parts[0];
				if (parts.Length > 1)
				{
					try
					{
						index = StringUtil2.ParseInt(parts[1], 1);
					}
					catch (Exception)
					{
					}
				}
			}
			return GetIndexedValue(attrName, caseSensitive, index);
		}

		public override string GetIndexedValue(string attrName, bool caseSensitive, int index)
		{
			return QuerySettings(context, this).GetValueAt("settings:" + attrName, index);
		}

		public override ObjectList FindValues(string attrName, bool caseSensitive)
		{
			try
			{
				return QuerySettings(context, this).FindValues("settings:" + attrName, caseSensitive);
			}
			catch (ProviderException)
			{
				return null;
			}
		}

		public override void AddAttribute(string attrName, string value)
		{
			AttributeItem request = context.CreateItem();
			request.AddAttribute("action", "SET");
			request.AddAttribute("settings:" + attrName, value);
			lock (syncRoot)
			{
				SendRequest(context, request, this);
				// Dropping the port's entry after a write makes the next read send a full GET
				// instead of GETIFNEW.
				InvalidateCache(GetPortId(context));
			}
		}

		/// <summary>
		/// Keys come back as settings:name, and the first "settings".Length + 1 = 9 characters are
		/// cut, so settings:timeout yields timeout. Any failure is reported to the log.service
		/// error sink, and the keys gathered so far are returned.
		/// </summary>
		public override ObjectList MatchKeys(string pattern, bool caseSensitive)
		{
			ObjectList result = new ObjectList();
			if (StringUtil2.IsEmpty(pattern))
			{
				pattern = "*";
			}
			try
			{
				ObjectList keys = QuerySettings(context, this).SelectValues("settings:" + pattern);
				foreach (object key in keys)
				{
					result.Add((object)((string)key).Substring("settings".Length + 1));
				}
			}
			catch (Exception ex)
			{
				((IErrorSink)context.GetService("log.service")).Report(ex);
			}
			return result;
		}

		public override void RemoveAttributes(string attrName)
		{
			// A colon in the name is refused, so each DELETE request names one plain attribute.
			if (attrName.IndexOf(':') > -1)
			{
				throw new ProviderException("clearAttr", "The Settings item only supports delete one attribute at one time.");
			}
			AttributeItem request = context.CreateItem();
			request.AddAttribute("action", "DELETE");
			request.AddAttribute("settings:" + attrName, "");
			lock (syncRoot)
			{
				SendRequest(context, request, this);
				InvalidateCache(GetPortId(context));
			}
		}

		/// <summary>
		/// Each source value is sent as its own settings:name# attribute, read by 1-based index.
		/// For example, two values of a become two settings:a# entries in one SET request.
		/// </summary>
		public override void MergeFrom(AttributeItem source, bool caseSensitive)
		{
			AttributeItem request = context.CreateItem();
			request.AddAttribute("action", "SET");
			foreach (object key in source.SelectValues("*"))
			{
				string attrName = key.ToString();
				int count = source.CountValues(attrName);
				for (int index = 0; index < count; index++)
				{
					string value = source.GetValueAt(key.ToString(), index + 1);
					request.AddAttribute("settings:" + attrName + "#", value);
				}
			}
			lock (syncRoot)
			{
				SendRequest(context, request, this);
				InvalidateCache(GetPortId(context));
			}
		}

		public override int CountValuesIn(string attrName, bool caseSensitive)
		{
			return QuerySettings(context, this).CountValues("settings:" + attrName);
		}

		public void StoreSettings(RequestContext requestContext, AttributeItem settings)
		{
			lock (syncRoot)
			{
				// The cache entry is a new item filled from settings, keyed by the port id of the
				// calling context rather than the stored one.
				AttributeItem item = context.CreateItem();
				item.MergeFrom(settings, false);
				cache.Put(GetPortId(requestContext), item);
			}
		}

		private static AttributeItem QuerySettings(RequestContext requestContext, IFeedBase feed)
		{
			lock (syncRoot)
			{
				AttributeItem request = requestContext.CreateItem();
				request.AddAttribute("action", (GetCached(GetPortId(requestContext)) == null) ? "GET" : "GETIFNEW");
				SendRequest(requestContext, request, feed);
			}
			return AttributeItem.Duplicate(GetCached(GetPortId(requestContext)), false);
		}

		private static void SendRequest(RequestContext requestContext, AttributeItem request, IFeedBase feed)
		{
			// When RequestHost.reservedValue is empty, no request is sent and the cache is left as
			// it was.
			if (!StringUtil2.IsEmpty(RequestHost.reservedValue))
			{
				requestContext.ExecuteNamed(RequestHost.reservedValue, request, feed, requestContext.CreateItem(), (AttributeItem)null);
			}
		}

		private static string GetPortId(RequestContext requestContext)
		{
			// Contexts without connect:portid all share the :GLOBAL: entry.
			return StringUtil2.IfEmpty(requestContext.GetCurrentData().GetValue("connect:portid"), ":GLOBAL:");
		}

		private static void InvalidateCache(string portId)
		{
			// Writers call this while already holding syncRoot; C# locks are reentrant on the same
			// thread, so this does not block.
			lock (syncRoot)
			{
				cache.Take(portId);
			}
		}

		private static AttributeItem GetCached(string portId)
		{
			if (!cache.ContainsKey((object)portId))
			{
				return null;
			}
			return cache.Get(portId);
		}
	}
}
