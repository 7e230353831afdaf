// A pseudo column definition of the PseudoColumns connection property (response_base1.cs:
// PseudoColumnSet): the table it applies to (T, null for any table) and
// the column (J, null for any column of the table, "*" in the property).
namespace ODataProvider {
    internal sealed class PseudoColumn {
        public string T;
        public string J;
    }
}
