/*
 * Supplies user defined views from any object by calling its listViews and getView methods through
 * MethodInvoker, caching the names and queries in the base class arrays after the first load. View
 * changes are not supported: ApplyChange returns false for every request.
 */
namespace DataAccess {
    using EvdeFen.Sql;
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// User defined views provided by a .NET object.
    /// </summary>
    sealed class ReflectedViewMetadata : ViewMetadataSourceBase {
        /// <summary>
        /// .NET object handler
        /// </summary>
        private MethodInvoker invoker;

        /// <summary>
        /// .NET System.Object instance
        /// </summary>
        private object implementation;

        /// <summary>
        /// Constructor
        /// </summary>
        public ReflectedViewMetadata(ProviderConnection dc, object impl) : base(dc) {
            implementation = impl;
            // A null object leaves isAvailable false, so UserViewDataAccess.HasLocalViews ignores
            // this source.
            if (implementation != null) {
                isAvailable = true;
            }
        }

        /// <summary>
        /// Initializes local cache fields.
        /// </summary>
        protected internal override void EnsureLoaded() {
            if (viewNames != null) {
                return;
            }

            // Slot 0 is bound to a parameterless listViews and slot 1 to a getView taking one
            // string.
            invoker = new MethodInvoker(implementation, 2);
            invoker.Bind(0, "listViews", new Type[0]);
            invoker.Bind(1, "getView", new Type[] { typeof(string) });
            object obj = invoker.Invoke2(0, new object[0]);
            // Any other result, null included, gives empty arrays, which also mark the cache as
            // loaded so listViews is not called again.
            if (obj is List<string>) {
                List<string> list = (List<string>)obj;
                viewNames = list.ToArray();
                viewQueries = new string[viewNames.Length];
                for (int i = 0; i < viewNames.Length; i++) {
                    object query = invoker.Invoke2(1, new object[] { viewNames[i] });
                    // A null query is stored as an empty string; a non-string result makes the
                    // cast throw InvalidCastException.
                    if (query == null) {
                        viewQueries[i] = "";
                    }
                    else {
                        viewQueries[i] = (string)query;
                    }
                }
            }
            else {
                viewNames = new string[0];
                viewQueries = new string[0];
            }
        }

        /// <summary>
        /// Create/Alter/Delete a user defined view.
        /// Only select is supported.
        /// </summary>
        protected internal override bool ApplyChange(int type, string name, SqlQueryStatement viewQuery) {
            return false;
        }
    }
}
