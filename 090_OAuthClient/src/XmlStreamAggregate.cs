/*
 * Adds, on top of the indexed XML stream, two ways of folding repeated elements into one output
 * value. With aggregate filters, an element on a filtered path (plain, via an index alias, or with
 * a trailing index) goes to nodes with its name and attributes, and its end-tag text follows. The
 * results move into groups keyed by path. With SetAggregate and predicate filters, OpenGroup and
 * CloseGroup run around the base start-tag handling and collect repeats of a filtered element in a
 * GroupTracker. FlushGroups writes each group as one concatenated named value before the record's
 * row is pushed.
 */
using System;

namespace OAuthClient
{
    internal class XmlStreamAggregate : XmlStreamIndexed
    {
        /// <summary>
        /// Set by SetAggregate. It runs CloseGroup and OpenGroup around each start tag and keeps
        /// predicate tracking alive through Configure.
        /// </summary>
        private bool aggregate;

        private bool hasAggregateFilters;

        private HeaderCollection aggregateFilters;

        protected internal bool HasIndexedPaths2;

        protected internal bool HasZeroIndex;

        protected internal bool HasTrailingIndex2;

        private String wrapperElement;

        private bool useFilterNames;

        /// <summary>
        /// Filter keys not yet emitted. RemoveEmittedPredicates removes keys as their paths emit
        /// and turns tracking off once none are left, and OpenGroup drops the whole set when it
        /// opens a node.
        /// </summary>
        private HeaderCollection pendingPredicates;

        private bool trackPredicates;

        /// <summary>
        /// GroupTracker for the latest start tag on a tracked filter path. The end tag adds its
        /// text, and the next start tag either folds it into groups or closes it.
        /// </summary>
        private GroupTracker currentGroup;

        private bool useRepeatGroups = true;

        private NodeBuffer nodes = new NodeBuffer();

        /// <summary>
        /// Collected values per path, written and cleared by FlushGroups; CloseGroup writes and
        /// removes a single path early.
        /// </summary>
        private VariableDictionary<string, ItemQueue<string>> groups = new VariableDictionary<string, ItemQueue<string>>();

        /// <summary>
        /// Tracked paths found to repeat, mapped to the Output record path at that moment.
        /// EmitPathValue skips default output for them.
        /// </summary>
        private VariableDictionary<string, string> groupParents = new VariableDictionary<string, string>();

        /// <summary>
        /// Attributes of the previous start tag, in parallel queues. OpenGroup attaches them to a
        /// node opened on the following tag.
        /// </summary>
        private ItemQueue<string> attributeNames = new ItemQueue<string>();

        private ItemQueue<string> attributeValues = new ItemQueue<string>();

        public XmlStreamAggregate(MelmeTro.MIRORELContext context)
            : base(context)
        {
        }

        public override void Configure(ItemList<String> paths) {
            base.Configure(paths);
            // Without aggregate, tracking set by an earlier SetPredicates is switched off here, so
            // SetAggregate(true) has to precede Configure for predicate tracking to survive it.
            if (!aggregate) {
                trackPredicates = false;
                if (pendingPredicates != null) {
                    pendingPredicates.Clear();
                }
                pendingPredicates = null;
            }
        }

        /// <summary>
        /// Pending groups are written first, so they land in the final row before base.FlushPending
        /// closes it.
        /// </summary>
        public override void FlushPending() {
            if (this.hasAggregateFilters) {
                FlushGroups();
            }
            base.FlushPending();
        }

        public void SetUseRepeatGroups(bool value) {
            useRepeatGroups = value;
            nodes.t(value);
        }

        public override void SetAggregate(bool value) {
            aggregate = value;
        }

        /// <summary>
        /// Every normalized filter key starts as pending and tracking turns on; a table without
        /// entries leaves tracking off.
        /// </summary>
        public override void SetPredicates(HeaderCollection predicates) {
            base.SetPredicates(predicates);
            if (HasCachedResults) {
                pendingPredicates = new HeaderCollection(base.ResultMap.c());
                AttributeEnumerator keys = base.ResultMap.E();
                while (keys.nwb()) {
                    pendingPredicates.t((String)keys.nwm(), "");
                }
                trackPredicates = true;
            }
            else {
                trackPredicates = false;
            }
        }

        public override void SetAggregateFilters(HeaderCollection filters) {
            // Keys keep "[0]" steps here (dropZeroIndex false), unlike SetPredicates, so indexed
            // and plain forms stay distinct.
            aggregateFilters = NormalizeTable(filters, LowerCaseValues, false);
            this.hasAggregateFilters = aggregateFilters != null && aggregateFilters.c() > 0;
            if (this.hasAggregateFilters) {
                AttributeEnumerator keys = aggregateFilters.E();
                while (keys.nwb()) {
                    String path = (String)keys.nwm();
                    String attribute = "";
                    // An "@" part after the element path is set aside, so the index tests look
                    // only at the element steps. It is then rejoined on both alias forms.
                    int at = path.IndexOf('@');
                    if (at > 0) {
                        attribute = StringHelper.S(path, at);
                        path = StringHelper.S(path, 0, at);
                    }
                    if (!HasTrailingIndex2 && path.EndsWith("]")) {
                        HasTrailingIndex2 = true;
                    }
                    if (path.IndexOf('[') > 0) {
                        HasIndexedPaths2 = true;
                        // The test passes when "[0]" is missing (-1) or sits before the final
                        // three characters. "/a[0]/b" gives 2 < 4 and gets an alias; "/a/b[0]"
                        // gives 4 < 4 and does not.
                        if (path.IndexOf("[0]") < path.Length - 3) {
                            HasZeroIndex = true;
                            String plainPath = StringUtil2.JE(path, "[0]", "");
                            if (path.EndsWith("[0]")) {
                                path = StringHelper.S(path, 0, path.Length - 3);
                            }
                            IndexAliases.S(plainPath + attribute, path + attribute);
                        }
                    }
                }
            }
        }

        public override void OnStartElement(string namespaceUri, string qualifiedName, String elementName, bool isEmpty) {
            if (Error != null) {
                return;
            }

            // Captured before the base handler adds this element, so OpenGroup gets the parent's
            // tracked path.
            String previousPath = base.PathTracker.ToString();
            try {
                // An unfinished group is closed before the base handler moves the path on.
                if (aggregate) {
                    CloseGroup(namespaceUri, qualifiedName, elementName, isEmpty);
                }
            } catch (System.Exception ex) {
                Error = ex;
                return;
            }

            base.OnStartElement(namespaceUri, qualifiedName, elementName, isEmpty);
            // Nothing is aggregated outside an open record.
            if (!Output.HasParent()) {
                return;
            }

            try {
                if (hasAggregateFilters) {
                    String path = CurrentPath.ToString();
                    // The element path is checked as is, then through IndexAliases, then with the
                    // parent's index appended. A hit hands that path to nodes, subject to
                    // nodes.l() and nodes.r().
                    if (aggregateFilters.ContainsKey(path)) {
                        if (nodes.l() || !nodes.r(path)) {
                            nodes.M(path);
                        }
                    }
                    if (HasIndexedPaths2) {
                        String indexedPath = base.PathTracker.ToString();
                        if (HasZeroIndex && IndexAliases.ContainsKey(indexedPath)) {
                            indexedPath = IndexAliases.N(indexedPath);
                        }
                        if (aggregateFilters.ContainsKey(indexedPath)) {
                            if (nodes.l() || !nodes.r(indexedPath)) {
                                nodes.M(indexedPath);
                            }
                        }
                        if (HasTrailingIndex2) {
                            // CountAt(Size() - 2) is the parent's occurrence index, since the base
                            // handler has already pushed this element. The extended path is read
                            // and rolled back at once.
                            base.PathTracker.AppendIndex(NameStack.CountAt(NameStack.Size() - 2));
                            String trailingPath = base.ValueBuffer2.ToString();
                            base.PathTracker.RollbackSeparator();
                            if (aggregateFilters.ContainsKey(trailingPath)) {
                                if (nodes.l() || !nodes.r(trailingPath)) {
                                    nodes.M(trailingPath);
                                }
                            }
                        }
                    }
                    if (!nodes.l()) {
                        nodes.S(qualifiedName);
                        if (WriteAttributes) {
                            for (int count = Parser.GetHeaderCount(), i = 0; i < count; i++) {
                                nodes.j(Parser.GetHeaderName(i), Parser.GetHeaderData(i));
                            }
                        }
                    }
                }
                // Runs after the base handler, so the new element's CurrentPath and NameStack
                // entry already exist.
                if (aggregate) {
                    OpenGroup(previousPath, namespaceUri, qualifiedName, elementName, isEmpty);
                }
            } catch (System.Exception ex) {
                Error = ex;
            }
        }

        public override void OnEndElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) {
            if (Error != null) {
                return;
            }
            try {
                // When nodes.l() is false, the element text goes to nodes. Each entry it then
                // yields is added to the group for its path, starting a new ItemQueue the first
                // time a path is seen.
                if (!nodes.l()) {
                    nodes.a(ValueBuffer.ToString());
                    nodes.c();
                    while (nodes.r()) {
                        if (groups.ContainsKey(nodes.V())) {
                            groups.N(nodes.V()).Add(nodes.N());
                        }
                        else {
                            ItemQueue<string> values = new ItemQueue<string>();
                            values.Add(nodes.N());
                            groups.S(nodes.V(), values);
                        }
                        nodes.H();
                    }
                }
                // The tracker gets the element text. Its string joins an existing group, or starts
                // one if its path is already a group parent; otherwise the first occurrence stays
                // only in the tracker until OpenGroup sees a repeat.
                if (currentGroup != null) {
                    currentGroup.t(ValueBuffer.ToString());
                    currentGroup.D();
                    if (groups.ContainsKey(currentGroup.V())) {
                        groups.N(currentGroup.V()).Add(currentGroup.ToString());
                    }
                    else if (groupParents.ContainsKey(currentGroup.V())) {
                        ItemQueue<string> values = new ItemQueue<string>();
                        values.Add(currentGroup.ToString());
                        groups.S(currentGroup.V(), values);
                    }
                }
                // When the ending element is the open record itself, the groups are written before
                // the base handler closes the record, so they land in its row.
                if (Output.HasParent() && groups.V() > 0 && CurrentPath.EndsWithPath(Output.CurrentPath())) {
                    FlushGroups();
                }
                base.OnEndElement(namespaceUri, qualifiedName, elementName, isEmpty);
            } catch (System.Exception ex) {
                Error = ex;
            }
        }

        /// <summary>
        /// Groups go into the current row before base.FlushItems turns rows into items.
        /// </summary>
        protected internal override void FlushItems() {
            if (Output.HasParent() && groups.V() > 0) {
                FlushGroups();
            }
            base.FlushItems();
        }

        /// <summary>
        /// The emitted path leaves pendingPredicates first. A tracked path that is a group parent
        /// skips default output, because its joined value comes from FlushGroups or CloseGroup;
        /// filtered values still go through EmitPathValueCore.
        /// </summary>
        protected internal override void EmitPathValue(string name) {
            RemoveEmittedPredicates();
            if (trackPredicates) {
                String path = base.PathTracker.ToString();
                if (IndexAliases.ContainsKey(path)) {
                    path = IndexAliases.N(path);
                }
                if (groupParents.ContainsKey(path)) {
                    base.EmitPathValueCore(name, true);
                    return;
                }
            }
            base.EmitPathValue(name);
        }

        /// <summary>
        /// Each group's values are joined in queue order and wrapped in
        /// &lt;wrapperElement&gt;...&lt;/wrapperElement&gt; when set: values "v1", "v2" with "list"
        /// give "&lt;list&gt;v1v2&lt;/list&gt;". The name comes from aggregateFilters when
        /// useFilterNames is set and the key is there, and from ResultMap otherwise. All groups are
        /// cleared afterwards.
        /// </summary>
        private void FlushGroups() {
            AttributeEnumerator keys = groups.W();
            while (keys.nwb()) {
                String path = (String)keys.nwm();
                ItemQueue<string> values = groups.N(path);
                TextBuilder2 text = new TextBuilder2();
                bool wrap = !StringUtil2.Tk(wrapperElement);
                if (wrap) {
                    text.nwd("<").nwd(wrapperElement).nwd(">");
                }
                foreach (string value in values) {
                    text.nwd(value);
                }
                if (wrap) {
                    text.nwd("</").nwd(wrapperElement).nwd(">");
                }
                String columnName = null;
                if (useFilterNames && aggregateFilters.ContainsKey(path)) {
                    columnName = (String)aggregateFilters.k(path);
                } else {
                    columnName = (String)base.ResultMap.k(path);
                }
                Output.AddNamedValue(path, columnName, text.ToString());
            }
            groups.Clear();
        }

        /// <summary>
        /// Removes the current element's paths from pendingPredicates in plain, aliased and
        /// trailing-index forms. Once none are left, tracking stops and later elements skip this
        /// work.
        /// </summary>
        private void RemoveEmittedPredicates() {
            if (trackPredicates && pendingPredicates != null) {
                String path = CurrentPath.ToString();
                if (pendingPredicates.ContainsKey(path)) {
                    pendingPredicates.Remove(path);
                }
                String trackedPath = base.PathTracker.ToString();
                if (base.HasFirstIndex && IndexAliases.ContainsKey(trackedPath)) {
                    trackedPath = IndexAliases.N(trackedPath);
                }
                if (this.HasTrailingIndex) {
                    // TopCount is this element's occurrence index, so the third <b> under one
                    // parent checks its tracked path followed by "[2]".
                    String indexedPath = $"{trackedPath}[{NameStack.TopCount()}]";
                    if (pendingPredicates.ContainsKey(indexedPath)) {
                        pendingPredicates.Remove(indexedPath);
                    }
                }
                if (base.HasIndexedPaths && pendingPredicates.ContainsKey(trackedPath)) {
                    pendingPredicates.Remove(trackedPath);
                }
                if (pendingPredicates.c() == 0) {
                    pendingPredicates = null;
                    trackPredicates = false;
                }
            }
        }

        /// <summary>
        /// Runs before the base handler adds the new element. If a group is in progress and the new
        /// element's path does not match the group path per XPathBuilder.i, the group's values are
        /// joined and written under its ResultMap name. The group is then removed and the tracker
        /// ended.
        /// </summary>
        private void CloseGroup(string namespaceUri, string qualifiedName, String elementName, bool isEmpty) {
            if (trackPredicates && groupParents.V() > 0 && currentGroup != null && groups.ContainsKey(currentGroup.V())) {
                String path;
                // The new element's path is built and rolled back at once. NameStack still has the
                // parent on top, so TopCount is the parent's occurrence index, inserted only when
                // it is above 0.
                if (base.PathTracker.Length() > 0) {
                    if (NameStack.TopCount() > 0) {
                        base.PathTracker.AppendIndex(NameStack.TopCount());
                    }
                    base.PathTracker.AppendName(qualifiedName);
                    path = base.PathTracker.ToString();
                    base.PathTracker.RollbackSeparator();
                    if (NameStack.TopCount() > 0) {
                        base.PathTracker.RollbackSeparator();
                    }
                }
                else {
                    CurrentPath.AppendName(qualifiedName);
                    path = CurrentPath.ToString();
                    CurrentPath.RollbackSeparator();
                }
                if (!XPathBuilder.i(currentGroup.V(), path) && groups.ContainsKey(currentGroup.V())) {
                    ItemQueue<string> values = groups.N(currentGroup.V());
                    TextBuilder2 text = new TextBuilder2();
                    foreach (string value in values) {
                        text.nwd(value);
                    }
                    Output.AddNamedValue(currentGroup.V(), (String)base.ResultMap.k(currentGroup.V()), text.ToString());
                    groups.r(currentGroup.V());
                    currentGroup.u();
                    currentGroup = null;
                }
            }
        }

        /// <summary>
        /// Runs after the base handler. Inside a record and on a marked container path, up to three
        /// candidate paths are tried against ResultMap: CurrentPath3, previousPath through its
        /// alias, and previousPath with the parent's index. A hit hands the path to nodes with the
        /// last name step and the attributes saved from the previous tag, drops pendingPredicates
        /// and counts as opened.
        /// </summary>
        private void OpenGroup(string previousPath, string namespaceUri, string qualifiedName, string elementName, bool isEmpty) {
            if (trackPredicates) {
                bool opened = false;
                if (base.CurrentPath3.Length > Output.CurrentPath().Length) {
                    if (EmittedPaths.ContainsKey(base.CurrentPath3)) {
                        if (base.ResultMap.ContainsKey(base.CurrentPath3)) {
                            if (nodes.l() || !nodes.r(base.CurrentPath3)) {
                                nodes.M(base.CurrentPath3);
                                nodes.E(StringHelper.S(base.CurrentPath3, base.CurrentPath3.LastIndexOf('/') + 1), nodes.M() - 1);
                                if (attributeNames.H() > 0) {
                                    for (int i = 0; i < attributeNames.H(); i++) {
                                        nodes.x(attributeNames.P(i), attributeValues.P(i), nodes.M() - 1);
                                    }
                                }
                                pendingPredicates = null;
                                opened = true;
                            }
                        }
                        if (base.HasIndexedPaths) {
                            if (base.HasFirstIndex && IndexAliases.ContainsKey(previousPath)) {
                                previousPath = IndexAliases.N(previousPath);
                            }
                            if (base.ResultMap.ContainsKey(previousPath)) {
                                if (nodes.l() || !nodes.r(previousPath)) {
                                    nodes.M(previousPath);
                                    nodes.E(StringHelper.S(base.CurrentPath3, base.CurrentPath3.LastIndexOf('/') + 1), nodes.M() - 1);
                                    if (attributeNames.H() > 0) {
                                        for (int i = 0; i < attributeNames.H(); i++) {
                                            nodes.x(attributeNames.P(i), attributeValues.P(i), nodes.M() - 1);
                                        }
                                    }
                                    pendingPredicates = null;
                                    opened = true;
                                }
                            }
                            if (this.HasTrailingIndex) {
                                String indexedPath = $"{previousPath}[{NameStack.CountAt(NameStack.Size() - 2)}]";
                                if (base.ResultMap.ContainsKey(indexedPath)) {
                                    if (nodes.l() || !nodes.r(indexedPath)) {
                                        nodes.M(indexedPath);
                                        nodes.E(StringHelper.S(base.CurrentPath3, base.CurrentPath3.LastIndexOf('/') + 1), nodes.M() - 1);
                                        if (attributeNames.H() > 0) {
                                            for (int i = 0; i < attributeNames.H(); i++) {
                                                nodes.x(attributeNames.P(i), attributeValues.P(i), nodes.M() - 1);
                                            }
                                        }
                                        pendingPredicates = null;
                                        opened = true;
                                    }
                                }
                            }
                        }
                    }
                    // This tag's attributes are saved for the next call whether or not anything
                    // opened.
                    if (WriteAttributes) {
                        attributeNames.Clear();
                        attributeValues.Clear();
                        for (int count = Parser.GetHeaderCount(), i = 0; i < count; i++) {
                            attributeNames.Add(Parser.GetHeaderName(i));
                            attributeValues.Add(Parser.GetHeaderData(i));
                        }
                    }
                    // An opened node replaces the tracker, which is ended.
                    if (opened && currentGroup != null) {
                        currentGroup.l();
                        currentGroup = null;
                    }
                }
                if (!opened) {
                    String trackedPath = base.PathTracker.ToString();
                    if (IndexAliases.ContainsKey(trackedPath)) {
                        trackedPath = IndexAliases.N(trackedPath);
                    }
                    if (base.ResultMap.ContainsKey(trackedPath) && !EmittedPaths.ContainsKey(CurrentPath.ToString())) {
                        // Trace for <a><b>1</b><b>2</b></a> with a filter on b. The first <b> has
                        // TopCount 0 and only starts a tracker. The second has TopCount 1, so the
                        // path becomes a group parent, the first b's column value is removed from
                        // Output, and the first tracker's string seeds the group. The end of the
                        // second <b> then adds its own value.
                        if (NameStack.TopCount() > 0 && !groupParents.ContainsKey(trackedPath)) {
                            groupParents.S(trackedPath, Output.CurrentPath());
                            Output.RemoveColumnValues(trackedPath);
                            if (currentGroup != null) {
                                ItemQueue<string> values = new ItemQueue<string>();
                                values.Add(currentGroup.ToString());
                                groups.S(currentGroup.V(), values);
                                currentGroup.l();
                            }
                            pendingPredicates = null;
                        }
                        // A new tracker starts for every tag on a tracked path, carrying its name
                        // and, with WriteAttributes, its attributes.
                        currentGroup = new GroupTracker(trackedPath, useRepeatGroups);
                        currentGroup.j(qualifiedName);
                        if (WriteAttributes) {
                            attributeNames.Clear();
                            attributeValues.Clear();
                            for (int count = Parser.GetHeaderCount(), i = 0; i < count; i++) {
                                currentGroup.c(Parser.GetHeaderName(i), Parser.GetHeaderData(i));
                                attributeNames.Add(Parser.GetHeaderName(i));
                                attributeValues.Add(Parser.GetHeaderData(i));
                            }
                        }
                    }
                    else if (base.ResultMap.ContainsKey(CurrentPath.ToString()) && WriteAttributes) {
                        attributeNames.Clear();
                        attributeValues.Clear();
                        for (int count = Parser.GetHeaderCount(), i = 0; i < count; i++) {
                            attributeNames.Add(Parser.GetHeaderName(i));
                            attributeValues.Add(Parser.GetHeaderData(i));
                        }
                    }
                }
                if (!nodes.l()) {
                    nodes.S(qualifiedName);
                    if (WriteAttributes) {
                        for (int count = Parser.GetHeaderCount(), i = 0; i < count; i++) {
                            nodes.j(Parser.GetHeaderName(i), Parser.GetHeaderData(i));
                        }
                    }
                }
            }
        }
    }
}
