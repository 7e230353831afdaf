// The context an operation of the driver runs against (IStreamContext), like its readable twin, 087's
// OperationContext over a RequestContext: the run's current input item (pe; pp, GetParameter and GetProperty its first
// value of a name, as 090's operations read the same names by GetInput; hD the value at a position from 0, pk how many
// there are; GetParameters the item), the output item being written (ph; hz and SetOutput set a value, 087's
// SetProperty) and pushed as one row to the current sink (pY, EmitRow, EndRow and Finish, the names its callers give
// 087's Publish: refused without a sink, the item emptied after each push; La pushes it with "rss:title" and
// "rss:description", 087's PublishWithTitle, 090's PushItem), the data item (pI, 087's output item, which the callers
// fill as their request settings), the run's objects (DV and GetObject; LU sets one, 087's SetRawProperty) and services
// (Dr: "file.service" the local file service LocalFileService, "language.service" the run's items by name, ServiceContainer; 087
// also gives a log service, which no operation of the driver asks for), a path given to the script made full (pz, 087's
// ExpandValue: http and https kept; 087 reads a relative path from the running script's folder, which the interpreter
// knows, here from the process's), and the run of another operation on an item (LO and ExecuteOperation, 087's
// InvokeWithItem: its rows go to the current sink; LV, 087's QueryItems: its rows given back), of an operation in this
// context (Da(operation)) and of a script by its path (Da(path): FileResource, the interpreter). The items are read
// and written through the driver's rows over them (ODataEntryReader), one per item for the life of the context, so
// that a row's positional values set on ph() (DI, DY, Dn) are pushed with it.
using System;
using System.Collections.Generic;

namespace ODataProvider {
    internal partial class SourceHost : IStreamContext {
        private readonly RequestContext context;
        private readonly ODataEntryReader input;
        private readonly ODataEntryReader scratch;
        private readonly ODataEntryReader output;

        public SourceHost(RequestContext context) {
            this.context = context;
            input = new ODataEntryReader(context.GetCurrentInput());
            scratch = new ODataEntryReader(context.GetCurrentOutput());
            output = new ODataEntryReader(context.GetCurrentData());
        }

        public RequestContext N() { return context; }

        // Read through the item's parents too, as 087's lookups do: a push's inputs item has the script's input as its parent (OperationHandle.nV).
        public string pp(string name) { ODataEntryDocument holder = input.K().Find(ref name, true); return (holder == null ? input : holder.Entry).Dq(name); }

        public string GetParameter(string name) { return pp(name); }

        public string GetProperty(string name) { return pp(name); }

        public string hD(string name, int index) { return input.Lq(name, index); }

        public int pk(string name) { return input.Dc(name); }

        public DataRow2 pe() { return input; }

        public DataRow2 ph() { return scratch; }

        public DataRow2 pI() { return output; }

        public DataRow2 GetParameters() { return input; }

        public void hz(string name, string value) { scratch.Lc(name, value); }

        public void SetOutput(string name, string value) { hz(name, value); }

        public void pY() {
            IPageLimiter callback = context.GetCurrentCallback();
            if (callback == null) {
                throw new ConnectorException("mirorel:push", "Callback can't be null.");
            }
            try {
                callback.EmitItem(context, scratch.K());
            }
            finally {
                scratch.Dh("*");
            }
        }

        public void EmitRow() { pY(); }

        public void EndRow() { pY(); }

        public void Finish() { pY(); }

        public object DV(string name) { return context.GetObject(name); }

        public object GetObject(string name) { return DV(name); }

        public object Dr(string name) {
            if (name == null) {
                return null;
            }
            if (name.Equals("file.service")) {
                return new LocalFileService(context);
            }
            if (name.Equals("language.service")) {
                return new ServiceContainer(context);
            }
            return null;
        }

        public void LU(string name, object value) { context.N(name, value); }

        public string pz(string path) {
            if (string.IsNullOrEmpty(path)) {
                return "";
            }
            if (path.StartsWith("http://") || path.StartsWith("https://") || System.IO.Path.IsPathRooted(path)) {
                return path;
            }
            return System.IO.Path.GetFullPath(path);
        }

        public void La(string title, string message) {
            scratch.Lc("rss:title", title);
            scratch.Lc("rss:description", message);
            pY();
        }

        public DataRow2[] LV(CommandBase operation, DataRow2 inputItem) {
            RowCollector collector = new RowCollector();
            context.ExecuteCallable(operation, ItemOf(inputItem), collector, new ODataEntryDocument(), null);
            return collector.Rows.ToArray();
        }

        public void LO(CommandBase operation, DataRow2 inputItem) {
            context.ExecuteCallable(operation, ItemOf(inputItem), null, null, null);
        }

        public void ExecuteOperation(CommandBase operation, DataRow2 inputItem) { LO(operation, inputItem); }

        public void Da(CommandBase operation) {
            if (operation == null) {
                throw new ConnectorException("mirorel:call", "The operation must be specified.");
            }
            context.ExecuteCallable(operation, null, null, null, null);
        }

        public void Da(string path) {
            FileResource script = new FileResource(path);
            script.K();
            script.OUp(context);
        }

        /// <summary>The item a row reads (a row over an entry), or a new item holding a copy of a plain row's values; an empty item for none.</summary>
        private static ODataEntryDocument ItemOf(DataRow2 row) {
            if (row == null) {
                return new ODataEntryDocument();
            }
            if (row is ODataEntryReader && ((ODataEntryReader)row).K() != null) {
                return ((ODataEntryReader)row).K();
            }
            ODataEntryDocument item = new ODataEntryDocument();
            foreach (string name in row.ps()) {
                for (int i = 0; i < row.Dc(name); i++) {
                    item.Entry.Le(name, row.Lq(name, i));
                }
            }
            return item;
        }

        /// <summary>The rows an operation gives out, kept in order as rows over copies of them (087's FeedCollector).</summary>
        private sealed class RowCollector : IPageLimiter {
            public readonly List<DataRow2> Rows = new List<DataRow2>();

            public void EmitItem(RequestContext context, ODataEntryDocument item) {
                Rows.Add(new ODataEntryReader(item.Duplicate()));
            }
        }
    }

    /// <summary>The run's language service (087's ScriptHost, 090's MIRORELLanguageService.GetItem): za an item of the run by name as a row over it, none when the run holds no such item.</summary>
    internal sealed class ServiceContainer {
        private readonly RequestContext context;

        public ServiceContainer(RequestContext context) { this.context = context; }

        public DataRow2 za(string name) {
            ODataEntryDocument item = context.FindItem(name);
            return item == null ? null : new ODataEntryReader(item);
        }
    }
}
