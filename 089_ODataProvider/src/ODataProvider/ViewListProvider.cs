/*
 * Supplies views from a source object through a two-slot proxy. On first load it fills the view
 * names from the string list returned by slot 0, then each view's query from slot 1. Every view
 * change is reported as not applied.
 */
namespace ODataProvider;

using EvdeFen.Sql;
using System;
using System.Collections.Generic;

internal sealed class ViewListProvider : LocalViewBase {
    private ProxyBase proxy;
    
    private object source;
    
    public ViewListProvider(ODataConnection2 connection, object source) : 
            base(connection) {
        this.source = source;
        if ((this.source != null)) {
            hasViews = true;
        }
    }
    
    protected internal override void LoadViews() {
        // Loading runs once: after viewNames is set, even to an empty array, later calls return at
        // once.
        if ((this.viewNames != null)) {
            return;
        }
        proxy = new ProxyBase(source, 2);
        proxy.N(0, "listViews", Array.Empty<Type>());
        proxy.N(1, "getView", new Type[] { typeof(string) });
        object views = proxy.N(0, Array.Empty<object>());
        if ((views is List<string>)) {
            List<string> names = ((List<string>)(views));
            this.viewNames = names.ToArray();
            viewQueries = new string[this.viewNames.Length];
            for (int i = 0; (i < this.viewNames.Length); i++) {
                object query = proxy.N(1, new object[] { this.viewNames[i] });
                // A null query is stored as an empty string, so viewQueries has no null entries
                // and matches viewNames in length.
                if ((query == null)) {
                    viewQueries[i] = string.Empty;
                }
                else {
                    viewQueries[i] = ((string)(query));
                }
            }
            this.ValidateViewNames();
        }
        else {
            this.viewNames = new string[0];
            viewQueries = new string[0];
        }
    }
    
    protected internal override bool ApplyChange(int kind, string name, SqlQueryStatement statement) {
        return false;
    }
}
