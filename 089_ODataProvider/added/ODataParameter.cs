// The OData driver's public parameter and parameter list, in the role that ADO.NET gives
// them (ODataCommand holds them): a named value
// with its DbType, direction, size and source column; the list finds a parameter by name
// ignoring case and an optional leading '@'.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.CData.OData {
    public sealed class ODataParameter : DbParameter, ICloneable {
        private string name = "";
        private object value;
        private DbType dbType = DbType.String;
        private string sourceColumn = "";

        public ODataParameter() { }

        public ODataParameter(string name, object value) {
            this.ParameterName = name;
            this.value = value;
        }

        public ODataParameter(string name, DbType dbType) {
            this.ParameterName = name;
            this.dbType = dbType;
        }

        public override DbType DbType { get { return dbType; } set { dbType = value; } }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get { return name; } set { name = value ?? ""; } }
        public override int Size { get; set; }
        public override string SourceColumn { get { return sourceColumn; } set { sourceColumn = value ?? ""; } }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get { return value; } set { this.value = value; } }

        public override void ResetDbType() { dbType = DbType.String; }

        public object Clone() {
            ODataParameter p = new ODataParameter(name, value);
            p.dbType = dbType;
            p.Direction = Direction;
            p.IsNullable = IsNullable;
            p.Size = Size;
            p.sourceColumn = sourceColumn;
            p.SourceColumnNullMapping = SourceColumnNullMapping;
            p.SourceVersion = SourceVersion;
            return p;
        }

        public override string ToString() { return name; }
    }

    public sealed class ODataParameterCollection : DbParameterCollection {
        private readonly List<ODataParameter> items = new List<ODataParameter>();
        private readonly object syncRoot = new object();

        private static string Bare(string name) {
            return name != null && name.StartsWith("@", StringComparison.Ordinal) ? name.Substring(1) : name;
        }

        public new ODataParameter this[int index] { get { return items[index]; } set { items[index] = value; } }
        public new ODataParameter this[string name] { get { return (ODataParameter)GetParameter(name); } set { SetParameter(name, value); } }

        public ODataParameter Add(ODataParameter parameter) {
            items.Add(parameter);
            return parameter;
        }

        public ODataParameter Add(string name, object value) { return Add(new ODataParameter(name, value)); }

        public ODataParameter AddWithValue(string name, object value) { return Add(name, value); }

        public override int Add(object value) {
            items.Add((ODataParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values) {
            foreach (object v in values) Add(v);
        }

        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains(value as ODataParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override int Count { get { return items.Count; } }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf(value as ODataParameter); }

        public override int IndexOf(string parameterName) {
            for (int i = 0; i < items.Count; i++) {
                if (string.Equals(Bare(items[i].ParameterName), Bare(parameterName), StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        public override void Insert(int index, object value) { items.Insert(index, (ODataParameter)value); }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override void Remove(object value) { items.Remove((ODataParameter)value); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { RemoveAt(Checked(parameterName)); }
        public override object SyncRoot { get { return syncRoot; } }

        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return items[Checked(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { items[index] = (ODataParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { items[Checked(parameterName)] = (ODataParameter)value; }

        private int Checked(string parameterName) {
            int i = IndexOf(parameterName);
            if (i < 0) throw new IndexOutOfRangeException("The parameter [" + parameterName + "] does not exist.");
            return i;
        }
    }
}
