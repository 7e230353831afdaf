// The scripts that the driver embeds for a schema, after its readable twins, 087's ScriptRegistry (the sets by
// upper-case schema name, a script's text by upper-case file name, the names of a set) and 088's LookupCache (Y,
// whether a set is registered, where 089 calls t): t(schema) tells whether the driver embeds a set for the schema,
// u(schema) gives the registry of a schema (one with no scripts when none is embedded), A(file) a script's text or
// null, j() the names. No part holds the OData driver's embedded scripts (087's registry holds the Connect driver's
// "sys_*" scripts as texts), so no set is registered: with EnableScriptManagerValidation (on by default) a name
// found neither in memory nor in the schema files ends in EntityProvider's "Script manager is not registered".
using System;
using System.Collections.Generic;

namespace ODataProvider {
    internal sealed partial class SchemaScriptManager {
        private static readonly Dictionary<string, Dictionary<string, string>> scriptSets = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, string> scripts;

        private SchemaScriptManager() {
        }

        public static bool t(string schema) {
            return schema != null && scriptSets.ContainsKey(schema.ToUpperInvariant());
        }

        public static SchemaScriptManager u(string schema) {
            SchemaScriptManager manager = new SchemaScriptManager();
            Dictionary<string, string> set;
            if (scriptSets.TryGetValue(schema.ToUpperInvariant(), out set)) {
                manager.scripts = set;
            }
            return manager;
        }

        public string A(string fileName) {
            string text = null;
            if (string.IsNullOrEmpty(fileName) || scripts == null) {
                return text;
            }
            scripts.TryGetValue(fileName.ToUpperInvariant(), out text);
            return text;
        }

        public string[] j() {
            if (scripts == null) {
                return new string[0];
            }
            string[] names = new string[scripts.Count];
            scripts.Keys.CopyTo(names, 0);
            return names;
        }
    }
}
