// The state of one script run, after its readable twin, 087's RequestContext: the objects that the caller of a
// script hands it by name (N, 087's SetObject: the connection, data access, logger, state store, query, parameters,
// ...; names without case, null removes one, a null name is refused as 087's refuses it), the items by name with the
// request's input item "_input" (GetOrCreateInput), the sinks that the rows a script gives out go to (yG, 087's
// InsertCallback: the new sink goes under those already there, so the script's own callback stays on top) and the
// options of the run (I). The item stacks, calls and keyword runs of 087's class wait on the driver's interpreter
// (see the README's 089 rows) and are not written.
using System;
using System.Collections.Generic;

namespace ODataProvider {
    internal sealed partial class RequestContext {
        public FeatureFlags I = new FeatureFlags();
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ODataEntryDocument> items = new Dictionary<string, ODataEntryDocument>();
        private readonly List<IPageLimiter> callbacks = new List<IPageLimiter>();

        public RequestContext(IPageLimiter callback) {
            GetOrCreateInput("_input");
            callbacks.Add(callback);
        }

        public void N(string name, object value) {
            if (name == null) {
                throw new ConnectorException("mirorel:setObject", "The 'objName' can not be null.");
            }
            if (value != null) {
                objects[name] = value;
            }
            else {
                objects.Remove(name);
            }
        }

        public ODataEntryDocument GetOrCreateInput(string name) {
            ODataEntryDocument item;
            if (!items.TryGetValue(name, out item)) {
                item = new ODataEntryDocument();
                items[name] = item;
            }
            return item;
        }

        public void yG(IPageLimiter callback) {
            callbacks.Insert(0, callback);
        }
    }
}
