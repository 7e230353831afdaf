using System;

namespace DataAccess {
    /// <summary>
    /// An item holding attribute names, their values and the namespaces used to look them up.
    /// </summary>
    internal sealed class MirorelItem {
        /// <summary>
        /// Maps each attribute name to its position in the values list, so a name and its value
        /// share one index.
        /// </summary>
        private ColumnIndex names; // hashtable
        /// <summary>
        /// Each slot holds a string for a single value, an ObjectList for several values, or null.
        /// </summary>
        private ObjectList values; // vector
        /// <summary>
        /// Searched in order when a name without a colon is not found as given.
        /// </summary>
        private ObjectList namespaces; // vector
        private bool caseSensitive;

        /// <summary>
        /// Indexes of attributes first set with a null value, so that a later value turns them into
        /// a list instead of overwriting the null.
        /// </summary>
        internal ItemList<int> emptySlots;
        /// <summary>
        /// Lets SetValue skip searching emptySlots when it holds no entries.
        /// </summary>
        internal bool hasEmptySlots;

        /// <summary>
        /// Create a new item that shares the data structures of the item provided as a parameter.
        /// </summary>
        /// <param name="d"> The item whose data structures are shared. </param>
        /// <returns> A new item using the data of the item provided in the parameter. </returns>
        public static MirorelItem ShallowCopy(MirorelItem d) {
            // The new item uses the same name, value and namespace structures, so changes through
            // either item show in both.
            return new MirorelItem(d.IsCaseSensitive(), d.names, d.values, d.GetNamespaces());
        }

        /// <summary>
        /// Copies the name map and the top-level value list into a new item. The namespaces list is
        /// not copied, and list values are shared with the source item.
        /// </summary>
        public static MirorelItem Copy(MirorelItem d) {
            if (d == null) {
                return null;
            }
            MirorelItem h = new MirorelItem(d.IsCaseSensitive());
           
            ColumnIndex j = h.GetAttributes();
           
            ObjectList k;
            DictionaryEnumerator l=AttributeKeys.@or(d.names);
            while (l.XtN()) {
                string m=(string)l.XtX();
                int p=(int)d.names.T(m);
                j.Y(m,p);
            } 
            k=h.GetValues();
            // Presizes the target list so each value can be written to the same index it had in
            // the source.
            k.D(d.values.f());
            for(int r=0;r<d.values.f();r++){
                k.w(d.values.h(r),r);
            }
            return h;
        }

        /// <summary>
        /// Copy the data from the item provided as a parameter to this one.
        /// If this item is empty, all the data is copied; otherwise the values are added by attribute name.
        /// </summary>
        /// <param name="d"> The item from which the data will be copied.  If the item parameter is null, nothing will be copied. </param>
        public void MergeFrom(MirorelItem d) {
            if (d == null) {
                return;
            }
            if (d.names == null || d.names.b() <= 0) {
                return;
            }
            // With no names of its own, this item takes the source's names, values and namespaces
            // as they stand, keeping the same indexes.
            if (this.names == null || this.names.b() <= 0) {
                if (this.names == null) {
                    this.names = new ColumnIndex();
                } else {
                    this.names.Clear();
                }
                DictionaryEnumerator i=AttributeKeys.@or(d.names);
                while(i.XtN()){
                    object m=i.XtX();
                    object p=d.names.T(m);
                    this.names.Y(m, p);
                }
                if (d.values != null) {
                    if (values == null) {
                        values = new ObjectList();
                    } else {
                        values.Clear();
                    }
                    foreach (object r in d.values) {
                        values.Add(r);
                    }
                }
                if (d.namespaces != null) {
                    if (namespaces == null) {
                        namespaces = new ObjectList();
                    } else {
                        namespaces.Clear();
                    }
                    foreach (object t in d.namespaces) {
                        namespaces.Add(t);
                    }
                }
            } else {
                // The slot array needs enough room for every value index, even when there are more
                // values than names.
                int s;
                s=d.names.b();
                if (d.values != null && d.values.f() > s) {
                    s = d.values.f();
                }
                ObjectList u = null;
                string[] w = new string[s];
                DictionaryEnumerator x=AttributeKeys.@or(d.names);
                while(x.XtN()){
                    string y=(string)x.XtX();
                    if (y == null) {
                        continue; // Should not happen
                    }
                    int z=(int)d.names.T(y);
                    // Indexes are placed into slots so names are merged in the source's index
                    // order. Indexes past the array are gathered in u.
                    if (z < s) {
                        w[z] = y;
                    } else {
                        if (u == null) {
                            u = new ObjectList();
                        }
                        u.Add(y);
                    }
                }
                int aa=d.values == null ? 0 : d.values.f();
                for (int ab = 0; ab < s; ab++) {
                    string ac = w[ab];
                    if (ac == null) { continue; } // Should not happen
                    // A name with no value at its index is merged as null.
                    SetValueByName(ac, ab<aa?d.values.h(ab):null);
                }

                // Names whose index lies beyond the values are added without a value.
                if (u != null) {
                   for (int ad = 0; ad < u.f(); ad++) {
                        // Each name is given its own index here, so its source index is not
                        // carried over.
                        SetValueByName((string) u.f(ad), null);
                    }
                }
            }
        }

        /// <summary>
        /// Create an empty new item that is case insensitive for the attribute names.
        /// </summary>
        public MirorelItem() {
            caseSensitive = false;
            namespaces = new ObjectList();
            this.names = new ColumnIndex();
            values = new ObjectList();
        }

        /// <summary>
        /// Create a new empty new item.
        /// </summary>
        /// <param name="isCaseSensitive"> A flag indicating if the item should be case sensitive for the attribute names. </param>
        public MirorelItem(bool isCaseSensitive) {
            caseSensitive=isCaseSensitive;
            namespaces = new ObjectList();
            this.names = new ColumnIndex();
            values = new ObjectList();
        }

        /// <summary>
        /// Create a new item with the given data structure for names, values, and namespaces.
        /// </summary>
        /// <param name="b">   A value specifying if the item is case sensitive </param>
        /// <param name="e">   A data structure of the names. </param>
        /// <param name="g">   A data structure of the values. </param>
        /// <param name="j">   A data structure of the namespaces. </param>
        public MirorelItem(bool b, ColumnIndex e, ObjectList g, ObjectList j) {
            caseSensitive = b;
            namespaces = j;
            this.names = e;
            values = g;
        }

        /// <summary>
        /// Determine if the item are case sensitive for its attribute names.
        /// </summary>
        /// <returns> <code>true</code> if the the item is case sensitive, <code>false</code> otherwise. </returns>
        public bool IsCaseSensitive() {
            return caseSensitive;
        }

        /// <summary>
        /// Set if the item is case sensitive or not for its attribute names.
        /// An item cannot be changed from case-sensitive to case-insensitive when it has attributes.
        /// </summary>
        /// <param name="d">   A boolean flag or <code> true </code> if the item is case sensitive, <code> false </code>otherwise </param>
        public void SetCaseSensitive(bool d) {
            // Case-insensitive items store lower-cased names, so existing mixed-case keys would
            // become unreachable once lookups are lower-cased.
            if (!d && this.names.b() > 0) {
                throw new ProviderException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
            }

            caseSensitive = d;
        }

        /// <summary>
        /// Get the data structure that contains the attribute names or keys.  They index the values.
        /// </summary>
        /// <returns>   The data structure object. </returns>
        public ColumnIndex GetAttributes() {
            return this.names;
        }

        /// <summary>
        /// Set the data structure that contains the attribute names or keys.  They index the values.
        /// </summary>
        /// <param name="d">   The new data structure. </param>
        public void SetAttributes(ColumnIndex d) {
            this.names = d;
        }

        /// <summary>
        /// Get the index of the attribute name.
        /// </summary>
        /// <param name="d">   The attribute name.</param>
        /// <returns> The index of the attribute or -1 if the attribute name is not found. </returns>
        public int GetIndex(string d) {
            if (this.names.ContainsKey(d)) {
                return (int) this.names.T(d);// An Integer
            }
            return -1;
        }

        /// <summary>
        /// Get the data structure that contains the values.
        /// </summary>
        /// <returns>   The data structure object. </returns>
        public ObjectList GetValues() {
            return values;
        }

        /// <summary>
        /// Set the attribute value at a specific index.
        /// </summary>
        /// <param name="d">   the new value of the attribute at that index </param>
        /// <param name="e">   the index </param>
        public void MapAttribute(string d, int e) {
            // Indexes run from 0 to 4096 inclusive. SetValueAt ignores values outside that range,
            // but this method throws.
            if (e < 0 || e > 4096) {
                throw new ProviderException("mirorel:item", "Invalid index " + e);
            }
            SetValueAt(d, e);
        }

        /// <summary>
        /// Add a value to the attribute at a specific index.
        /// </summary>
        /// <param name="d"> The value of the attribute </param>
        /// <param name="e"> the index of the attribute </param>
        /// <param name="g"> the position of the value in the list of values </param>
        public void AppendValue(string d, int e, int g) {
            if (e < 0 || e > 4096) {
                throw new ProviderException("mirorel:item", "Invalid index " + e);
            }
            object j;
            // The attribute at e must already hold a string or a list, otherwise this throws.
            j=GetValues().f(e);
            if (j is string) {
                // When value position 0 of a single string is written, the string is replaced
                // instead of becoming a list.
                if (g == 0) {
                    SetValueAt(d, e);
                } else {
                    // Turns the single string into a list, padded with nulls up to position g.
                    // Example: old "a" with g=3 gives ["a", null, null, d].
                    ObjectList k=new ObjectList();
                    k.Add((string) j);
                    while (k.f() < g) {
                        k.Add(null);
                    }
                    k.Add(d);
                    SetValueAt(k, e);
                }
            } else if (j is ObjectList) {
                ObjectList m=(ObjectList) j;
                // New values are only ever appended. An existing position below the list's length
                // is not overwritten.
                while (m.f() < g) {
                    m.Add(null);
                }
                m.Add(d);
                SetValueAt(m, e);
            } else {
                throw new ProviderException("mirorel:item", "Unknown data type at index: " + e);
            }
        }

        /// <summary>
        /// Set the attribute value at a specific index.
        /// A string and a list are both valid types.
        /// A list is expected for multi-values values.
        /// </summary>
        /// <param name="d">   the new value of the attribute at that index </param>
        /// <param name="e">   the index </param>
        public void SetValueAt(object d, int e) {
            // Indexes outside 0..4096 are silently ignored.
            if (e < 0 || e > 4096) {
                return;
            }
            // Grows the list so index e exists. Example: 3 values with e=5 give a size of 6.
            if (values.f() < (e + 1)) {
                values.D(e + 1);
            }
            values.w(d, e);
        }

        /// <summary>
        /// Get a value using the given attribute name.
        /// </summary>
        /// <param name="d">   the attribute name </param>
        /// <returns> the value of the attribute, or null if there is no attribute of that name </returns>
        public object GetValue(string d) {
            int e=this.IndexOfName(d);
            return GetValueByIndex(e);
        }

        /// <summary>
        /// Get a value at an index.
        /// </summary>
        /// <param name="d">   the attribute index </param>
        /// <returns> the value at the attribute index, or null if there is no attribute at that index </returns>
        public object GetValueByIndex(int d) {
            // A negative index, or one past the last value, gives null rather than throwing.
            if (d < 0 || (d + 1) > values.f()) {
                return null;
            } else {
                return values.f(d);
            }
        }

        /// <summary>
        /// Get the value using the attribute index and the value index.
        /// </summary>
        /// <param name="d">   the attribute index </param>
        /// <param name="e">   the value index </param>
        /// <returns> the value of the attribute, or null if there is no value at that index </returns>
        public string GetStringAt(int d, int e) {
            string g=null;
            if (d < 0 || (d + 1) > values.f()) {
                return null;
            }
            object j=values.f(d);
            // A plain string only answers value index 0. Any other index gives null.
            if (j is string && e == 0) {
                g = (string) j;
            } else if (j is ObjectList && ((ObjectList) j).f() > e) {
                g = (string) ((ObjectList) j).f(e);
            }
            return g;
        }

        /// <summary>
        /// Get the multi-values values using the attribute name.
        /// </summary>
        /// <param name="d">   the attribute name </param>
        /// <returns> the list of values of the attribute, or null if there is no values for that attribute name </returns>
        public ObjectList GetValueList(string d) {
            ObjectList e=null;
            object g = GetValue(d);
            // A single string is wrapped in a new list, so adding to that list leaves the item
            // unchanged. A stored list is returned as-is.
            if (g is string) {
                e = new ObjectList();
                e.Add(g);
            } else if (g is ObjectList) {
                e = (ObjectList) g;
            }
            return e;
        }

        /// <summary>
        /// Get a value using the given attribute name.
        /// This routine knows how to deal with multi-values values depending on how it is called.
        /// </summary>
        /// <param name="d"> The name of the attribute. </param>
        /// <param name="e"> The index of the value of the attribute. </param>
        /// <returns> The value of the attribute or null if there is not attribute of that name or the value index is out of bound. </returns>
        public object GetValueAt(string d, int e) {
            object g=GetValue(d);
            if (g is ObjectList) {
                ObjectList j=(ObjectList) g;
                // A negative index means no position was given. This is only accepted when there
                // is at most one value.
                if (j.f() > 1 && e < 0) {
                    throw new ProviderException("mirorel:item", "More than one value is available for the attribute '" + d + "'. Please be explicit by using a name of the form attrname#1.");
                }
                if (e < 0) {
                    e = 0;
                }
                g = e < j.f() ? j.f(e)
                 : null;
            } else if (e > 0) {
                g = null;
            }
            return g;
        }

        /// <summary>
        /// Set the value array.
        /// </summary>
        /// <param name="d"> the new value array </param>
        public void SetValues(ObjectList d) {
            values = d;
        }

        /// <summary>
        /// Get a list of namespaces.
        /// </summary>
        /// <returns> the list of namespaces </returns>
        public ObjectList GetNamespaces() {
            return namespaces;
        }

        /// <summary>
        /// Set a list of namespaces.
        /// </summary>
        /// <param name="d"> the list of namespaces </param>
        public void SetNamespaces(ObjectList d) {
            namespaces = d;
        }

        /// <summary>
        /// Add the attribute names that match the filter by namespace and name to the attribute map.
        /// </summary>
        /// <param name="d"> The filter </param>
        /// <param name="e"> The attribute map </param>
        /// <param name="g"> Unused flag. </param>
        public void ApplyFilter(AttributeFilter d, ColumnIndex e, bool g) {
            DictionaryEnumerator h=AttributeKeys.@or(this.names);
            while (h.XtN()) {
                int i = 0;
                bool j = false;
                bool k = false;
                string m=(string) h.XtX();
                string r = "";
                string t = "";
                // The text before the first colon is the namespace. A colon that comes after an
                // '@' is not treated as a namespace separator.
                i = m.IndexOf(':');
                int s = m.IndexOf('@');
                
                if(i != -1) {
                    if (s >= 0 && i > s) {
                        i = -1;
                    }
                }
                
                if (i != -1) {
                    r = StringSlicer.T(m, 0, i);
                    t = StringSlicer.T(m, i + 1);
                   
                } else {
                    t = m;
                }

                if (d.x != null) {
                    if (WildcardMatcher.MatchesCore(r, d.x)) {
                        j = true;
                    }
                } else {
                    if (r.Equals("")) {
                         j = true;
                    }
                    // A null d.K does not match the "*" pattern here.
                    if (ServerModeRules.IsSupportedOperation(5) && "*".Equals(d.K)) {
                        j = true;
                    }
                }
                if (d.K != null) {
                    if (d.H) {
                        if (WildcardMatcher.MatchesCore(t, d.K)) {
                            k = true;
                        }
                    } else {
                        if (d.K.Equals(t)) {
                            k = true;
                        }
                    }
                }
                // Both the namespace and the name must match. When d.X is set, matches are found
                // but not added.
                if (j & k) {
                    if (!d.X) {
                        e.Y(m, "");
                    }
                }
            }
        }

        /// <summary>
        /// Get the attribute index by name
        /// 
        /// Returns -1 if not found.
        /// </summary>
        /// <param name="d"> The name of the attribute. </param>
        public int IndexOfName(string d) {
            return FindIndex(d, false);
        }

        /// <summary>
        /// Get the attribute index by name
        /// 
        /// Returns -1 if not found.
        /// </summary>
        /// <param name="d"> The name of the attribute. </param>
        /// <param name="e"> Should we disable the case insensitive search for an attribute name. </param>
        public int FindIndex(string d, bool e) {
            int g=-1;
            if (this.names.b() <= 0) {
                return g;
            }
            if (d == null) {
                return g;
            }

            if (d.Length <= 0) {
                return g;
            }

            g = LookupIndex(d);

            // Only retried when the item is case-insensitive and the caller allows it. The retry
            // is skipped if lower-casing does not change the name.
            if (g == -1 && !caseSensitive && !e) {
                // The item is not case-sensitive, so try again with the lower case name.
                string h=AttributeKeys.b(d);
                if (!d.Equals(h)) {
                    g = LookupIndex(h);
                }
            }
            return g;
        }

        // index is >= 0 if we can find the attribute else returns -1 if its not there.
        private int LookupIndex(string d) {
            object e = this.names.T(d);
            // Names that already contain a colon are looked up only as given. Others try each
            // namespace in order, and the first hit wins.
            if (e==null && d.IndexOf(':') == -1) {
                // Maybe the attribute name doesn't include the namespace, so look for it with each namespace in order.
                if (namespaces != null) {
                    for (int g = 0; g < namespaces.f(); g++) {
                        string h = (string) namespaces.h(g);
                        e = this.names.T(h + ":" + d);
                        if (e != null) {
                            break;
                        }
                    }
                }
            }
            if (e == null) {
                return -1;
            } else {
                return (int) e;
            }
        }

        /// <summary>
        /// Set an attribute value, optionally at a value index.
        /// </summary>
        /// <param name="d"> The attribute name. </param>
        /// <param name="e"> The new value for the attribute. </param>
        /// <param name="g"> The index for the list of values. </param>
        /// <param name="h"> Unused flag. </param>
        /// <returns> always true </returns>
        public bool TrySetValue(string d, string e, int g, bool h) {
            this.SetIndexedValue(d, e, g);
            return true;
        }

        /// <summary>
        /// Set an attribute name index and add the value.
        /// If the attribute already has a value, the new value is added to its list of values.
        /// </summary>
        /// <param name="d"> The attribute name. </param>
        /// <param name="e"> The new value for the attribute. </param>
        public void SetValue(string d, string e) {
            if (this.emptySlots == null) {
                this.emptySlots = new ItemList<int>();
            }
            if (!caseSensitive) {
                // Names are stored lower-case in case-insensitive items, which is why FindIndex
                // does not need its lower-case retry here.
                d = AttributeKeys.b(d); // make it lower case.
            }
            int g=FindIndex(d, !caseSensitive);
            if (g == -1) {
                // New attributes take the next index, equal to the current name count, so indexes
                // stay dense as long as none are removed.
                g = this.names.b();
                this.names.Y(d, g);
                SetValueAt(e, g);
                if (e == null) {
                    this.emptySlots.Add(g);
                    hasEmptySlots = true;
                }
            } else {
                object j=null;

                if (values.f() > g) {
                    j = values.f(g);
                }

                // A null at g is either a value set to null on purpose or a slot that was never
                // filled. emptySlots tells them apart.
                if (j == null) {
                    // Check to see if this is a null valued attr, set. 
                    int i=hasEmptySlots ? this.emptySlots.IndexOf(g) : -1;
                    if (i >= 0) {
                        // The earlier null is kept as value 0, so the new value becomes value 1.
                        ObjectList k=new ObjectList();
                        k.Add(null);
                        k.Add(e);
                        SetValueAt(k, g);
                        this.emptySlots.a(i);
                        if (this.emptySlots.Y() == 0) {
                            hasEmptySlots = false;
                        }
                    } else {
                        SetValueAt(e, g);
                        if (e == null) {
                            this.emptySlots.Add(g);
                            hasEmptySlots = true;
                        }
                    }
                } else {
                    if (j is string) {
                        ObjectList l=new ObjectList();
                        l.Add(j);
                        l.Add(e);
                        SetValueAt(l, g);
                    } else if (j is ObjectList) {
                        ((ObjectList) j).Add(e);
                    }
                }
            }
        }

        // This routine supports multi-values values
        /// <summary>
        /// Set the attribute value at an index in the list of values of the attribute.
        /// </summary>
        /// <param name="d"> The attribute name. </param>
        /// <param name="e"> The new value for the attribute. </param>
        /// <param name="g"> The index for the list of values. </param>
        public void SetIndexedValue(string d, string e, int g) {
            // An index of -1 means a plain set that replaces the whole value.
            if (g == -1) {
                SetValueByName(d, e);
                return;
            }
            object h=null;
            int i=this.IndexOfName(d);
            // A new attribute at value index 0 is just created. Its value is then written again by
            // the final branch below.
            if (i == -1 && g == 0) {
                SetValueByName(d, e);
            } else if (i != -1) {
                if (values.f() > i) {
                    h = values.f(i);
                }
            }

            if (h is ObjectList || g > 0) {
                ObjectList j=null;
                // A single value or null becomes element 0, padded with nulls up to position g.
                // Example: "a" with g=2 gives ["a", null, e].
                if (!(h is ObjectList)) {
                    j = new ObjectList();
                    j.Add(h);
                    while (j.f() < g) {
                        j.Add(null);
                    }
                    j.Add(e);
                    SetValueByName(d, j);
                } else {
                    j = (ObjectList) h;
                    // Pads so position g exists, then overwrites that position instead of
                    // appending.
                    while (j.f() <= g) {
                        j.Add(null);
                    }
                    j.S(g, e);
                }
            } else {
                SetValueByName(d, e);
            }
        }

        /// <summary>
        /// Set the attribute name index and the attribute value.
        /// </summary>
        /// <param name="d"> The attribute name. </param>
        /// <param name="e"> The new value for the attribute. </param>
        public void SetValueByName(string d, object e) {
            if (!caseSensitive) {
                d = AttributeKeys.b(d); // make it lower case.
            }
            int g=this.IndexOfName(d);
            if (g == -1) {
                g = this.names.b();
                this.names.Y(d, g);
            }
            SetValueAt(e, g);
        }

        /// <summary>
        /// Remove values from the value array but not from the attribute name array
        /// </summary>
        /// <param name="d">   The attribute names whose values are removed, or null to remove all values. </param>
        public void ClearValues(ObjectList d) {
            // With null, every value is dropped but the name indexes stay, so names keep their
            // positions.
            if (d == null) {
                values = new ObjectList();
                this.emptySlots = new ItemList<int>();
                hasEmptySlots = false;
            } else {
                for (int e = 0; e < d.f(); e++) {
                    string g=!caseSensitive ? AttributeKeys.b((string) d.h(e)) : (string) d.h(e);
                    int h=FindIndex(g, !caseSensitive);
                    if (h != -1 && values.f() > h) {
                        values.w(null, h);
                        int i = hasEmptySlots ? this.emptySlots.IndexOf(h) : -1;
                        if (i >= 0) {
                            this.emptySlots.a(i);
                            if (this.emptySlots.Y() == 0) {
                                hasEmptySlots = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return a string listing the values of this item by index
        /// </summary>
        public override string ToString() {
            TextBuffer j=new TextBuffer();
            for (int d = 0; d < values.f(); d++) {
                // A slot holding an ObjectList is shown as its values joined by commas.
                string e;
                object v = values.h(d);
                if (v is ObjectList) {
                    e = "";
                    int n = 0;
                    foreach (object p in (ObjectList) v) {
                        e += (n++ > 0 ? ", " : "") + p;
                    }
                } else {
                    e = (string) v;
                }
                j.Append("[").Append(d).Append("]").Append("=");
                j.Append(e);
                j.Append("\r\n");
            }
            return j.ToString();
        }
    }
}
