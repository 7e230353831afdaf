/*
 * Holds one parsed key with a value that is either text or a list of nested entries; the getters
 * tell the two apart by the value's runtime type.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal sealed class ParameterEntry {
    private string key;
    private object value;

    public ParameterEntry(string key, object value) {
      this.key = key;
      this.value = value;
    }

    public string GetKey() {
      return key;
    }

    public bool IsText() {
      return value is string;
    }

    public int GetCount() {
      if (value is ObjectList) {
        return ((ObjectList)value).f();
      }
      return 0;
    }

    public ParameterEntry GetItem(int index) {
      // Needs a list value and an index below GetCount.
      return (ParameterEntry)((ObjectList)value).f(index);
    }

    public string GetText() {
      if (value is string) {
        return (string)value;
      }
      return null;
    }
  }
}
