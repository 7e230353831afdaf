// The attributes of a script item as the run's sinks and input need them (087's AttributeItem, the twin of
// ODataEntryDocument): OUk removes an attribute, "*" all of them (089's CallKeyword clears a record with OUk("*")
// where 087 calls RemoveAttributes("*")), Add appends a value to an attribute (AddAttribute), Duplicate is a copy
// with its own value lists.
using System;
using System.Collections.Generic;

namespace ODataProvider {
    internal partial class ODataEntryDocument {
        public void OUk(string name) {
            if (name == "*") {
                attributes.Clear();
            }
            else {
                attributes.Remove(name);
            }
        }

        public void Add(string name, string value) {
            List<string> values;
            if (!attributes.TryGetValue(name, out values)) {
                values = new List<string>();
                attributes[name] = values;
            }
            values.Add(value);
        }

        public ODataEntryDocument Duplicate() {
            ODataEntryDocument copy = new ODataEntryDocument();
            foreach (var entry in attributes) {
                copy.attributes[entry.Key] = new List<string>(entry.Value);
            }
            return copy;
        }
    }
}
