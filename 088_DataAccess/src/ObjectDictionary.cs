/*
 * Cloneable object-to-object dictionary; Clone adds each entry to a new instance, so key and value
 * objects are shared rather than copied.
 */
using System.Collections.Generic;
using System.Reflection;

namespace DataAccess {
  [DefaultMember("Item")]
  internal sealed class ObjectDictionary : Dictionary<object, object>, System.ICloneable {
    public object Clone() {
      ObjectDictionary copy = new ObjectDictionary();
      foreach (KeyValuePair<object, object> item in this) {
        copy.Add(item.Key, item.Value);
      }
      return copy;
    }
  }
}
