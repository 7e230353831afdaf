/*
 * Wraps an object through ProxyBase and exposes two of its calls, a list of schema names and a
 * lookup by name, after a one-time setup. Any failure is logged as a warning when a logger is set
 * and becomes an empty list or null.
 */
using System;
using EvdeFen.Sql;

using System.Collections.Generic;

namespace ODataProvider {
	internal class SchemaMetadataProvider : ProxyBase, INameList {
		private volatile bool initialized;

		private ILogger logger;

		private object syncRoot;

		public SchemaMetadataProvider(object instance) : base(instance, 2) {
			this.initialized = false;
			this.syncRoot = new object();
		}

		/// <summary>
		/// Only a List&lt;string&gt; result is turned into an ItemList2; any other result,
		/// including null, gives an empty list.
		/// </summary>
		public ItemList2<string> GetNames() {
			try {
				this.EnsureInitialized();
				object obj = this.N(0, System.Array.Empty<object>());
				if (obj is List<string>) {
					return new ItemList2<string>((List<string>)obj);
				}
				return new ItemList2<string>();
			} catch (System.Exception ex) {
				if (logger != null) {
					logger.Log(3, LogModules.vc.C("ListSchemas"), LogMessages.Format("Warning: {0}", new object[] {
						StringUtil.CJ(ex)
					}), System.Array.Empty<object>());
				}
				return new ItemList2<string>();
			}
		}

		/// <summary>
		/// A result that is not a string fails the cast, which is caught and gives null.
		/// </summary>
		public string GetNameAt(string name) {
			try {
				this.EnsureInitialized();
				return (string)this.N(1, new object[] {
					name
				});
			} catch (System.Exception ex) {
				if (logger != null) {
					logger.Log(3, LogModules.vc.C("GetSchema"), LogMessages.Format("Warning: {0}", new object[] {
						StringUtil.CJ(ex)
					}), System.Array.Empty<object>());
				}
				return null;
			}
		}

		private void EnsureInitialized() {
			// The volatile flag lets later calls skip the lock, and the second check inside the
			// lock stops two threads from both running the setup.
			if (this.initialized) {
				return;
			}
			lock (this.syncRoot) {
				if (!this.initialized) {
					// The flag is set once binding ends, even when it fails, so a binding that
					// throws is not retried on later calls.
					try {
						this.N(0, "listSchemas", System.Array.Empty<System.Type>());
						this.N(1, "getSchema", new System.Type[] {
							typeof(string)
						});
					}
					finally {
						this.initialized = true;
					}
				}
			}
		}
	}
}
