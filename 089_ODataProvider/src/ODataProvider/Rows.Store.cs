// The form of what a row of the driver holds: one store of names,
// values and positional row, which a row over an entry (ODataEntryReader) shares with its entry's document
// (ODataEntryDocument.Entry), as 087's MirorelItemAdapter reads and writes its AttributeItem: the script host
// (added/Script/SourceHost.cs) writes an item through a row over it and reads the rows an operation gives out
// through their items.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ODataProvider {
    public partial class DataRow2 {
        internal sealed class Store {
            public readonly List<string> Names = new List<string>();
            public readonly Dictionary<string, List<string>> Fields = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            public ObjectList Values;
            public Hashtable ColumnMap;
            public bool HasRow;
            /// <summary>The items an item reads on from (087's AttributeItem parents) and the prefixes an unprefixed name also reads under (its SetValues).</summary>
            public List<ODataEntryDocument> Parents;
            public ObjectList Prefixes;
        }

        private readonly Store own = new Store();

        /// <summary>The store this row reads and writes: its own, or the one of what it views.</summary>
        internal virtual Store store { get { return own; } }
        private List<string> names { get { return store.Names; } }
        private Dictionary<string, List<string>> fields { get { return store.Fields; } }
        private ObjectList values { get { return store.Values; } set { store.Values = value; } }
        private Hashtable columnMap { get { return store.ColumnMap; } set { store.ColumnMap = value; } }
        private bool hasRow { get { return store.HasRow; } set { store.HasRow = value; } }
    }

    internal partial class ODataEntryDocument {
        /// <summary>The entry's names and values, which every reader of the entry shares.</summary>
        internal readonly DataRow2 Entry = new DataRow2();
    }

    internal partial class ODataEntryReader {
        /// <summary>A row over an entry is a view of it: it reads and writes the entry's store.</summary>
        internal override Store store { get { return K() != null ? K().Entry.store : base.store; } }
    }
}
