/*
 * Stores named attribute values in slots: keyIndex maps each name to an int slot, and values holds
 * at that slot one string, an ItemList2 of several values, or null. Writers such as SetItemValue,
 * AddValue and SetIndexedAttr normalize the name when the bag is case-insensitive, find or append
 * a slot, and store through StoreAt, which grows values and limits slots to 0..4096. Readers
 * resolve a name through FindIndex and LookupIndex, which fall back to the normalized name and to
 * each namespace prefix. New names take the current key count as their slot, so slots must stay
 * numbered 0..n-1 without gaps.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    internal sealed partial class AttributeBag
    {
        /// <summary>
        /// Maps each attribute name to a boxed int slot in values. The name is stored normalized
        /// when the bag is case-insensitive, and it may carry a "prefix:" part.
        /// </summary>
        private HeaderCollection keyIndex;
        /// <summary>
        /// One entry per slot: a string for a single value, an ItemList2 when the attribute has
        /// several values, or null when cleared or set without a value.
        /// </summary>
        private ItemList2 values;
        /// <summary>
        /// Prefixes tried in list order when an unprefixed name is not found directly, as
        /// LookupIndex does.
        /// </summary>
        private ItemList2 namespaces;
        /// <summary>
        /// When false, names pass through ResourceHelper.ToNormalizedName before being stored or
        /// looked up.
        /// </summary>
        private bool caseSensitive;

        /// <summary>
        /// The copy receives the same keyIndex, values and namespaces objects, so a write through
        /// either bag is visible in the other; source must not be null.
        /// </summary>
        public static AttributeBag ShallowCopy (AttributeBag source) {
            return new AttributeBag(source.GetCaseSensitive(), source.keyIndex, source.values, source.GetNamespaces());
        }

        /// <summary>
        /// Builds a new key map and a new slot list, but copies each slot entry by reference, so an
        /// ItemList2 held in a slot is shared with the source. The copy's namespaces list is the
        /// empty one made by the constructor, not the source's prefixes.
        /// </summary>
        public static AttributeBag DeepCopy (AttributeBag source) {
            if (source == null) {
                return null;
            }
            AttributeBag copy = new AttributeBag(source.GetCaseSensitive());
            HeaderCollection map = copy.GetKeyIndex();
            ItemList2 list;
            
            //copy the map
            AttributeEnumerator keys = ResourceHelper.GetUserInfo(source.keyIndex);
            while (keys.HasNext()) {
                string key = (string)keys.Next();
                int index = (int)source.keyIndex.Get(key);
                map.Put(key, (object)index);
            }
            
            //copy the values
            list = copy.GetValues();
            // Sizing the list first lets Set write each slot by position.
            list.SetSize(source.values.Size());
            for (int j = 0; j < source.values.Size(); j++) {
                list.Set(source.values.Get(j), j);
            }
            return copy;
        }

        /// <summary>
        /// Works in one of two modes. When this bag has no keys, the source's key map is copied
        /// entry by entry, and its values and namespaces replace this bag's lists, each only when
        /// the source has one. Otherwise every source attribute is merged in by name through
        /// SetItemValue, so it lands on this bag's own slot numbers. A source without keys leaves
        /// this bag unchanged.
        /// </summary>
        public void CopyFrom (AttributeBag source) {
            if (source == null) {
                return;
            }
            if (source.keyIndex == null || source.keyIndex.Size() <= 0) {
                return;
            }
            // Replace mode keeps the source's slot numbers, so the copied keys still match the
            // copied values.
            if (keyIndex == null || keyIndex.Size() <= 0) {
                if (keyIndex == null) {
                    keyIndex = new HeaderCollection();
                }
                else {
                    keyIndex.Clear();
                }
                AttributeEnumerator keys = ResourceHelper.GetUserInfo(source.keyIndex);
                while (keys.HasNext()) {
                    object key = keys.Next();
                    object index = source.keyIndex.Get(key);
                    keyIndex.Put(key, index);
                }
                if (source.values != null) {
                    if (values == null) {
                        values = new ItemList2();
                    }
                    else {
                        values.Clear();
                    }
                    foreach(object value in source.values) {
                        values.Add(value);
                    }
                }
                if (source.namespaces != null) {
                    if (this.namespaces == null) {
                        this.namespaces = new ItemList2();
                    }
                    else {
                        this.namespaces.Clear();
                    }
                    foreach(object ns in source.namespaces) {
                        this.namespaces.Add(ns);
                    }
                }
            }
            else {
                // In merge mode, size is the larger of the source key count and the source value
                // count, so keysByIndex can hold every key whose slot falls within either.
                int size = source.keyIndex.Size();
                if (source.values != null && source.values.Size() > size) {
                    size = source.values.Size();
                }
                ItemList2 extraKeys = null;
                string[] keysByIndex = new string[size];
                int valueCount;
                AttributeEnumerator keys = ResourceHelper.GetUserInfo(source.keyIndex);
                while (keys.HasNext()) {
                    string key = (string)keys.Next();
                    if (key != null) {
                        int index = (int)source.keyIndex.Get(key);
                        // Keys whose slot lies beyond size are set aside. Example: keys at slots 0
                        // and 5 with three values give size 3, so the key at slot 5 goes to
                        // extraKeys.
                        if (index < size) {
                            keysByIndex[index] = key;
                        }
                        else {
                            if (extraKeys == null) {
                                extraKeys = new ItemList2();
                            }
                            extraKeys.Add((object)key);
                        }
                    }
                }
                valueCount = source.values == null ? 0 : source.values.Size();
                for (int o = 0; o < size; o++) {
                    string key = keysByIndex[o];
                    if (key != null) {
                        // A key whose slot lies past the end of the source values is merged with
                        // null. Example: keys a:0 and b:1 with values ["x"] set a to "x" and b to
                        // null.
                        SetItemValue(key, o < valueCount ? source.values.Get(o) : null);
                    }
                }
                if (extraKeys != null) {
                    for (int q = 0; q < extraKeys.Size(); q++) {
                        // Extra keys have no value inside the source's range and are merged as
                        // null.
                        SetItemValue((string)extraKeys.GetAt(q), (object)null);
                    }
                }
            }
        }

        public AttributeBag () {
            caseSensitive = false;
            this.namespaces = new ItemList2();
            keyIndex = new HeaderCollection();
            values = new ItemList2();
        }

        public AttributeBag (bool isCaseSensitive) {
            caseSensitive = isCaseSensitive;
            this.namespaces = new ItemList2();
            keyIndex = new HeaderCollection();
            values = new ItemList2();
        }

        /// <summary>
        /// Keeps the given objects as they are, without copying; ShallowCopy relies on this to
        /// share state.
        /// </summary>
        public AttributeBag (bool isCaseSensitive, HeaderCollection index, ItemList2 valueList, ItemList2 namespaceList) {
            caseSensitive = isCaseSensitive;
            this.namespaces = namespaceList;
            keyIndex = index;
            values = valueList;
        }

        public bool GetCaseSensitive () {
            return caseSensitive;
        }

        /// <summary>
        /// Switching to case-sensitive is always allowed. Switching back is refused once any key
        /// exists, because keys stored while case-sensitive were not normalized, and
        /// case-insensitive lookups expect normalized names.
        /// </summary>
        public void SetCaseSensitive (bool value) {
            if (!value && keyIndex.Size() > 0) {
                throw new MIRORELException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
            }
            caseSensitive = value;
        }

        public HeaderCollection GetKeyIndex () {
            return keyIndex;
        }

        public void SetKeyIndex (HeaderCollection index) {
            keyIndex = index;
        }

        /// <summary>
        /// Exact lookup only: unlike FindIndex, it tries neither the normalized name nor any
        /// namespace prefix. Returns -1 when the name is absent.
        /// </summary>
        public int FindKeyIndex (string name) {
            if (keyIndex.ContainsKey(name)) {
                return (int)keyIndex.Get(name);
            }
            return -1;
        }

        public ItemList2 GetValues () {
            return values;
        }

        /// <summary>
        /// Unlike StoreAt, which silently ignores an out-of-range slot, this throws for slots below
        /// 0 or above 4096.
        /// </summary>
        public void SetIndexedValue (string value, int index) {
            if (index < 0 || index > 4096) {
                throw new MIRORELException("mirorel:item", "Invalid index " + index);
            }
            StoreAt(value, index);
        }

        /// <summary>
        /// Puts value at a position within the slot's value list. A single string is replaced when
        /// position is 0; otherwise it becomes a list padded with nulls so the value lands at
        /// position, e.g. "x" with position 3 gives ["x", null, null, value]. An existing list is
        /// padded to position and the value appended, so if the list is already longer, the value
        /// goes to the end. Any other slot content, null included, throws.
        /// </summary>
        public void AppendValueAt (string value, int index, int position) {
            if (index < 0 || index > 4096) {
                throw new MIRORELException("mirorel:item", "Invalid index " + index);
            }
            object existing = values.GetAt(index);
            if (existing is string) {
                if (position == 0) {
                    StoreAt(value, index);
                }
                else {
                    ItemList2 list = new ItemList2();
                    list.Add((object)(string)existing);
                    while (list.Size() < position) {
                        list.Add((object)null);
                    }
                    list.Add((object)value);
                    StoreAt(list, index);
                }
            }
            else {
                if (existing is ItemList2) {
                    ItemList2 list = (ItemList2)existing;
                    while (list.Size() < position) {
                        list.Add((object)null);
                    }
                    list.Add((object)value);
                    // The list is changed in place; storing it again keeps the slot pointing at
                    // it.
                    StoreAt(list, index);
                }
                else {
                    throw new MIRORELException("mirorel:item", "Unknown data type at index: " + index);
                }
            }
        }

        /// <summary>
        /// Slots below 0 or above 4096 are dropped without error. The list is first grown to index
        /// + 1 so Set can address the slot; e.g. size 2 and index 4 grow it to 5.
        /// </summary>
        public void StoreAt (object value, int index) {
            if (index < 0 || index > 4096) {
                return;
            }
            if (values.Size() < index + 1) {
                values.SetSize(index + 1);
            }
            values.Set(value, index);
        }

        /// <summary>
        /// An unknown name gives index -1, which GetValueAt turns into null.
        /// </summary>
        public object GetAttrValue (string name) {
            int index = GetIndex(name);
            return GetValueAt(index);
        }

        /// <summary>
        /// Any slot outside the list, -1 included, gives null rather than an exception.
        /// </summary>
        public object GetValueAt (int index) {
            if (index < 0 || index + 1 > values.Size()) {
                return null;
            }
            return values.GetAt(index);
        }

        /// <summary>
        /// A single-string slot answers only position 0. A list slot answers any position below its
        /// size, and a null list entry comes back as null.
        /// </summary>
        public string GetStringAt (int index, int position) {
            string result = null;
            if (index < 0 || index + 1 > values.Size()) {
                return null;
            }
            object value = values.GetAt(index);
            if (value is string && position == 0) {
                result = (string)value;
            }
            else {
                if (value is ItemList2 && ((ItemList2)value).Size() > position) {
                    result = (string)((ItemList2)value).GetAt(position);
                }
            }
            return result;
        }

        /// <summary>
        /// A single string is wrapped in a new list, so changing that list leaves the bag
        /// unchanged. A list slot is returned itself, so changing it changes the bag.
        /// </summary>
        public ItemList2 GetValueList (string name) {
            ItemList2 result = null;
            object value = GetAttrValue(name);
            if (value is string) {
                result = new ItemList2();
                result.Add(value);
            }
            else {
                if (value is ItemList2) {
                    result = (ItemList2)value;
                }
            }
            return result;
        }

        /// <summary>
        /// A negative position means no position was given: it is refused for a list of two or more
        /// values and gives the first entry of a one-value list. A string slot answers only
        /// position 0 or a negative one. Example: ["a","b"] gives "b" for position 1, null for 5,
        /// and throws for -1.
        /// </summary>
        public object GetValue (string name, int position) {
            object value = GetAttrValue(name);
            if (value is ItemList2) {
                ItemList2 list = (ItemList2)value;
                if (list.Size() > 1 && position < 0) {
                    throw new MIRORELException("mirorel:item", "More than one value is available for the attribute '" + name + "'. Please be explicit by using a name of the form attrname#1.");
                }
                if (position < 0) {
                    position = 0;
                }
                value = position < list.Size() ? list.GetAt(position) : null;
            }
            else {
                if (position > 0) {
                    value = null;
                }
            }
            return value;
        }

        public void SetValues (ItemList2 list) {
            values = list;
        }

        public ItemList2 GetNamespaces () {
            return this.namespaces;
        }

        public void SetNamespaces (ItemList2 list) {
            this.namespaces = list;
        }

        /// <summary>
        /// Adds every stored name whose prefix and local name both satisfy key to matches, with an
        /// empty string as value, unless key is Excluded. Names split at the first colon, except
        /// when an '@' comes before it. Example: "ns:id" splits into "ns" and "id", while
        /// "user@host:80" stays whole with no prefix.
        /// </summary>
        public void CollectMatches (ColumnKey key, HeaderCollection matches, bool option) {
            AttributeEnumerator keys = ResourceHelper.GetUserInfo(keyIndex);
            while (keys.HasNext()) {
                int colon = 0;
                bool namespaceMatches = false;
                bool nameMatches = false;
                string fullName = (string)keys.Next();
                string prefix = "";
                string localName = "";
                colon = fullName.IndexOf(':');
                if (colon != -1) {
                    int at = fullName.IndexOf('@');
                    if (at >= 0 && colon > at) {
                        colon = -1;
                    }
                }
                if (colon != -1) {
                    prefix = StringHelper.Substring(fullName, 0, colon);
                    localName = StringHelper.Substring(fullName, colon + 1);
                }
                else {
                    localName = fullName;
                }
                // With a namespace pattern, the prefix must glob-match it. Without one, only
                // unprefixed names qualify, or every name when feature 5 is enabled and the name
                // pattern is "*".
                if (key.NamespacePattern != null) {
                    if (GlobMatcher.IsMatch(prefix, key.NamespacePattern)) {
                        namespaceMatches = true;
                    }
                }
                else {
                    if (prefix.Equals("")) {
                        namespaceMatches = true;
                    }
                    if (ServerModeRules.IsFeatureEnabled(5) && key.NamePattern.Equals("*")) {
                        namespaceMatches = true;
                    }
                }
                // A missing name pattern matches nothing. With UseWildcards the local name is
                // glob-matched; otherwise it must equal the pattern exactly, case included.
                if (key.NamePattern != null) {
                    if (key.UseWildcards) {
                        if (GlobMatcher.IsMatch(localName, key.NamePattern)) {
                            nameMatches = true;
                        }
                    }
                    else {
                        if (key.NamePattern.Equals(localName)) {
                            nameMatches = true;
                        }
                    }
                }
                if (namespaceMatches & nameMatches && !key.Excluded) {
                    matches.Put(fullName, "");
                }
            }
        }

        public int GetIndex (string name) {
            return FindIndex(name, false);
        }

        /// <summary>
        /// Tries the name as given, directly and then under each namespace prefix. Only for a
        /// case-insensitive bag with exactOnly false does it then try the normalized name, if that
        /// differs. An empty map or a null or empty name gives -1 at once.
        /// </summary>
        public int FindIndex (string name, bool exactOnly) {
            int index = -1;
            if (keyIndex.Size() <= 0 || name == null || name.Length <= 0) {
                return index;
            }
            index = LookupIndex(name);
            if (index == -1 && caseSensitive == false && !exactOnly) {
                string normalized;
                normalized = ResourceHelper.ToNormalizedName(name);
                if (!name.Equals(normalized)) {
                    index = LookupIndex(normalized);
                }
            }
            return index;
        }

        /// <summary>
        /// An unprefixed name that is not a key is retried as "ns:name" for each namespace in
        /// order, and the first hit wins. Example: namespaces ["a","b"] with name "id" try "id",
        /// "a:id", then "b:id".
        /// </summary>
        private int LookupIndex (string name) {
            object index = keyIndex.Get(name);
            if (index == null && name.IndexOf(':') == -1 && this.namespaces != null) {
                for (int d = 0; d < this.namespaces.Size(); d++) {
                    string ns = (string)this.namespaces.Get(d);
                    index = keyIndex.Get(ns + ":" + name);
                    if (index != null) {
                        break;
                    }
                }
            }
            if (index == null) {
                return -1;
            }
            return (int)index;
        }

        /// <summary>
        /// Delegates to SetIndexedAttr and reports true.
        /// </summary>
        public bool SetAttrAt (string name, string value, int position, bool option) {
            SetIndexedAttr(name, value, position);
            return true;
        }

        /// <summary>
        /// Slots that AddValue filled with a null value, in the order they were nulled. The next
        /// AddValue to such a slot keeps that null as the first list entry instead of overwriting
        /// it.
        /// </summary>
        internal ItemQueue<int> OverflowIndexes;
        /// <summary>
        /// True while OverflowIndexes holds any slot; lets AddValue skip the search when nothing is
        /// pending.
        /// </summary>
        internal bool HasOverflow = false;

        /// <summary>
        /// Appends a value rather than replacing one: a new name gets the next slot, a string slot
        /// becomes a two-value list, and a list slot grows. Example: AddValue("a", null) followed
        /// by AddValue("a", "x") leaves slot a as a list of null and "x".
        /// </summary>
        public void AddValue (string name, string value) {
            if (OverflowIndexes == null) {
                OverflowIndexes = new ItemQueue<int>();
            }
            if (!caseSensitive) {
                name = ResourceHelper.ToNormalizedName(name);
            }
            // For a case-insensitive bag the name is already normalized, so exactOnly skips a
            // second normalization.
            int index = FindIndex(name, caseSensitive == false);
            if (index == -1) {
                // The new slot number equals the key count, which holds only while slots are
                // numbered 0..n-1.
                index = keyIndex.Size();
                keyIndex.Put(name, (object)index);
                StoreAt(value, index);
                if (value == null) {
                    OverflowIndexes.Add((object)index);
                    HasOverflow = true;
                }
            }
            else {
                object existing = null;
                if (values.Size() > index) {
                    existing = values.GetAt(index);
                }
                // A null slot that AddValue did not null, such as one cleared by ClearAttrs,
                // simply takes the value.
                if (existing == null) {
                    int position = HasOverflow ? OverflowIndexes.IndexOf((object)index) : -1;
                    if (position >= 0) {
                        ItemList2 list = new ItemList2();
                        list.Add((object)null);
                        list.Add((object)value);
                        StoreAt(list, index);
                        OverflowIndexes.RemoveIndex(position);
                        if (OverflowIndexes.Size() == 0) {
                            HasOverflow = false;
                        }
                    }
                    else {
                        StoreAt(value, index);
                        if (value == null) {
                            OverflowIndexes.Add((object)index);
                            HasOverflow = true;
                        }
                    }
                }
                else {
                    if (existing is string) {
                        ItemList2 list = new ItemList2();
                        list.Add(existing);
                        list.Add((object)value);
                        StoreAt(list, index);
                    }
                    else {
                        if (existing is ItemList2) {
                            ((ItemList2)existing).Add((object)value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets one value of a possibly multi-valued attribute. Position -1 replaces the whole
        /// slot, and position 0 on a single string or a missing name replaces or creates it.
        /// Otherwise a single value is wrapped and padded so value lands at position, e.g. "x" with
        /// position 2 gives ["x", null, value]. An existing list is padded as needed and written in
        /// place at position.
        /// </summary>
        public void SetIndexedAttr (string name, string value, int position) {
            if (position == -1) {
                SetItemValue(name, (object)value);
                return;
            }
            object existing = null;
            int index = GetIndex(name);
            if (index == -1 && position == 0) {
                SetItemValue(name, (object)value);
            }
            else {
                if (index != -1 && values.Size() > index) {
                    existing = values.GetAt(index);
                }
            }
            if (existing is ItemList2 || position > 0) {
                ItemList2 list = null;
                if (!(existing is ItemList2)) {
                    list = new ItemList2();
                    list.Add(existing);
                    while (list.Size() < position) {
                        list.Add((object)null);
                    }
                    list.Add((object)value);
                    SetItemValue(name, (object)list);
                }
                else {
                    list = (ItemList2)existing;
                    // Padding while size <= position makes position a valid index before SetAt;
                    // e.g. a one-entry list with position 3 grows to four entries.
                    while (list.Size() <= position) {
                        list.Add((object)null);
                    }
                    list.SetAt(position, (object)value);
                }
            }
            else {
                SetItemValue(name, (object)value);
            }
        }

        /// <summary>
        /// Replaces the whole slot of name, creating the key at the next slot number when it is
        /// missing.
        /// </summary>
        public void SetItemValue (string name, object value) {
            if (!caseSensitive) {
                name = ResourceHelper.ToNormalizedName(name);
            }
            int index = GetIndex(name);
            if (index == -1) {
                index = keyIndex.Size();
                keyIndex.Put(name, (object)index);
            }
            StoreAt(value, index);
        }

        /// <summary>
        /// A null list empties every slot but keeps all keys mapped, so later lookups find the
        /// names and return null. Otherwise each named slot is set to null, and names not found or
        /// past the list end are skipped.
        /// </summary>
        public void ClearAttrs (ItemList2 names) {
            if (names == null) {
                values = new ItemList2();
                return ;
            }
            else {
                for (int c = 0; c < names.Size(); c++) {
                    string name = !caseSensitive ? ResourceHelper.ToNormalizedName((string)names.Get(c)) : (string)names.Get(c);
                    int index = FindIndex(name, caseSensitive == false);
                    if (index != -1 && values.Size() > index) {
                        values.Set(null, index);
                    }
                }
            }
        }

        public override string ToString () {
            TextBuilder2 builder = new TextBuilder2();
            for (int c = 0; c < values.Size(); c++) {
                // A slot may hold a single string, a list of strings (shown joined by commas), or
                // null.
                object value = values.Get(c);
                if (value is ItemList2) {
                    value = string.Join(", ", ((ItemList2)value).ToArray());
                }
                // Example: slot 2 holding a list of "a" and "b" prints "[2]=a, b" followed by CR
                // LF.
                builder.Append("[").Append((object)c).Append("]").Append("=");
                builder.Append(value);
                builder.Append("\r\n");
            }
            return builder.ToString();
        }
    }
}
