// The row copies that RecordReader makes when its names are not lower-cased, like 088's XmlRecordParser at the same
// place (ConnectionProperties2's cv = SetValues and dI = CopyFrom).
namespace ODataProvider {
    public partial class DataRow2 {
        /// <summary>Sets name to the values of the list (a repeated element's values).</summary>
        public void Lh(string name, ObjectList list) {
            System.Collections.Generic.List<string> held = Values(name, true);
            held.Clear();
            foreach (object value in list) {
                held.Add(value == null ? null : value.ToString());
            }
        }

        /// <summary>Takes every name and its values from the other row.</summary>
        public void DL(DataRow2 other) {
            foreach (string name in other.ps()) {
                System.Collections.Generic.List<string> held = Values(name, true);
                held.Clear();
                held.AddRange(other.Values(name, false));
            }
        }
    }
}
