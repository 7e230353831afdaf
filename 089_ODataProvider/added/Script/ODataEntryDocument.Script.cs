// The attributes of a script item as the run's sinks and input need them (087's AttributeItem, the twin of
// ODataEntryDocument), over the entry's store: OUk removes an attribute, "*" all of them (089's CallKeyword clears a
// record with OUk("*") where 087 calls RemoveAttributes("*")), Add appends a value to an attribute (AddAttribute),
// Duplicate is a copy with its own store (names, values and positional row).
namespace ODataProvider {
    internal partial class ODataEntryDocument {
        public void OUk(string name) {
            Entry.Dh(name);
        }

        public void Add(string name, string value) {
            Entry.Le(name, value);
        }

        public ODataEntryDocument Duplicate() {
            ODataEntryDocument copy = new ODataEntryDocument();
            foreach (string name in Entry.ps()) {
                for (int i = 0; i < Entry.Dc(name); i++) {
                    copy.Entry.Le(name, Entry.Lq(name, i));
                }
            }
            copy.Entry.DI(Entry.px());
            copy.Entry.Dn(Entry.pp());
            copy.Entry.DY(Entry.pk());
            return copy;
        }
    }
}
