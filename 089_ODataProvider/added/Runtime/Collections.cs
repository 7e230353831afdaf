// Runtime collections of the OData driver: the driver calls them
// by short names (Ux = count, VI = item at, ...), each mapped here onto the .NET collection.
using System.Collections.Generic;

namespace ODataProvider {
    /// <summary>Reads the items of a list one by one (a snapshot taken when it starts).</summary>
    public class ItemEnumerator<T> : ItemCursor<T> {
        public ItemEnumerator(IEnumerable<T> source) : base(source) {
        }

        public T get_Current() {
            return Current;
        }
    }

    /// <summary>The cursor under ItemEnumerator (its Current property; the enumerator adds get_Current, which callers use too).</summary>
    public class ItemCursor<T> : IEnumerator<T> {
        private readonly IList<T> items;
        private int index = -1;

        public ItemCursor(IEnumerable<T> source) {
            this.items = new List<T>(source);
        }

        public bool MoveNext() {
            return ++index < items.Count;
        }

        public T Current {
            get { return items[index]; }
        }

        object System.Collections.IEnumerator.Current {
            get { return Current; }
        }

        public void Reset() {
            index = -1;
        }

        public void Dispose() {
        }
    }

    /// <summary>Reads the keys of a map, as an enumeration (HasNext/Next) or as an enumerator (MoveNext/GetCurrent).</summary>
    public class KeyEnumerator {
        private readonly List<object> keys;
        private int index;
        private object current;

        public KeyEnumerator(System.Collections.IEnumerable source) {
            this.keys = new List<object>();
            foreach (object o in source) keys.Add(o);
        }

        public bool HasNext() { return index < keys.Count; }

        public object Next() { return current = keys[index++]; }

        public bool MoveNext() {
            if (!HasNext()) return false;
            Next();
            return true;
        }

        public object GetCurrent() { return current; }

        public bool OUI() { return HasNext(); }

        public object OUL() { return Next(); }
    }

    /// <summary>The driver's growable list.</summary>
    public partial class ItemList2<T> : List<T> {
        public ItemList2() { }

        public ItemList2(int capacity) : base(capacity) { }

        public ItemList2(IEnumerable<T> items) : base(items) { }

        public int Ux() { return Count; }
        public int Size() { return Count; }
        public int GetCount() { return Count; }

        public T VI(int index) { return this[index]; }
        public T Get(int index) { return this[index]; }
        public T GetAt(int index) { return this[index]; }
        public T GetItem(int index) { return this[index]; }
        public T GetRowAt(int index) { return this[index]; }

        public void C(int index, T value) { this[index] = value; }
        public void N(int index, T value) { Insert(index, value); }
        public void l(int index) { RemoveAt(index); }
        public void W(IEnumerable<T> items) { AddRange(items); }
        public void d(System.Comparison<T> comparison) { Sort(comparison); }

        public T[] H() { return ToArray(); }
        public T[] K(System.Type type) { return ToArray(); }
        public T[] ToArray(System.Type type) { return ToArray(); }

        public ItemEnumerator<T> A() { return new ItemEnumerator<T>(this); }
        public ItemEnumerator<T> Enumerate() { return A(); }
        public ItemEnumerator<T> GetItemEnumerator() { return A(); }
        public new ItemEnumerator<T> GetEnumerator() { return A(); }
    }

    /// <summary>A list kept in the manner of a vector: items by index, set and insert with the value first.</summary>
    public class ItemList<T> : List<T> {
        public ItemList() { }

        public ItemList(int capacity) : base(capacity) { }

        /// <summary>Adds a value that the caller holds as an object.</summary>
        public void Add(object value) { base.Add((T)value); }

        /// <summary>Whether the list holds a value that the caller holds as an object (JsonSchemaReader's depths).</summary>
        public bool Contains(object value) { return base.Contains((T)value); }

        public int y() { return Count; }
        public int Size() { return Count; }

        public T C(int index) { return this[index]; }
        public T E(int index) { return this[index]; }
        public T Get(int index) { return this[index]; }
        public T GetAt(int index) { return this[index]; }
        /// <summary>The last item.</summary>
        public T A() { return this[Count - 1]; }
        public void A(T value) { base.Add(value); }

        public void m(T value, int index) { this[index] = value; }
        public void S(int index, T value) { this[index] = value; }
        public void R(T value, int index) { Insert(index, value); }
        /// <summary>Removes the item at index and gives it back (a queue taken from the front).</summary>
        public T H(int index) { T item = this[index]; RemoveAt(index); return item; }
        public void X(int index) { RemoveAt(index); }

        /// <summary>Cuts the list to size items.</summary>
        public void i(int size) { RemoveRange(size, Count - size); }
    }

    /// <summary>A list of values (a row, a stack): items by index, sized on demand.</summary>
    public partial class ObjectList : List<object> {
        public ObjectList() { }

        public ObjectList(int capacity) : base(capacity) { }

        public ObjectList(System.Collections.ICollection items) {
            foreach (object o in items) Add(o);
        }

        public int Size() { return Count; }
        public int W() { return Count; }
        public bool y() { return Count == 0; }
        /// <summary>The last item.</summary>
        public object i() { return this[Count - 1]; }

        public object W(int index) { return this[index]; }
        public object Get(int index) { return this[index]; }
        public object g(int index) { return this[index]; }
        public object ItemAt(int index) { return this[index]; }

        public void K(int index, object value) { this[index] = value; }
        /// <summary>Adds the values of another list.</summary>
        public void K(ObjectList values) { AddRange(values); }
        public void Set(int index, object value) { this[index] = value; }
        public void SetAt(int index, object value) { this[index] = value; }
        public void g(object value, int index) { this[index] = value; }

        public void u(object value) { Add(value); }
        public void u(int index, object value) { Insert(index, value); }
        /// <summary>Adds a value (OperationDescriptor's inputs, outputs, attributes; without it LINQ's Append made a copy that was dropped).</summary>
        public void Append(object value) { Add(value); }

        /// <summary>Sets the size: added places hold null, cut ones go.</summary>
        public void S(int size) {
            if (size < Count) RemoveRange(size, Count - size);
            while (Count < size) Add(null);
        }

        /// <summary>Makes the places up to capacity exist (null): its callers, the system tables of ODataProvider.SystemTables.cs, then Set each place by index.</summary>
        public void EnsureCapacity(int capacity) {
            while (Count < capacity) Add(null);
        }

        public ObjectList Clone() { return new ObjectList((System.Collections.ICollection)this); }
    }

    /// <summary>A list of objects. u sets the item at an index (XmppAgent fills a roster place so), N sets the size, cutting
    /// the list or filling it with nulls (XmppAgent empties its lists with N(0) on each reset, MessageHandler sets its count
    /// with it where 088's twin ServiceHeaderForwarder sets its header sets' count).</summary>
    public class ObjectList2 : List<object> {
        public int i() { return Count; }
        public object P(int index) { return this[index]; }
        public object f(int index) { return this[index]; }
        public void u(object value, int index) { this[index] = value; }
        public void N(int size) {
            if (size < Count) RemoveRange(size, Count - size);
            while (Count < size) Add(null);
        }
        public void JJ(int index) { RemoveAt(index); }
        public bool JM(object value) { return Remove(value); }
    }

    /// <summary>A map in the manner of a hashtable: a missing key reads as the default value.</summary>
    public partial class KeyValueMap<K, V> : Dictionary<K, V> {
        public V N(K key) { return Get(key); }
        public V N(K key, V value) { return Put(key, value); }

        public V Get(K key) {
            V value;
            return key != null && TryGetValue(key, out value) ? value : default(V);
        }

        /// <summary>Stores value under key and returns the value held before.</summary>
        public V Put(K key, V value) {
            V old = Get(key);
            this[key] = value;
            return old;
        }

        public void Set(K key, V value) { this[key] = value; }

        /// <summary>Whether the key (held as an object by the caller) is in the map.</summary>
        public bool ContainsKey(object key) { return key is K && base.ContainsKey((K)key); }

        /// <summary>Removes key and returns the value it held.</summary>
        public V C(K key) {
            V old = Get(key);
            Remove(key);
            return old;
        }

        public int B() { return Count; }
        public int GetCount() { return Count; }

        public KeyEnumerator v() { return new KeyEnumerator(Keys); }
        public KeyEnumerator GetKeys() { return v(); }
        public IEnumerable<K> A() { return new List<K>(Keys); }
        public IEnumerable<K> u() { return A(); }

        public object Clone() {
            KeyValueMap<K, V> copy = (KeyValueMap<K, V>)System.Activator.CreateInstance(GetType());
            foreach (KeyValuePair<K, V> pair in this) copy[pair.Key] = pair.Value;
            return copy;
        }
    }
}
