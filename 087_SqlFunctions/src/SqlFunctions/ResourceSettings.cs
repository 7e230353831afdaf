/*
 * Carries one request's resource settings as public fields and collections, and also keeps a
 * process-wide set of up to 64 boolean flags. CloneSettings builds a separate settings object, for
 * example for the child request in QueryDatabaseScript, copying each field and refilling the new
 * instance's Segments, Properties and Items. The flags live in one long guarded by flagLock, where
 * IsDefaultOnFlag decides whether a set bit means off or on.
 */
using System;

namespace SqlFunctions {
	internal sealed partial class ResourceSettings {
		/// <summary>
		/// Scalar fields and references such as Handler are assigned directly, while Content goes
		/// through ByteCodec.b. The three collections are filled entry by entry into the copy's own
		/// new collections, so adding to or removing from one object's collections leaves the
		/// other's alone. The source must not be null.
		/// </summary>
		public static ResourceSettings CloneSettings(ResourceSettings source) {
			ResourceSettings copy = new ResourceSettings();
			copy.ResourceName = source.ResourceName;
			copy.IsCacheable = source.IsCacheable;
			copy.Handler = source.Handler;
			copy.ContentType = source.ContentType;
			copy.Charset = source.Charset;
			copy.ScriptText = source.ScriptText;
			copy.TraceLog = source.TraceLog;
			copy.Content = ByteCodec.b(source.Content);
			copy.IsCompressed = source.IsCompressed;
			copy.IsSecure = source.IsSecure;
			copy.Host = source.Host;
			copy.Provider = source.Provider;
			copy.UseEmbeddedResources = source.UseEmbeddedResources;
			copy.SearchPaths = source.SearchPaths;
			copy.IsScripted = source.IsScripted;
			copy.IsReadOnly = source.IsReadOnly;
			copy.IsValidated = source.IsValidated;
			copy.BaseDirectory = source.BaseDirectory;
			copy.Scheme = source.Scheme;
			copy.Title = source.Title;
			copy.Culture = source.Culture;
			copy.Mode = source.Mode;
			copy.Endpoint = source.Endpoint;
			copy.Label = source.Label;
			copy.Signature = source.Signature;
			copy.Owner = source.Owner;
			copy.SessionId = source.SessionId;
			copy.DefaultDirectory = source.DefaultDirectory;
			copy.Template = source.Template;
			copy.Description = source.Description;
			copy.Category = source.Category;
			copy.IsTrusted = source.IsTrusted;
			copy.Timeout = source.Timeout;
			for (int i = 0; i < source.Segments.j(); i++)
				copy.Segments.r(source.Segments.T(i));

			ItemEnumerator keys = (source.Properties.GetKeyReader());
			while (keys.lA()) {
				object key = keys.lV();
				copy.Properties.Put(key, source.Properties.GetValue(key));
			}

			copy.Items.AppendAll(source.Items);

			return copy;
		}

		/// <summary>
		/// Flags 10, 2 and 3 start off, which leaves bits 2, 3 and 10 set, giving flagBits 0x40C;
		/// any exception from SetFlag is ignored.
		/// </summary>
		static ResourceSettings() {
			flagLock = new object();
			flagBits = 0L;
			lock (flagLock) {
				try {
					SetFlag(10, false);
					SetFlag(2, false);
					SetFlag(3, false);
				} catch (System.Exception) {
				}
			}
		}

		/// <summary>
		/// A clear bit reads flags 0 and 1 as off and every other flag as on; a set bit reads the
		/// opposite. Callers rely on unset flags above 1 reading on. Flags 64 and above are
		/// ignored, and GetFlag reports them as off.
		/// </summary>
		public static void SetFlag(int flag, bool value) {
			if (flag >= 64)
				return;
			lock (flagLock) {
				if (value ^ IsDefaultOnFlag(flag))
					flagBits &= ~(1L << flag);
				else
					flagBits |= 1L << flag;
			}
		}

		public static bool GetFlag(int flag) {
			if (flag >= 64)
				return false;
			// For flag 2 with its bit set, (bit == 0) is false, and XOR false gives off. For flag
			// 0 with its bit clear, true XOR true also gives off.
			return ((flagBits >> flag & 1L) == 0L) ^ IsDefaultOnFlag(flag);
		}

		static bool IsDefaultOnFlag(int flag) {
			if (flag >= 64)
				return false;
			return flag == 1 || flag == 0;
		}

		/// <summary>
		/// Created for each instance, so every copy made by CloneSettings starts with empty
		/// collections of its own.
		/// </summary>
		public ObjectStack Segments = new ObjectStack();
		public SynchronizedHashtable Properties = new SynchronizedHashtable();
		public ObjectList Items = new ObjectList();
		/// <summary>
		/// IsValidated starts as true and Timeout as -1; CloneSettings overwrites both with the
		/// source's values.
		/// </summary>
		public bool IsValidated = true;
		public int Timeout = -1;
		public string ResourceName;
		public bool IsCacheable;
		public ILibraryResolver Handler;
		public string ContentType;
		public string Charset;
		public string ScriptText;
		public string TraceLog;
		public byte[] Content;
		public bool IsCompressed;
		public bool IsSecure;
		public string Host;
		public string Provider;
		public bool UseEmbeddedResources;
		public string SearchPaths;
		public bool IsScripted;
		public bool IsReadOnly;
		public string BaseDirectory;
		public string Scheme;
		public string Title;
		public string Culture;
		public string Mode;
		public string Endpoint;
		public string Label;
		public string Signature;
		public string Owner;
		public string SessionId;
		public string DefaultDirectory;
		public string Template;
		public string Description;
		public string Category;
		public bool IsTrusted;

		static object flagLock;
		static long flagBits;
	}
}
