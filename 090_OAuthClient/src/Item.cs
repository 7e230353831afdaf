using System;

namespace OAuthClient
{
    /// <summary>
    /// An Item represents the contents of a row of tabular result data.
    /// Each Item has one or more attributes (aka. columns) where each attribute
    /// contains one or more named values.
    /// An item also has a set of extended or sub-items. Extensions generally
    /// contain related information like images associated with a product.
    /// </summary>
    internal partial class Item
    {
        /// <summary>
        /// A pointer to the internal storage for this item when it is hashtable based.
        /// </summary>
        private HashItem hashStorage;
        /// <summary>
        /// A pointer to the internal storage for this item when it is vector based.
        /// </summary>
        private AttributeBag vectorStorage;
        /// <summary>
        /// Indicates whether this item stores its attributes in a hashtable
        /// rather than in a vector.
        /// </summary>
        private bool hashBased = true;
        /// <summary>
        /// Indicates whether an Item method is being called externally or
        /// internally as a result of previous external call. Used to track inheritance.
        /// </summary>
        private bool inCall = false;
        /// <summary>
        /// The group name is the grouping name for this item. It represents a group
        /// of rows of tabular data. A group name is usually a table name or a join
        /// alias.
        /// </summary>
        public string Name;
        /// <summary>
        /// Contains the extended items.
        /// </summary>
        private PathList extensions = null;
        // Hashtable containing the item level attributes
        private HeaderCollection metadata = null;
    
        // -------------------------------------------------------------
        //  Constructors
        // -------------------------------------------------------------
        /// <summary>Construct an Item</summary>
        public Item() : this("anonymous", false, true) {
        }
        
        /// <summary>Construct an Item for the given group</summary>
        /// <param name="name">the group the item is in.</param>
        public Item(string name) : this(name, false, true) {
        }
    
        /// <summary>
        /// Construct an item for the given group
        /// </summary>
        /// <param name="name">the group the item is in.</param>
        /// <param name="caseSensitive">whether the item is case-sensitive.</param>
        /// <param name="useHash">whether we are constructing a hashtable based item or a vector based
        ///     item.</param>
        public Item(string name, bool caseSensitive, bool useHash) {
            Name = name;
            hashBased = useHash;
            if (useHash) {
                hashStorage = new HashItem(caseSensitive);
            }
            else {
                vectorStorage = new AttributeBag(caseSensitive);
            }
        }
        
        /// <summary>Construct an Item for the given group</summary>
        /// <param name="name">the group the item is in.</param>
        /// <param name="storage">The representation of the item's 
        /// attributes.</param>
        public Item(string name, HashItem storage) {
            Name = name;
            hashBased = true;
            hashStorage = storage;
        }
        
        /// <summary>Construct an Item for the given group</summary>
        /// <param name="name">the group the item is in.</param>
        /// <param name="storage">The representation of the item's 
        /// attributes.</param>
        public Item(string name, AttributeBag storage) {
            Name = name;
            hashBased = false;
            vectorStorage = storage;
        }
    
        // -------------------------------------------------------------
        //  Public methods
        // -------------------------------------------------------------
        /// <summary>
        /// Duplicate an item, optionally copying its extensions.
        /// </summary>
        /// <param name="source">the item to duplicate</param>
        /// <param name="copyExtensions">whether to also copy extensions</param>
        public static Item CloneItem(Item source, bool copyExtensions) {
            Item result = null;
            if (source.IsHashBased()) {
                // Hash storage is copied per value list. The vector storage uses the bag's deep
                // copy.
                result = new Item(source.Name, HashItem.Copy(source.hashStorage));
            }
            else {
                result = new Item(source.Name, AttributeBag.DeepCopy(source.vectorStorage));
            }
            
            // The extension items themselves are shared. Only the list that holds them is new.
            if (copyExtensions && source.extensions != null) {
                result.extensions = new PathList();
                result.extensions.AddAll(source.extensions);
            }
            if (source.metadata != null) {
                // Metadata goes through SetMetadata, so names are normalized again and empty
                // values are dropped, exactly as on a direct set.
                AttributeEnumerator keys = ResourceHelper.GetUserInfo(source.metadata);
                while (keys.MoveNext()) {
                    string key = (string)keys.GetCurrent();
                    result.SetMetadata(key, (string)source.metadata.Get(key));
                }
            }
            // The names list is shared with the source, not copied.
            result.SetValues(source.GetValues());
            return result;
        }
    
        /// <summary>
        /// Duplicate an item, sharing its attribute storage.
        /// </summary>
        /// <param name="source">the item to duplicate</param>
        /// <param name="shareExtensions">whether to also share extensions</param>
        public static Item Duplicate(Item source, bool shareExtensions) {
            string name = source.Name;
            bool isHash = source.IsHashBased();
            Item result = null;
            
            if (isHash) {
                HashItem storage = new HashItem(source.IsCaseSensitive());
                // SetAttributes adopts the source's own table, so the duplicate and the source
                // share their hash storage, and a write through either is seen by both. The
                // exception cannot occur on this branch, since the source is hash based.
                try {
                    storage.SetAttributes(source.GetAttributeHash());
                }
                catch (MelmeTro.MIRORELException) {
                }
                result = new Item(name, storage);
                // The names list is shared with the source, not copied.
                result.SetValues(source.GetValues());
            }
            else {
                // The vector branch takes a shallow copy of the bag, unlike the hash branch, which
                // shares the whole table.
                AttributeBag bag = AttributeBag.ShallowCopy(source.vectorStorage);
                result = new Item(name, bag);
            }
            if (shareExtensions) {
                // The same extension list object is shared, so adding or clearing extensions
                // through either item affects both.
                result.extensions = source.extensions;
            }
            return result;
        }
        
        /// <summary>
        /// Copy the given item's attributes into this item.
        /// </summary>
        /// <param name="source">the item to copy</param>
        /// <param name="shareExtensions">whether to also share extensions</param>
        public void AssignFrom(Item source, bool shareExtensions) {
            Name = source.Name;;
            if (source.IsHashBased()) {
                HashItem storage = new HashItem(source.IsCaseSensitive());
                try {
                    // Like Duplicate, this adopts the source's table by reference, so the two
                    // items share attribute storage from here on.
                    storage.SetAttributes(source.GetAttributeHash());
                }
                catch (MelmeTro.MIRORELException) {
                }
                hashBased = true;
                hashStorage = storage;
            }
            else {
                AttributeBag bag = AttributeBag.ShallowCopy(source.vectorStorage);
                Name = source.Name;;
                hashBased = false;
                vectorStorage = bag;
            }
            if (shareExtensions) {
                extensions = source.extensions;
            }
            // Runs after storage is replaced, so the names list applies to the new storage. The
            // list is shared with the source.
            this.SetValues( source.GetValues());
        }
    
        ///<summary><p> Duplicate the attributes of this item that match the filter.</p></summary>
        /// <param name="filter">Filter to match one or more attributes.</param>
        /// <param name="inherit">whether to include attributes of extensions also.
        /// </param><returns>a new item which is a duplicate of this item
        /// </returns>
        public virtual Item CloneAttributes(string filter, bool inherit) {
            bool caseSensitive = false;
            if (hashBased) {
                caseSensitive = hashStorage.IsCaseSensitive();
            }
            else {
                caseSensitive = vectorStorage.GetCaseSensitive();
            }
            Item result = new Item(Name, caseSensitive, hashBased);
            ItemList2 names = this.FindAttributes(filter, inherit);
            for (int i = 0; i < names.GetCount(); i++) {
                string attrName = (string)names.ElementAt(i);
                // Hash items copy every value through a new list. Vector items take a single
                // resolved value, so a multi-valued attribute there raises the "more than one
                // value" error.
                if (hashBased) {
                    result.AssignAttributeValues(attrName, new ItemList2((System.Collections.ICollection) this.FindValues(attrName, inherit)));
                }
                else {
                    result.SetAttribute(attrName, ResolveValue(attrName, inherit));
                }
            }
            return result;
        }
    
        /// <summary>
        /// Get the attribute case-sensitive flag value.
        /// </summary>
        /// <returns>whether it is case-sensitive</returns>
        public bool IsCaseSensitive() {
            if (hashBased) {
                return hashStorage.IsCaseSensitive();
            }
            else {
                return vectorStorage.GetCaseSensitive();
            }
        }
    
        /// <summary>
        /// Set the attribute case-sensitive flag to the given boolean.
        /// </summary>
        /// <param name="caseSensitive">whether item is case-sensitive
        /// </param>
        public void SetCaseSensitive(bool caseSensitive) {
            if (hashBased) {
                hashStorage.SetCaseSensitive(caseSensitive);
            }
            else {
                vectorStorage.SetCaseSensitive(caseSensitive);
            }
        }
    
        /// <summary>
        /// Add an extension to this item.
        /// </summary>
        /// <param name="extension">An Item extension.
        /// </param>
        public virtual void AddParent(Item extension) {
            // An extension already present is not added again. Lookups consult extensions in the
            // order they were added.
            if (extensions == null) {
                extensions = new PathList();
            }
            else if (extensions.Contains(extension)) {
                return;
            }
            extensions.Add(extension);
        }
    
        /// <summary>
        /// Gets the collection of extension items.
        /// </summary>
        /// <returns>The extensions.
        /// </returns>
        public virtual PathList GetParents() {
            // Created on first use, so the returned list can be added to directly and later
            // changes are seen by this item.
            if (extensions == null) {
                extensions = new PathList();
            }
            return extensions;
        }
    
        /// <summary>
        /// Set an item's extensions.
        /// </summary>
        /// <param name="list">A Vector of extensions.
        /// </param>
        public virtual void SetParents(PathList list) {
            extensions = list;
        }
    
        /// <summary>
        /// Clears the collection of extensions.
        /// </summary>
        public virtual void ClearParents() {
            if (extensions != null) {
                extensions.Clear();
            }
        }
    
        /// <summary>
        /// Add a value to an attribute, keeping any existing values.
        /// </summary>
        /// <param name="name">The attribute to set.</param>
        /// <param name="value">The value to set.
        /// </param>
        public virtual void AppendAttribute(string name, string value) {
            if (hashBased) {
                hashStorage.AddAttributeValue(name, value);
            }
            else {
                vectorStorage.AddValue (name, value);
            }
        }
    
        /// <summary>
        /// Removes the attributes matching the filter, or all attributes
        /// when the filter is null, "*" or "*:*".
        /// </summary>
        public virtual void RemoveAttributes(string filter) {
            ItemList2 names = null;
            // A null filter, "*" or "*:*" leaves names null, which the storages treat as removing
            // every attribute, without running a match.
            if (filter != null && !filter.Equals("*") && !filter.Equals("*:*")) {
                names = this.FindAttributes(filter, false);
            }
            if (hashBased) {
                hashStorage.RemoveAttributes(names);
            }
            else {
                vectorStorage.ClearAttrs(names);
            }
        }
    
        /// <summary>
        /// Return an attribute hash table. This method is useful for obtaining
        /// a collection of all the attributes present in this item.  For example,
        /// you could obtain a list of the item's attributed, meta attributes, or
        /// find out exactly which attributes are currently present in the item.
        /// </summary>
        ///<returns>a pointer to the actual attribute hash table (not a copy).</returns>
        /// <exception cref="MelmeTro.MIRORELException" />
        public HeaderCollection GetAttributeHash() {
            if (hashBased) {
                return hashStorage.GetAttributes();
            }
            else {
                throw new MelmeTro.MIRORELException("mirorelVectorItem", "The attribute hash is not available for the Vector items.");
            }
        }
    
        /// <summary>
        /// Returns the attribute names vector containing the case-sensitive
        /// or case-insensistive name of the attributes stored in the
        /// attribute hash table.
        /// The case of each item returned here will depend on whether the
        /// instance is currently case-sensitive or case-insensitive.
        /// </summary>
        /// <returns>a pointer to the actual attribute names vector (not a copy).</returns>
        public ItemList2 GetValues() {
            if (hashBased) {
                return hashStorage.GetValues();
            } else {
                return vectorStorage.GetNamespaces();
            }
        }
    
        /// <summary>
        /// Adds the specified attribute name to the attribute names vector.
        /// This method can be useful to establish the attribute name ordering
        /// when creating an Item manually, or to supply names of attributes
        /// where the value is null.
        /// </summary>
        /// <param name="name">
        /// The attribute name to set.
        /// </param>
        public void AddValue(string name) {
            this.GetValues().Add(name);
        }
    
    
        /// <summary>
        /// Set a vector containing the case-sensitive or case-insensistive name of
        /// the attributes stored in the attribute hash table.
        /// NOTE: Setting this vector does NOT cause any actual data to be stored
        /// in the hash table. It merely establishes the attribute name ordering vector.
        /// </summary>
        /// <param name="names">A Vector containing attribute hash table
        /// key names.
        /// </param>
        public void SetValues(ItemList2 names) {
            if (hashBased) {
                hashStorage.SetValues(names);
            }
            else {
                vectorStorage.SetNamespaces(names);
            }
        }
    
        /// <summary>
        /// Merge another item's attributes into this item.
        /// </summary>
        /// <param name="source">The Item whose attributes will be copied.</param>
        /// <param name="copyExtensions">Copy the extensions as well.</param>
        public virtual void MergeFrom(Item source, bool copyExtensions) {
            // This assumes both items use the same storage kind. When the source is vector based,
            // its hashStorage is null, and HashItem.MergeFrom then returns without changes.
            if (hashBased) {
                hashStorage.MergeFrom(source.hashStorage);
            }
            else {
                vectorStorage.CopyFrom(source.vectorStorage);
            }
            // Extensions are appended without a duplicate check, so merging twice lists the same
            // extension twice.
            if (copyExtensions && source.extensions != null) {
                if (extensions == null) {
                    extensions = new PathList();
                }
                extensions.AddAll(source.extensions);
            }
        }

        /// <summary>
        /// Gets the index of the given key in a vector based item.
        /// </summary>
        /// <param name="key">The key to look up.</param>
        /// <returns>The key index.</returns>
        public int IndexOfKey(string key) {
            if (hashBased) {
                throw new MelmeTro.MIRORELException("mirorelHashItem", "Using a key index is not applicable for a hashtable based item.");
            }
            return vectorStorage.FindKeyIndex(key);
        }
    
        /// <summary>Returns the value of an attribute with the specified attribute
        /// name key, searching the extensions as well.
        /// If the attribute has more than one value an exception is thrown.</summary>
        /// <param name="name">the attribute name whose value is to be retrieved</param>
        /// <returns>the value associated with the attribute, or null if not found</returns>
        public string GetValue(string name) {
            return ResolveValue (name, true);
        }
        
        /// <summary>Returns the value of an attribute with the specified attribute
        /// name key.
        /// If the attribute has more than one value an exception is thrown.</summary>
        /// <param name="name">the attribute name whose value is to be retrieved</param>
        /// <param name="inherit">search the extensions as well</param>
        /// <returns>the value associated with the attribute, or null if not found</returns>
        public virtual string ResolveValue(string name, bool inherit) {
            if (hashBased) {
                // The name is parsed first, so an indexed or pattern name such as "x#2" or "x#*"
                // is handled by the ColumnKey overload. A name that cannot be parsed returns null.
                ColumnKey key = ResourceHelper.GetCachedItem(name, (bool)hashStorage.IsCaseSensitive());
                if (key == null) {
                    return null;
                }
                return ResolveValue(key, inherit);
            }
            else {
                return (string)GetRawValue(name, inherit, -1);
            }
        }
        
        /// <summary>
        /// Returns the value of an attribute with the specified parsed attribute
        /// name. For a pattern the number of matching attributes is returned; for an
        /// indexed name the value at that index (or the value count for "#*").
        /// If an attribute has multiple values and no index is given an exception
        /// is thrown.
        /// </summary>
        ///<param name="key">The attribute name whose value is to be retrieved.</param>
        ///<param name="inherit">Search the extensions as well.</param>
        ///<returns>The value associated with the attribute, or null if not found.</returns>
        public virtual string ResolveValue(ColumnKey key, bool inherit) {
            // A pattern key returns the count of matching attribute names as a string, not a
            // value. With an index, "#*" (Index -1) returns the value count, and a numeric index
            // is 1-based: for "phone#2" over ["a","b","c"] the result is "b". An index past the
            // end returns null.
            string result = null;
            
            if (key.IsPattern) {
                HeaderCollection matches = new HeaderCollection();
                CollectAttributes(key, matches, inherit);
                result = "" + matches.GetCount();
            }
            else {
                ItemList2 values = this.FindValues(key.StorageName, inherit);
                
                if (values != null) {
                    if (key.HasIndex) {
                        if (key.Index == -1) {
                            result = "" + values.GetCount();
                        }
                        else {
                            if (values.GetCount() >= key.Index) {
                                result = (string)values.ElementAt(key.Index-1);
                            }
                        }
                    }
                    else {
                        // Without an index, a multi-valued attribute is rejected rather than
                        // silently returning one value. Callers that want the first value should
                        // use TryGetValue or an explicit "#1".
                        if (values.GetCount() > 1) {
                            throw new MelmeTro.MIRORELException("mirorel:item", 
                                    "More than one value is available for the attribute '" + key.LocalName + "'. Please be explicit by using a name of the form attrname#1.");
                        }
                        else if (values.GetCount() == 1) {
                            result = (string)values.ElementAt(0);
                        }
                    }
                }
            }
            return result;
        }
    
        /// <summary>
        /// Returns the value of an attribute with the specified attribute
        /// name key, also looking at the extensions.
        /// The attribute index should start from 1 not from zero.
        /// </summary>
        /// <param name="name">the attribute name whose value is to be retrieved.</param>
        /// <param name="index">The attribute index, starting from 1.</param>
        /// <returns>the value associated with the attribute, or null if not found.
        ///</returns>
        public string GetValueAt(string name, int index) {
            return GetAttributeValue(name, true, index);
        }
    
        /// <summary>
        /// Returns the value of an attribute with the specified attribute
        /// name key, and affording optional inheritance retrieval.
        /// The attribute index should start from 1 not from zero.
        /// </summary>
        /// <param name="name">the attribute name whose value is to be retrieved.</param>
        /// <param name="inherit">whether to also look for inherited attributes that match
        /// the name. (performance impact)</param>
        /// <param name="index">The attribute index, starting from 1.</param>
        /// <returns>the value associated with the attribute, or null if not found.</returns>
        public virtual string GetAttributeValue(string name, bool inherit, int index) {
            // The public index is 1-based. Zero is rejected and the index is shifted to the
            // 0-based form GetRawValue expects, so 1 reads the first value.
            if (index == 0) {
                throw new MelmeTro.MIRORELException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            }
            index--;
            string result = null;
            if (hashBased) {
                ColumnKey key = ResourceHelper.GetCachedItem(name, (bool)hashStorage.IsCaseSensitive());
                // This path takes its index from the parameter, so names that carry their own
                // index or pattern are rejected.
                if (key == null || key.HasIndex || key.IsPattern) {
                    throw new MelmeTro.MIRORELException("mirorel:item", "Invalid attribute name: '" + name + "'.");
                }
                result = (string)GetRawValue(key.StorageName, inherit, index);
            }
            else {
                result = (string)GetRawValue(name, inherit, index);
            }
            return result;
        }
        
        /// <summary>
        /// Returns the value of an attribute with the specified attribute
        /// index in a vector based item.
        /// </summary>
        /// <param name="index">the index of the attribute whose value is to be retrieved.</param>
        /// <returns>the value associated with the attribute, or null if not found.</returns>
        public virtual string GetValueByIndex(int index) {
            if (hashBased) {
                throw new MelmeTro.MIRORELException( 
                    "mirorelHashItem", 
                    "Using an index is not applicable for a hashtable based item.");
            }
            else {
                // A vector slot holds null, a single string or an ItemList2 of values.
                // Out-of-range indexes return null instead of throwing.
                if (index < 0 || index >= vectorStorage.GetValues().GetCount()) {
                    return null;
                }
                if (vectorStorage.GetValueAt(index) is ItemList2) {
                    throw new MelmeTro.MIRORELException("mirorel:item", "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");
                }
                else if (vectorStorage.GetValueAt(index) is string) {
                    return (string)vectorStorage.GetValueAt(index);
                }
                else if (vectorStorage.GetValueAt(index) == null) {
                    return null;
                } else {
                    throw new MelmeTro.MIRORELException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorStorage.GetValueAt(index).GetType().Name);
                }
            }
        }
    
        /// <summary>
        /// Returns the value of an attribute with the specified attribute
        /// index in a vector based item.
        /// </summary>
        /// <param name="index">the index of the attribute whose value is to be retrieved.</param>
        /// <param name="valueIndex">the index of the attribute value from 0 to n. This parameter is only valid for multi-valued attributes. Pass 0 for single value attributes.</param>
        /// <returns>the value associated with the attribute, or null if not found.</returns>
        public virtual string GetVectorValue(int index, int valueIndex) {
            if (hashBased) {
                throw new MelmeTro.MIRORELException("mirorelHashItem", 
                    "Using an index is not applicable for a hashtable based item.");
            }
            return vectorStorage.GetStringAt(index, valueIndex);
        }
        
        /// <summary>
        /// Returns the number of values associated with the given attribute,
        /// also looking at the extensions.
        /// </summary>
        /// <param name="name">the attribute whose value count is to be retrieved</param>
        /// <returns>the number of values associated with the attribute, or 0 if not found</returns>
        public int CountAttributeValues(string name) {
            return this.CountAttributeValues(name, true);
        }
    
        /// <summary>
        /// Returns the number of values associated with the given attribute,
        /// affording optional inheritance retrieval.
        /// </summary>
        /// <param name="name">the attribute whose value count is to be retrieved.</param>
        /// <param name="inherit">whether to also include inherited attributes that match
        /// the name. (performance impact)</param>
        /// <returns>the number of values associated with the attribute, or 0 if not found.</returns>
        public virtual int CountAttributeValues(string name, bool inherit) {
            int count = 0;
            ItemList2 values = null;
            bool caseSensitive;
            if (hashBased) {
                caseSensitive = hashStorage.IsCaseSensitive();
            }
            else {
                caseSensitive = vectorStorage.GetCaseSensitive();
            }
            if (hashBased) {
                ColumnKey key = ResourceHelper.GetCachedItem(name, (bool)caseSensitive);
                // For an indexed name such as "x#2", the result is 1 when at least two values
                // exist. Otherwise it is the full value count.
                if (key == null || key.IsPattern) {
                    throw new MelmeTro.MIRORELException("mirorel:item", 
                        "Invalid attribute name: '" + name + "'.");
                }
                values = this.FindValues(key.StorageName, inherit);
                if (values != null) {
                    if (key.HasIndex && values.GetCount() >= key.Index) {
                        count = 1;
                    }
                    else {
                        count = (int) values.GetCount();
                    }
                }
            }
            else {
                values = this.FindValues(name, inherit);
                if (values != null) {
                    count = (int) values.GetCount();
                }
            }
            return count;
        }
    
        /// <summary>
        /// Returns the number of values of the attribute at the given index
        /// in a vector based item.
        /// </summary>
        /// <param name="index">the attribute index.</param>
        /// <returns>the number of values, or 0 if not found.</returns>
        public virtual int CountValuesAt(int index) {
            if (hashBased) {
                throw new MelmeTro.MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            // Slot types count as follows: null is 0, a string is 1, and an ItemList2 is its own
            // size. An out-of-range index counts as 0.
            if (index < 0 || index >= vectorStorage.GetValues().GetCount()) {
                return 0;
            }
            else if (vectorStorage.GetValueAt(index) is ItemList2) {
                return ((ItemList2)vectorStorage.GetValueAt(index)).GetCount();
            }
            else if (vectorStorage.GetValueAt(index) is string) {
                return 1;
            }
            else if (vectorStorage.GetValueAt(index) == null) {
                return 0;
            }
            else {
                throw new MelmeTro.MIRORELException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorStorage.GetValueAt(index).GetType().Name);
            }
        }
    
        /// <summary>
        /// Returns the first value of an attribute with the specified attribute
        /// name key, affording optional inheritance retrieval.
        /// No exception will be thrown if the attribute does not exist or
        /// cannot be read, instead this function returns null.
        /// </summary>
        /// <param name="name">the attribute name whose value is to be retrieved.</param>
        /// <param name="inherit">whether to also look for inherited attributes that match
        /// the name. (performance impact)</param>
        /// <returns>the value associated with the attribute, or null if not found.
        ///</returns>
        public virtual string TryGetValue(string name, bool inherit) {
            try {
                // Index 0 is an explicit first position, so a multi-valued attribute returns its
                // first value here instead of raising the "more than one value" error that index
                // -1 would.
                return (string)GetRawValue(name, inherit, 0);
            }
            catch (MelmeTro.MIRORELException) {
                return null;
            }
        }
    
        /// <summary>
        /// Returns the list of values of the attribute with the given
        /// attribute name key, affording optional inheritance retrieval.
        /// No exception will be thrown if the
        /// attribute does not exist, instead this function returns null.
        /// </summary>
        /// <param name="name">the attribute name whose values are to be retrieved.</param>
        /// <param name="inherit">whether to also look for inherited attributes that match
        /// the name. (performance impact)</param>
        /// <returns>the values associated with the attribute, or null if not found.
        ///</returns>
        public virtual ItemList2 FindValues(string name, bool inherit) {
            // Guarded by inCall like GetRawValue, so an extension chain that returns to this item
            // yields null from the repeated visit rather than recursing. Extensions are searched
            // in insertion order, and the first one that has the attribute wins.
            ItemList2 result = null;
            if (!inCall) {
                inCall = true;
                try {
                    if (hashBased) {
                        result = hashStorage.FindAttributeValues(name);
                    }
                    else {
                        result = vectorStorage.GetValueList(name);
                    }
                    if (result == null & inherit && extensions != null) {
                        for (int i = 0; i < (int) extensions.GetCount(); i++) {
                            result = ((Item)extensions.ElementAt(i)).FindValues(name, inherit);
                            if (result != null) {
                                break;
                            }
                        }
                    }
                }
                finally {
                    inCall = false;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns the attribute value (as an Object) of the attribute with the given
        /// attribute name key, affording optional inheritance retrieval, and
        /// optional indexing.  No exception will be thrown if the
        /// attribute does not exist, instead this function returns null.
        /// The original item is returned just as it is stored internally.
        /// Note that the attribute index should start from 0 not from 1.
        /// </summary>
        /// <param name="name">the attribute name whose object is to be retrieved.</param>
        /// <param name="inherit">whether to also look for inherited attributes that match
        /// the name. (performance impact)</param>
        /// <param name="index">the index of the attribute value from 0 to n. This parameter is only valid for multi-valued attributes.</param>
        /// <returns>the value associated with the attribute, or null if not found.</returns>
        public virtual object GetRawValue(string name, bool inherit, int index) {
            // The inCall flag makes a re-entrant call on the same item return null at once, so a
            // cycle of extensions that leads back to this item ends instead of recursing without
            // bound. The flag is reset in the finally block, so a thrown lookup does not leave the
            // item answering null for good.
            object result = null;
            if (!inCall) {
                inCall = true;
                try {
                    if (hashBased) {
                        result = hashStorage.GetRawValue(name, index);
                    }
                    else {
                        result = vectorStorage.GetValue(name, index);
                    }
                    if (result == null & inherit && extensions != null) {
                        for (int i = 0; i < (int) extensions.GetCount(); i++) {
                            result = ((Item)extensions.ElementAt(i)).GetRawValue(name, inherit, index);
                            if (result != null) {
                                break;
                            }
                        }
                    }
                }
                finally {
                    inCall = false;
                }
            }
            return result;
        }
    
        ///<summary><p> Return the item's internal vector of
        /// extended items.  This method will do lazy initialization of the extension
        /// vector if it is currently null.</p></summary>
        public virtual PathList EnsureParents() {
            if (extensions == null) {
                extensions = new PathList();
            }
            return extensions;
        }
    
        // -------------------------------------------------------------
        //  Protected methods
        // -------------------------------------------------------------
        ///<summary><p> Get a list of matching attribute names, including
        /// those of the extensions</p></summary>
        /// <param name="filter">Filter to match one or more attributes.
        /// For example: "col%" or "%name%" or "%"</param>
        public ItemList2 GetAttributeValues(string filter) {
            return this.FindAttributes(filter, true);
        }
    
    
        /// <summary>
        /// Collects the names of the matching attributes, without their values.
        /// </summary>
        /// <param name="filter">Filter to match one or more attributes.</param>
        /// <param name="matches">Receives the names of the matching attributes.</param>
        /// <param name="inherit">Whether to search the extensions as well.</param>
        private void CollectAttributes(ColumnKey filter, HeaderCollection matches, bool inherit) {
            // Guarded by inCall so a cycle of extensions is visited only once. Unlike the value
            // lookups, every extension adds its matches, and because matches is keyed by name, an
            // attribute found in several places is counted once.
            if (!inCall) {
                inCall = true;
                try {
                    if (hashBased) {
                        hashStorage.CollectMatches(filter, matches, inherit);
                    }
                    else {
                        vectorStorage.CollectMatches(filter, matches, inherit);
                    }
                    if (inherit && extensions != null) {
                        for (int i = 0; i < (int) extensions.GetCount(); i++) {
                            ((Item)extensions.ElementAt(i)).CollectAttributes(filter, matches, inherit);
    
                        }
                    }
                }
                finally {
                    inCall = false;
                }
            }
        }
    
        /// <summary>
        /// Returns the names of the matching attributes, without their values. With inherit set, it
        /// includes names found in extensions.
        /// </summary>
        public virtual ItemList2 FindAttributes(string filter, bool inherit) {
            // A null filter matches every attribute in every namespace. A filter that cannot be
            // parsed yields an empty list rather than an error.
            if (filter == null) {
                filter = "*:*";
            }
            HeaderCollection matches = new HeaderCollection();
            bool caseSensitive;
            if (hashBased) {
                caseSensitive = hashStorage.IsCaseSensitive();
            }
            else {
                caseSensitive = vectorStorage.GetCaseSensitive();
            }
            ColumnKey st = ResourceHelper.GetCachedItem(filter, (bool) caseSensitive);
            if (st == null) {
                return new ItemList2();
            }
            CollectAttributes(st, matches, inherit);
            ItemList2 names = new ItemList2();
            AttributeEnumerator keys = ResourceHelper.GetUserInfo(matches);
            while (keys.MoveNext()) {
                names.Add(keys.GetCurrent());
            }
            return names;
        }
        public virtual bool TrySetAttribute(string name, string value) {
                try {
                    return SetAttributeCore(name, value, -1, true);
                }
                catch (MelmeTro.MIRORELException) {
                }
                return false;
        }
    
        public virtual void SetAttribute(string name, string value) {
                SetAttributeCore(name, value, -1, false);
        }
    
        public virtual void SetAttributeAt(string name, string value, int index) {
                SetAttributeCore(name, value, index, false);
        }
    
        public void SetAttributeList(string name, ItemList2 values) {
            if (hashBased) {
                ColumnKey key = ResourceHelper.GetCachedItem(name, (bool) hashStorage.IsCaseSensitive());
                if (key == null || key.HasIndex || key.IsPattern) {
                    throw new MelmeTro.MIRORELException("mirorel:item", "Invalid attribute name: '" + name + "'.");
                }
                this.AssignAttributeValues(key.StorageName, values);
            }
            else {
                this.AssignAttributeValues(name, values);
            }
        }
    
        /// <summary>
        /// Quiet mode turns parse and range failures in the hash path into a false result instead
        /// of an exception.
        /// </summary>
        private bool SetAttributeCore(string name, string value, int index, bool quiet) {
            if (hashBased) {
                return hashStorage.WriteAttribute(name, value, quiet);
            }
            else {
                return vectorStorage.SetAttrAt(name, value, index, quiet);
            }
        }
    
        public virtual void SetVectorValue(int index, string value) {
                if (hashBased) {
                    throw new MelmeTro.MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
                }
                // A multi-valued slot is refused here, so a single write cannot silently collapse
                // a list of values.
                if (vectorStorage.GetValueAt(index) is ItemList2) {
                    throw new MelmeTro.MIRORELException("mirorel:item", "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the getAttr(index, arrayIndex, aval) method.");
                }
                vectorStorage.SetIndexedValue(value, index);
        }
    
        public virtual void SetVectorValueAt(int index, string value, int valueIndex) {
                if (hashBased) {
                    throw new MelmeTro.MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
                }
                vectorStorage.AppendValueAt (value, index, valueIndex);
        }
    
        public virtual void ReplaceParents(PathList list) {
            extensions = list;
        }
    
        public virtual void AssignAttribute(string name, string value) {
                if (hashBased) {
                    hashStorage.SetAttribute(name, value);
                } else {
                    vectorStorage.SetIndexedAttr(name, value, -1);
                }
        }
    
        public virtual void AddAttributeValue(string name, string value) {
            if (hashBased) {
                hashStorage.SetAttribute(name, value);
            }
        }
    
        public virtual void AssignAttributeValues(string name, ItemList2 values) {
            if (hashBased) {
                hashStorage.SetAttributeValues( name, values );
            }
            else {
                vectorStorage.SetItemValue(name, values);
            }
        }
    
        public void SetAttributeHash(HeaderCollection attributes) {
            if (hashBased) {
                hashStorage.SetAttributes( attributes );
            }
            else {
                throw new MelmeTro.MIRORELException( "mirorelVectorItem", "Hashes are not supported in vector based items." );
            }
        }
    
        public override string ToString() {
            if (hashBased) {
                return hashStorage.ToString();
            }
            else {
                return "" + vectorStorage.ToString();
            }
        }
        
        public void SetVectorBased(bool vectorBased) {
            // Only a real change of mode replaces storage. The switch discards every attribute and
            // the names list, and the new storage is case-insensitive.
            if (hashBased != !vectorBased) {
                hashBased = !vectorBased;
                if (hashBased) {
                    hashStorage = new HashItem(false);
                    vectorStorage = null;
                }
                else {
                    hashStorage = null;
                    vectorStorage = new AttributeBag( false );
                }
            }
        }
    
        public HeaderCollection GetKeyIndex() {
            if (hashBased) {
                throw new MelmeTro.MIRORELException("mirorelHashItem", "Getting key index is not applicable for a hashtable based item.");
            }
            else {
                return vectorStorage.GetKeyIndex();
            }
        }
    
        public void SetKeyIndex(HeaderCollection keyIndex) {
            if (hashBased) {
                throw new MelmeTro.MIRORELException("mirorelHashItem", "Setting key index is not applicable for a hashtable based item.");
            }
            vectorStorage.SetKeyIndex( keyIndex );
        }
    
        public bool IsVectorBased() {
            return !hashBased;
        }
    
        public ItemList2 GetVectorValues() {
            if (hashBased) {
                throw new MelmeTro.MIRORELException( "mirorelHashItem", "Getting values is not applicable for a hashtable based item.");
            }
            return vectorStorage.GetValues();
        }
    
        public void SetVectorValues(ItemList2 values) {
            if (hashBased) {
                throw new MelmeTro.MIRORELException("mirorelHashItem", "Setting values is not applicable for a hashtable based item.");
            }
            vectorStorage.SetValues( values );
        }
    
        public bool IsHashBased() {
            return hashBased;
        }
    
    
        /// <summary>
        /// Get an 'Item' level attribute from this item.
        /// </summary>
        /// <param name="name">The attribute name</param>
        /// <returns>The attribute value.</returns>
        public virtual string GetMetadata(string name) {
            string key = null;
            // Metadata names are kept in ToLowerAlphanumeric form, so lookups and writes differ
            // only in the characters that form removes. A name it rejects reads as null.
            if ((key = ResourceHelper.ToLowerAlphanumeric(name)) == null) {
                return null;
            }
            if (metadata == null) {
                return null;
            }
            return (string)metadata.Get(key);
        }
    
    
        /// <summary>
        /// Gets the item level attribute Hash.
        /// </summary>
        /// <returns>The hash.</returns>
        public virtual HeaderCollection EnsureMetadata() {
            if (metadata == null) {
                metadata = new HeaderCollection();
            }
            return metadata;
        }
    
    
        /// <summary>
        /// Adds an 'Item' level attribute to this item.
        /// </summary>
        /// <param name="name">The attribute name</param>
        /// <param name="value">The attribute value</param>
        public virtual void SetMetadata(string name, string value) {
            // A null or empty name or value is ignored, so metadata can never hold an empty value.
            // Setting an empty value does not clear an existing entry.
            if (!ResourceHelper.IsNullOrEmpty(name) && !ResourceHelper.IsNullOrEmpty(value)) {
               if ((name = ResourceHelper.ToLowerAlphanumeric(name)) != null) {
                    if (metadata == null) {
                        metadata = new HeaderCollection();
                    }
                    metadata.Put(name, value);
               }
            }
        }  
    
    
        /// <summary>
        /// Remove an 'Item' level item from this item.  The attribute with this
        /// name will only be removed if its value equals the given value.
        /// </summary>
        /// <param name="name">The desired attribute name.</param>
        /// <param name="value">The desired attribute value.</param>
        public virtual void RemoveMetadata(string name, string value) {
            // The entry is removed only when its stored value equals the given value exactly, so a
            // stale value leaves the current entry in place.
            if (metadata != null && !ResourceHelper.IsNullOrEmpty(name) && !ResourceHelper.IsNullOrEmpty(value)) {
               if ((name = ResourceHelper.ToLowerAlphanumeric(name)) != null) {
                    string current = (string)metadata.Get(name);
                    if (current != null) {
                        if (current.Equals(value)) {
                            metadata.Remove(name);
                        }
                    }
               }
            }
        }  
    }

    /// <summary>
    /// Hash-based storage maps each attribute name to an ItemList2 of its values. The names list
    /// alongside it holds prefixes for unprefixed lookups.
    /// </summary>
    internal sealed class HashItem
    {
        /// <summary>
        /// The attribute name vector.
        /// </summary>
        private ItemList2 valueNames;
    
        private bool caseSensitive;
       
        /// <summary>
        /// The internal hashtable storage for the attribute values.
        /// </summary>
        private HeaderCollection attributes = new HeaderCollection();
    
        /// <summary>
        /// Constructor accepting a boolean value to indicate
        /// case-sensitivity.
        /// </summary>
        /// <param name="isCaseSensitive">whether hash is case-sensitive</param>
    
        public HashItem(bool isCaseSensitive) {
            caseSensitive = isCaseSensitive;
        }
    
        /// <summary>
        /// Duplicate a hash, copying its value lists.
        /// </summary>
        /// <param name="source"> An existing hash</param>
        public static HashItem Copy(HashItem source)  {
            if (source == null) {
                return null;
            }
            HashItem result = new HashItem(source.IsCaseSensitive());
            AttributeEnumerator keys = ResourceHelper.GetUserInfo(source.attributes);
            while (keys.MoveNext()) {
                string key = (string)keys.GetCurrent();
                // Each value list is copied, so writes to the copy do not change the source lists.
                // The value strings are shared.
                ItemList2 values = new ItemList2((ItemList2)source.attributes.Get(key));
                result.SetAttributeValues(key, values);
            }
            return result;
        }
    
        /// <summary>
        /// Copy other hash into this hash.
        /// </summary>
        /// <param name="source">Hash to copy.</param>
        public void MergeFrom(HashItem source) {
            if (source == null) {
                return;
            }
            AttributeEnumerator keys = ResourceHelper.GetUserInfo(source.attributes);
            while (keys.MoveNext()) {
                string key = (string)keys.GetCurrent();
                ItemList2 values = new ItemList2((ItemList2)source.attributes.Get(key));
                // When both hashes use the same case rule, the key can be stored as it is, with a
                // copied list. Otherwise each value is written back through WriteAttribute as
                // "key#i", so the name is parsed again under this hash's case rule. Quiet mode
                // skips names that this hash cannot parse.
                if (source.IsCaseSensitive() == IsCaseSensitive()) {
                    SetAttributeValues(key, values);
                }
                else {
                    for (int i = 0; i < values.GetCount(); i++) {
                           this.WriteAttribute(key + "#" + (i + 1), (string)values.ElementAt(i), true);
                    }
                }
            }
        }
    
        /// <summary>
        /// Check whether the hash is case-sensitive.
        /// </summary>
        /// <returns>Whether hash is case-sensitive.</returns>
        public bool IsCaseSensitive() {
            return caseSensitive;
        }
    
        /// <summary>
        /// Set the attribute case-sensitive flag to the given boolean.
        /// </summary>
        /// <param name="isCaseSensitive">whether hash is case-sensitive</param>
        public void SetCaseSensitive(bool isCaseSensitive) {
            // Only a switch to case-insensitive is refused once attributes exist, because keys
            // stored under the case-sensitive rule would not be re-keyed. A switch to
            // case-sensitive is always allowed.
            if (!isCaseSensitive && (int)attributes.GetCount() > 0) {
                throw new MelmeTro.MIRORELException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
            }
            caseSensitive = isCaseSensitive;
        }
    
        /// <summary>
        /// Return the internal hashtable for this hash.
        /// </summary>
        /// <returns>Internal hash of values.</returns>
        public HeaderCollection GetAttributes() {
            return attributes;
        }
    
        /// <summary>
        /// Set an attribute hash table. This method performs an immediate transfer (no copying).
        /// Be sure not to call this method with a null hash unless you want
        /// to remove all your attributes.
        /// </summary>
        /// <param name="table">The hashtable to use for attribute storage</param>
        public void SetAttributes(HeaderCollection table) {
            // The table is taken by reference. A null table removes every attribute, and a table
            // shared with another item makes writes visible in both.
            attributes = table;
        }
    
        ///<summary>Gets the attribute name vector.</summary>
        ///<returns>The attribute name vector.
        ///</returns>
        public ItemList2 GetValues() {
            // Created on first use, so callers always receive a list they can add to.
            if (valueNames == null) {
                valueNames = new ItemList2();
            }
            return valueNames;
        }
    
        /// <summary>Sets the attribute name vector.</summary>
        /// <param name="names">A vector containing
        /// the names of the attributes e.g "ProductName".</param>
        public void SetValues(ItemList2 names) {
            valueNames = names;
        }
    
        /// <summary>
        /// Get all attribute names matching the given attribute filter.
        /// </summary>
        /// <param name="filter">the attribute filter to be matched</param>
        /// <param name="matches">receives the matching attribute names</param>
        /// <param name="inherit">whether extensions are searched as well (unused here).</param>
        public void CollectMatches(ColumnKey filter, HeaderCollection matches, bool inherit) {
            AttributeEnumerator keys = ResourceHelper.GetUserInfo(attributes);
            while (keys.MoveNext()) {
                int colon = 0;
                bool namespaceMatch = false;
                bool nameMatch = false;
                string key = (string)keys.GetCurrent();
                string prefix = "";
                string localName = "";
                colon = key.IndexOf(':');
                if (colon != -1) {
                    // A colon that comes after an '@' does not count as a namespace separator. For
                    // "a@b:c" the whole key is the local name and the prefix stays empty.
                    int at = key.IndexOf('@');
                    if (at >= 0 && colon > at) {
                        colon = -1;
                    }
                }
                if (colon != -1) {
                    prefix = StringHelper.Substring(key, 0, colon);
                    localName = StringHelper.Substring(key, colon + 1);
                }
                else {
                    localName = key;
                }
                if (filter.Namespace != null) {
                    // namespace exists
                    if (GlobMatcher.IsMatch(prefix, filter.Namespace)) {
                        namespaceMatch = true;
                    }
                }
                else {
                    // do not match "*:name"
                    if (prefix.Equals("")) {
                        namespaceMatch = true;
                    }
                    if (ServerModeRules.IsFeatureEnabled(5) && filter.LocalName.Equals("*")) {
                        namespaceMatch = true;
                    }
                }
                if (filter.LocalName != null) {
                    if (filter.IsPattern) {
                        if (GlobMatcher.IsMatch(localName, filter.LocalName)) {
                            nameMatch = true;
                        }
                    }
                    else {
                        if (filter.LocalName.Equals(localName)) {
                            nameMatch = true;
                        }
                    }
                }
                if (namespaceMatch & nameMatch) {
                    ItemList2 values = (ItemList2)attributes.Get(key);
                    // A "#*" filter expands each match into one entry per value, "key#1" to
                    // "key#n". A key with three values therefore adds three names, and a pattern
                    // count over it reports three.
                    if (filter.HasIndex && filter.Index == -1) {
                        for (int i = 0; i < values.GetCount(); i++) {
                            matches.Put(key + "#" + (i + 1), "");
                        }
                    }
                    else {
                        matches.Put(key, "");
                    }
                }
            }
        }
        /// <summary>
        /// Get an attribute value vector from its name.
        /// </summary>
        public ItemList2 FindAttributeValues(string name) {
            ItemList2 values = (ItemList2)attributes.Get(name);
            // An unprefixed name that is not stored directly is retried as "entry:name" for each
            // entry of the names list, in list order. The first hit is returned, so the order of
            // that list decides which prefixed attribute an unprefixed name resolves to.
            if (values == null && valueNames != null && name.IndexOf(':') == -1) {
                for (int i = 0; i < (int)valueNames.GetCount(); i++) {
                    string prefix = (string)valueNames.ElementAt(i);
                    values = (ItemList2)attributes.Get(prefix + ":" + name);
                    if (values != null) {
                       break;
                    }
                }
            }
            return values;
        }
    
        /// <summary>
        /// Gets the attribute value (as an Object).
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="index">The index.</param>
        /// <returns>The attribute value object.</returns>
        public object GetRawValue(string name, int index) {
            ItemList2 values = this.FindAttributeValues(name);
            if (values == null) {
                return null;
            }
            // A negative index means no index was given, so a multi-valued attribute is an error.
            // A non-negative index is 0-based and returns null past the end: for ["a","b"], index
            // 1 gives "b" and index 2 gives null.
            if (values.GetCount() > 1 && index < 0) {
                throw new MelmeTro.MIRORELException("mirorel:item", "More than one value is available for the attribute '" + name + "'. Please be explicit by using a name of the form attrname#1.");
            }
            if (index < 0) {
                index = 0;
            }
            if (index >= values.GetCount()) {
                return null;
            }
            return values.GetAt(index);
        }
    
        /// <summary>
        /// Sets an attribute value from its name. The attribute name can end with "#" sign followed by a digit or '#*' that indicates the index of multi-valued attributes.
        /// </summary>
        /// <param name="name">the attribute name</param>
        /// <param name="value">the attribute value</param>
        /// <param name="quiet">whether to return false instead of throwing an exception</param>
        /// <returns>returns true in case of success, false in case of failure</returns>
        public bool WriteAttribute(string name, string value, bool quiet) {
            ColumnKey key = ResourceHelper.GetCachedItem(name, (bool) caseSensitive);
            if (key == null) {
                if (quiet) {
                    return false;
                }
                throw new MelmeTro.MIRORELException("mirorel:item", "Invalid attribute name: '" + name + "'.");
            }
            if (key.IsPattern) {
                if (quiet) {
                    return false;
                }
                throw new MelmeTro.MIRORELException("mirorel:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");
            }
            name = key.StorageName;
            // An indexed name edits one position in the list. "#*" (Index -1) appends. A numeric
            // index pads with empty strings up to that position: setting "x#3" on a missing
            // attribute gives ["", "", value].
            if (key.HasIndex) {
                ItemList2 values = (ItemList2)attributes.Get(name);
                if (values == null) {
                    if (value != null) {
                        values = new ItemList2();
                    }
                    else {
                        // Writing null to an index of an attribute that does not exist leaves
                        // nothing to remove, so the call reports false.
                        return false;
                    }
                }
                if (value != null) {
                    if (key.Index == -1) {
                        values.Add(value);
                    }
                    else {
                        // Caps how far a single write can pad the list, so a large index cannot
                        // allocate an unbounded run of empty values.
                        if (key.Index > 32768) {
                            if (quiet) {
                                return false;
                            }
                            throw new MelmeTro.MIRORELException("mirorel:item", "An attribute cannot hold more than 32768 values.");
                        }
                        for (int i = values.GetCount(); i < key.Index; i++) {
                            values.InsertElementAt("", values.GetCount());
                        }
                        values.SetElementAt(value, key.Index - 1);
                    }
                    attributes.Put(name, values);
                }
                else {
                    // A null value with an index removes that position, shifting later values
                    // down. When the last value goes, the attribute itself is removed, so a later
                    // lookup returns null rather than an empty list.
                    if ((values.GetCount() >= key.Index) && (key.Index > 0)) {
                        values.RemoveElementAt(key.Index - 1);
                        if (values.GetCount() == 0) {
                            attributes.Remove(name);
                        }
                    }
                }
            }
            else {
                // A name without an index replaces every value with the single value given, and
                // null removes the attribute.
                SetAttribute(name, value);
            }
            return true;
        }
    
        /// <summary>
        /// Sets an attribute value from its name.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value to be set</param>
        public void SetAttribute(string name, string value) {
            if (value != null) {
                 ItemList2 values = new ItemList2();
                 values.InsertElementAt(value, 0);
                 attributes.Put(name, values);
            }
            else {
                 attributes.Remove( name );
            }
        }
    
        /// <summary>
        /// Sets an attribute value vector from its name.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="values">The value to be set</param>
        public void SetAttributeValues(string name, ItemList2 values) {
            if (values != null) {
                attributes.Put(name, values);
            }
            else {
                attributes.Remove( name );
            }
        }
    
        /// <summary>
        /// Adds an attribute value from its name.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value to be set</param>
        public void AddAttributeValue(string name, string value) {
            // A null value adds nothing. Indexed and pattern names are refused because this call
            // always appends to the plain attribute.
            if (value == null) {
                return;
            }
            ColumnKey key = ResourceHelper.GetCachedItem(name, (bool) caseSensitive);
            if (key == null) {
                throw new MelmeTro.MIRORELException("mirorel:item", "Invalid attribute name: '" + name + "'.");
            }
            if (key.IsPattern || key.HasIndex) {
                throw new MelmeTro.MIRORELException("mirorel:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");
            }
            name = key.StorageName;
    
            ItemList2 values = (ItemList2)attributes.Get(name);
            if (values == null) {
                values = new ItemList2();
            }
            values.Add(value);
            attributes.Put(name, values);
        }
    
        /// <summary>
        /// Appends an attribute value from its name.
        /// </summary>
        /// <param name="name">The name of the attribute</param>
        /// <param name="value">The value to be set</param>
        public void AppendAttributeValue(string name, string value) {
            // Unlike AddAttributeValue, this uses the name as given, without parsing, so "#"
            // suffixes become part of the stored key.
            if (value != null) {
                ItemList2 values = (ItemList2)attributes.Get(name);
                if (values == null) {
                    values = new ItemList2();
                }
                values.Add(value);
                attributes.Put(name, values);
            }
        }
    
        /// <summary>
        /// Removes the given attributes, or all attributes when the list is null.
        /// </summary>
        /// <param name="names">The list of attribute names.</param>
        public void RemoveAttributes(ItemList2 names) {
            // A null list clears all attributes by swapping in a fresh table. Any other item still
            // holding the old table keeps its contents.
            if (names == null) {
                attributes = new HeaderCollection();
                return;
            }
            for (int i = 0; i < (int) names.GetCount(); i++) {
                 attributes.Remove(names.ElementAt(i));
            }
        }
    
        /// <summary>
        /// Pretty print.
        /// </summary>
        /// <returns>Pretty print string.</returns>
        public override string ToString() {
            TextBuilder2 builder = new TextBuilder2();
            AttributeEnumerator keys = ResourceHelper.GetUserInfo( attributes );
            while (keys.MoveNext()) {
                string key = (string)keys.GetCurrent();
                builder.Append(key + "=");
                ItemList2 values = this.FindAttributeValues(key);
                for (int i = 0; i < (int)values.GetCount(); i++) {
                    string value = (string)values.GetAt(i);
                    builder.Append(value);
                    if (i != values.GetCount() - 1) {
                        builder.Append(", ");
                    }
                }
                // Each attribute ends with a space and CRLF. Multiple values are joined with ", ".
                builder.Append("" + " \r\n");
            }
            return builder.ToString();
        }
    }

}
