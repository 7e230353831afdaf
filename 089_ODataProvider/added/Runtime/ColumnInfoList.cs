// The base of the driver's metadata lists (procedures, procedure parameters, schemas) and of its
// row comparers: the items by index (f) and by name (o), added one
// (g) or by array (K), the index of a name (u), sorted by the comparer (N), a comparer
// of the items (Compare, which each subclass gives), and the hooks that the subclasses override,
// each under the names they use.
using System;
using System.Collections.Generic;

namespace ODataProvider {
    internal abstract partial class ColumnInfoList<T> : IComparer<T> where T : class {
        protected internal ItemList2<T> O;

        protected ColumnInfoList() : this(new T[0]) {
        }

        protected ColumnInfoList(T[] items) {
            O = new ItemList2<T>(items);
        }

        public abstract int Compare(T left, T right);

        /// <summary>Compares two names ignoring case, a null name first.</summary>
        protected int f(string left, string right) {
            if (left == null) return right == null ? 0 : -1;
            if (right == null) return 1;
            return string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The item at index; a bad index goes to ThrowInvalidIndex.</summary>
        public T f(int index) {
            if (index < 0 || index >= O.Count) {
                ThrowInvalidIndex(index);
                return null;
            }
            return O[index];
        }

        /// <summary>The item of the name (its key, ignoring case); an unknown name goes to ThrowInvalidName.</summary>
        public T o(string name) {
            foreach (T item in O) {
                if (string.Equals(GetKey(item), name, StringComparison.OrdinalIgnoreCase)) return item;
            }
            ThrowInvalidName(name);
            return null;
        }

        public T GetItem(int index) { return f(index); }

        /// <summary>Adds an item.</summary>
        public void g(T item) { O.Add(item); }

        /// <summary>Adds the items of an array (none when it is null).</summary>
        public void K(T[] items) {
            if (items != null) O.AddRange(items);
        }

        /// <summary>The index of the item of the name (its key, ignoring case), -1 when none has it.</summary>
        public int u(string name) {
            for (int i = 0; i < O.Count; i++) {
                if (string.Equals(GetKey(O[i]), name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        /// <summary>Sorts the items by Compare.</summary>
        public void N() { O.Sort(this); }

        /// <summary>How many items the list holds.</summary>
        public int t() { return O.Count; }

        protected internal virtual void ThrowInvalidIndex(int index) {
            throw new ArgumentOutOfRangeException("index", index, "Invalid index.");
        }

        protected internal virtual void ThrowInvalidName(string name) {
            throw new ArgumentException("Invalid name: " + name);
        }

        protected internal virtual string GetKey(T item) { return GetDisplayName(item); }

        protected internal virtual string GetDisplayName(T item) { return item == null ? null : item.ToString(); }

        protected internal virtual string GetFieldValue(T item, string fieldName) { return GetDisplayName(item); }

        /// <summary>
        /// Whether a filter keeps the item (087's ComparableList.MatchesCriteria): the value of the
        /// column (the item's name when none is given) against the filter's text by its kind, see PGB;
        /// the kinds that a list gives its own meaning (1001, 1002) keep no item here.
        /// </summary>
        protected internal virtual bool ShouldInclude(T item, int kind, string value, string column) {
            if (kind == 0) return true;
            if (kind < 1 || kind > 6) return false;
            return PGB.Matches(kind, value, column == null ? GetDisplayName(item) : GetFieldValue(item, column));
        }

        /// <summary>Keeps the items that every filter of the list keeps (087's FilterBy).</summary>
        public void S(ItemList2<PGB> filters) {
            if (filters == null || filters.Count == 0) return;
            O = new ItemList2<T>(O.FindAll(item => filters.TrueForAll(p => ShouldInclude(item, p.iwf, p.U, p.Column))).ToArray());
        }

        // The extra information of the items, for the lists that hold it.
        public virtual string GetExtraInfo2(string name, string infoName) { return null; }
        public virtual string GetExtraInfo3(int index, string infoName) { return null; }
        public virtual string GetExtraInfo4(string name, string infoName) { return null; }
        public virtual string GetExtraInfo5(int index, string infoName) { return null; }
        public virtual string[] GetExtraInfoNames(int index, string name) { return new string[0]; }
        public virtual string[] GetExtraInfoNamesByProcedure(string name) { return new string[0]; }
    }
}
