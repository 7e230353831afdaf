// The attributes of an entry (the input item of a script operation): nL sets an attribute's value by name,
// qa the value at a position of an attribute that holds one value per position (CreateTableStatement's
// "ColumnNames#", "ColumnDataTypes#", ... for the i-th column definition; a missing position below it reads as
// null); the names compared without case, as the scripts name them. They are the entry's store (Entry), which
// the driver's rows read from the entry share.
namespace ODataProvider {
    internal partial class ODataEntryDocument {
        public void nL(string name, string value) { qa(name, value, 0); }

        public void qa(string name, string value, int index) { Entry.Mw(name, value, index); }
    }
}
