// The driver's item of named values (a script row: each name holds one or more values), its
// argument map and its text builder (short names: Dq = first value of a name,
// Lc = set it, Le = add a value, OGI = append, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    public partial class DataRow2 {
        private List<string> Values(string name, bool create) {
            List<string> list;
            if (!fields.TryGetValue(name, out list) && create) {
                list = new List<string>();
                fields[name] = list;
                names.Add(name);
            }
            return list;
        }

        /// <summary>The first value of name, or null.</summary>
        public string Dq(string name) { return Lq(name, 0); }

        public string Get(string name) { return Dq(name); }
        public string GetField(string name) { return Dq(name); }
        public string GetString(string name) { return Dq(name); }
        public string GetParameter(string name) { return Dq(name); }

        /// <summary>Sets name to the one value; "name#" adds a value to name (087's HashAttributeStore.SetValue; the readers count "propertyname", "cookiename").</summary>
        public void Lc(string name, string value) {
            if (name.EndsWith("#")) { Le(name.Substring(0, name.Length - 1), value); return; }
            List<string> list = Values(name, true);
            list.Clear();
            list.Add(value);
        }

        public void Set(string name, string value) { Lc(name, value); }
        public void SetParameter(string name, string value) { Lc(name, value); }

        /// <summary>Adds a value to name.</summary>
        public void Le(string name, string value) { Values(name, true).Add(value); }
        public void Add(string name, string value) { Le(name, value); }

        /// <summary>The value of name at index, or null.</summary>
        public string Lq(string name, int index) {
            List<string> list = Values(name, false);
            // A name that holds no value is read in the row of values at the column map's position (lower-cased):
            // NameValueCollector reads a row with px() by the map's keys (Lq(key, 0)), RdsConnection by GetField.
            if (list == null && index == 0 && hasRow && columnMap != null && values != null && columnMap[name.ToLower()] is int at) {
                return at < values.Count ? values[at]?.ToString() : null;
            }
            return list == null || index >= list.Count ? null : list[index];
        }

        public string GetAt(string name, int index) { return Lq(name, index); }
        public string GetStringAt(string name, int index) { return Lq(name, index); }

        /// <summary>How many values name holds.</summary>
        public int Dc(string name) {
            List<string> list = Values(name, false);
            return list == null ? 0 : list.Count;
        }

        public int GetValueCount(string name) { return Dc(name); }

        /// <summary>Sets the value of name at index.</summary>
        public void Mw(string name, string value, int index) {
            List<string> list = Values(name, true);
            while (list.Count <= index) list.Add(null);
            list[index] = value;
        }

        /// <summary>Removes name ("*": every name).</summary>
        public void Dh(string name) {
            if (name == "*") {
                fields.Clear();
                names.Clear();
                return;
            }
            if (fields.Remove(name)) names.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The names that hold values, in the order they came.</summary>
        public string[] ps() { return names.ToArray(); }
        public string[] GetNames() { return ps(); }
        public string[] GetFieldNames() { return ps(); }

        /// <summary>The row of values read with the item, its column map, and whether it holds one.</summary>
        public void Dn(ObjectList row) { values = row; }
        public ObjectList pp() { return values; }
        public void DY(Hashtable map) { columnMap = map; }
        public Hashtable pk() { return columnMap; }
        public void DI(bool value) { hasRow = value; }
        public bool px() { return hasRow; }
    }

    /// <summary>Named arguments (connection properties, headers, column indexes): a Hashtable, as the callers cast a
    /// row's column index (DataRow2.pk(), a Hashtable) to it and write to it; a missing or null key reads as null; its
    /// entries are pairs (foreach, Count()).</summary>
    public class ArgumentList : Hashtable, IEnumerable<KeyValuePair<object, object>> {
        public ArgumentList() { }
        public ArgumentList(int capacity) : base(capacity) { }
        public void S(object key, object value) { this[key] = value; }
        public void Set(object key, object value) { this[key] = value; }
        public void SetMemberProperty(object key, object value) { this[key] = value; }
        public override void Add(object key, object value) { this[key] = value; }
        public object Get(object key) { return key == null ? null : this[key]; }
        public object B(object key) { return Get(key); }
        public object N(object key) { return Get(key); }
        public override bool ContainsKey(object key) { return key != null && base.ContainsKey(key); }
        public int W() { return Count; }
        public KeyEnumerator m() { return new KeyEnumerator(base.Keys); }
        public KeyEnumerator v() { return m(); }
        public KeyEnumerator GetKeys() { return m(); }
        public new KeyEnumerator Keys() { return m(); }
        public override object Clone() { ArgumentList copy = new ArgumentList(); foreach (DictionaryEntry e in (Hashtable)this) copy[e.Key] = e.Value; return copy; }
        public new IEnumerator<KeyValuePair<object, object>> GetEnumerator() { foreach (DictionaryEntry e in (Hashtable)this) yield return new KeyValuePair<object, object>(e.Key, e.Value); }
    }

    /// <summary>A text being built (appends return the builder).</summary>
    public class SqlStringBuilder {
        private readonly StringBuilder sb;

        public SqlStringBuilder() { sb = new StringBuilder(); }
        public SqlStringBuilder(int capacity) { sb = new StringBuilder(capacity); }
        public SqlStringBuilder(string text) { sb = new StringBuilder(text); }

        public SqlStringBuilder OGI(object value) { sb.Append(value); return this; }
        public SqlStringBuilder append(object value) { return OGI(value); }
        public SqlStringBuilder Append(object value) { return OGI(value); }

        public int W() { return sb.Length; }
        public int Length() { return sb.Length; }
        public int GetLength() { return sb.Length; }
        public void C(int length) { sb.Length = length; }
        public void SetLength(int length) { sb.Length = length; }
        public char N(int index) { return sb[index]; }

        public SqlStringBuilder nz(int index, string text) { sb.Insert(index, text); return this; }
        public SqlStringBuilder Insert(int index, string text) { return nz(index, text); }

        /// <summary>Removes the characters from start up to (not including) end.</summary>
        public SqlStringBuilder H(int start, int end) { sb.Remove(start, end - start); return this; }
        public SqlStringBuilder Delete(int start, int end) { return H(start, end); }
        public SqlStringBuilder H(int index) { sb.Remove(index, 1); return this; }

        /// <summary>Puts text in place of the characters from start up to end.</summary>
        public SqlStringBuilder i(int start, int end, string text) { sb.Remove(start, end - start).Insert(start, text); return this; }

        public int y(string text) { return sb.ToString().IndexOf(text, StringComparison.Ordinal); }
        public int j(string text) { return sb.ToString().LastIndexOf(text, StringComparison.Ordinal); }
        public int LastIndexOf(string text) { return j(text); }

        public override string ToString() { return sb.ToString(); }
    }
}
