// A row of values made in code (a sys_* table's row, a row of an in-memory table, a page row of a
// paged operation): the values in column order and the index of the
// columns by name (RowDescriptor), the item document that carries it (ODataEntryDocument(name,
// row)) and the driver's row read from it (ODataEntryReader(document, true)), which then reads its
// values by position, as ListResultSet does with a row whose px() is true: pp() the values, pk() the
// index. The first argument of RowDescriptor (false at every call) and the last (null) are taken and not
// kept: no caller reads them.
using System.Collections;

namespace ODataProvider {
    internal sealed class RowDescriptor {
        public readonly ArgumentList Index;
        public readonly ObjectList Values;

        public RowDescriptor(bool flag, ArgumentList index, ObjectList values, object extra) {
            Index = index;
            Values = values;
        }
    }

    internal partial class ODataEntryDocument {
        public readonly string Name;
        public readonly RowDescriptor Row;

        public ODataEntryDocument(string name, RowDescriptor row) {
            Name = name;
            Row = row;
        }
    }

    internal partial class ODataEntryReader {
        /// <summary>A row read from the document; with positional true, the document's row is its values.</summary>
        public ODataEntryReader(ODataEntryDocument document, bool positional) : this(document) {
            if (positional && document != null && document.Row != null) {
                DI(true);
                Dn(document.Row.Values);
                DY(document.Row.Index ?? new ArgumentList());
            }
        }
    }
}
