// The state of one script run, like its readable twin, 087's RequestContext: the objects that the caller of a
// script hands it by name (N, 087's SetObject: the connection, data access, logger, state store, query, parameters,
// ...; names without case, null removes one, a null name is refused as 087's refuses it; GetObject reads them), the
// items by name with the request's input item "_input", the meta item "_meta" and the output item "_output"
// (GetOrCreateInput), the stacks of the current input, output and data items (the run starts with "_input",
// "_output" and "_meta" on them), the sinks that the rows a run gives out go to (yG, 087's InsertCallback: the
// sink takes the place of the bottom one, which a run made by the engine leaves empty; InvokeCallback hands a row to
// the current one), the run of an operation on items (ExecuteCallable, 087's Execute with an OperationCall: the
// given items and sink pushed for the length of the run, the operation run against a SourceHost of them, a failure
// other than the driver's own named after the operation's type) and the options of the run (I). 087 starts the input
// stack with "_output" whose parent is "_input", so that what a script sets on its output reads as input: the
// driver's rows have no parent items, so "_input" itself is the first input; the keywords that write "_output"
// wait on the interpreter.
using System;
using System.Collections.Generic;

namespace ODataProvider {
    internal sealed partial class RequestContext {
        public FeatureFlags I = new FeatureFlags();
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ODataEntryDocument> items = new Dictionary<string, ODataEntryDocument>();
        private readonly List<ODataEntryDocument> inputs = new List<ODataEntryDocument>();
        private readonly List<ODataEntryDocument> outputs = new List<ODataEntryDocument>();
        private readonly List<ODataEntryDocument> data = new List<ODataEntryDocument>();
        private readonly List<IPageLimiter> callbacks = new List<IPageLimiter>();

        public RequestContext(IPageLimiter callback) {
            inputs.Add(GetOrCreateInput("_input"));
            data.Add(GetOrCreateInput("_meta"));
            outputs.Add(GetOrCreateInput("_output"));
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

        public object GetObject(string name) {
            object value;
            return name != null && objects.TryGetValue(name, out value) ? value : null;
        }

        public ODataEntryDocument GetOrCreateInput(string name) {
            ODataEntryDocument item;
            if (!items.TryGetValue(name, out item)) {
                item = new ODataEntryDocument();
                items[name] = item;
            }
            return item;
        }

        /// <summary>The value sets given to the run by name (ProviderBase2.RegisterEntries).</summary>
        private readonly Dictionary<string, RequestOperation> sources = new Dictionary<string, RequestOperation>();

        public void AddSource(RequestOperation source) { sources[source.GetItemKeyPrefix()] = source; }

        /// <summary>An item of the run by name, or none; a value set given to the run is read as an item holding its
        /// values as they are when asked for.</summary>
        public ODataEntryDocument FindItem(string name) {
            ODataEntryDocument item;
            RequestOperation source;
            if (name != null && !items.ContainsKey(name) && sources.TryGetValue(name, out source)) {
                item = new ODataEntryDocument();
                foreach (string key in source.GetItemNames()) {
                    System.Collections.ArrayList values = source.GetItemValue(key);
                    if (values == null) continue;
                    foreach (object value in values) item.Add(key, (string)value);
                }
                return item;
            }
            return name != null && items.TryGetValue(name, out item) ? item : null;
        }

        public void yG(IPageLimiter callback) {
            callbacks[0] = callback;
        }

        public ODataEntryDocument GetCurrentInput() { return inputs[inputs.Count - 1]; }

        public ODataEntryDocument GetCurrentOutput() { return outputs[outputs.Count - 1]; }

        public ODataEntryDocument GetCurrentData() { return data[data.Count - 1]; }

        public IPageLimiter GetCurrentCallback() { return callbacks[callbacks.Count - 1]; }

        public void InvokeCallback(ODataEntryDocument item) {
            GetCurrentCallback().EmitItem(this, item);
        }

        /// <summary>087's InvokeCurrentCallback (callbackStack.G(0)), where PagedQueryOperation and a push's call hand a row: the
        /// run's first sink, not the call on top (which would take its own row again).</summary>
        public void ys(ODataEntryDocument item) { callbacks[0].EmitItem(this, item); }

        public void ExecuteCallable(CommandBase operation, ODataEntryDocument input, IPageLimiter callback, ODataEntryDocument output, ODataEntryDocument item) {
            if (input != null) inputs.Add(input);
            if (output != null) outputs.Add(output);
            if (item != null) data.Add(item);
            if (callback != null) callbacks.Add(callback);
            try {
                operation.Execute(new SourceHost(this));
            }
            catch (ConnectorException) {
                throw;
            }
            catch (Exception e) {
                throw new ConnectorException(operation.GetType().Name, e.Message, e);
            }
            finally {
                if (input != null) inputs.RemoveAt(inputs.Count - 1);
                if (output != null) outputs.RemoveAt(outputs.Count - 1);
                if (item != null) data.RemoveAt(data.Count - 1);
                if (callback != null) callbacks.RemoveAt(callbacks.Count - 1);
            }
        }
    }
}
