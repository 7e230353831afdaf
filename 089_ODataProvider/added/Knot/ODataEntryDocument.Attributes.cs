// The attributes of an entry (the input item of a script operation): nL sets an attribute's value by name,
// qa the value at a position of an attribute that holds one value per position (CreateTableStatement's
// "ColumnNames#", "ColumnDataTypes#", ... for the i-th column definition; a missing position below it reads as
// null); the names compared without case, as the scripts name them.
using System;
using System.Collections.Generic;

namespace ODataProvider {
    internal partial class ODataEntryDocument {
        private readonly Dictionary<string, List<string>> attributes = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public void nL(string name, string value) { qa(name, value, 0); }

        public void qa(string name, string value, int index) {
            List<string> values;
            if (!attributes.TryGetValue(name, out values)) {
                values = new List<string>();
                attributes[name] = values;
            }
            while (values.Count <= index) values.Add(null);
            values[index] = value;
        }
    }
}
