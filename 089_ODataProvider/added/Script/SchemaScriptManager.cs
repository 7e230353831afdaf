// The scripts that the driver embeds for a schema, after its readable twins, 087's ScriptRegistry and 088's
// LookupCache (Y, whether a set is registered, where 089 calls t). No part holds the OData driver's embedded scripts,
// so each member gives the "none held" answer: t no set for any schema, u a manager with no scripts, A no text, j no
// names; with EnableScriptManagerValidation (on by default) a name found neither in memory nor in the schema files ends
// in EntityProvider's "Script manager is not registered".
namespace ODataProvider {
    internal sealed partial class SchemaScriptManager {
        private SchemaScriptManager() {
        }

        public static bool t(string schema) => false;

        public static SchemaScriptManager u(string schema) => new SchemaScriptManager();

        public string A(string fileName) => null;

        public string[] j() => new string[0];
    }
}
