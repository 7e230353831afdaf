// What a row of the driver (DataRow2, added/Runtime/Rows.cs) holds: its names with their values and its
// positional row. The knot's form of them, in which a row over an entry shares the entry's store
// (added/Knot/Rows.Store.cs), takes the place of this file when the knot comes into the build.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ODataProvider {
    public partial class DataRow2 {
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, List<string>> fields = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private ObjectList values;
        private Hashtable columnMap;
        private bool hasRow;
    }
}
