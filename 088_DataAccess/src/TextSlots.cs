/*
 * Plain holder of four string fields, with no behaviour of its own.
 */
using EvdeFen.Sql;

namespace DataAccess {
  internal sealed class TextSlots {
    internal string first;
    internal string second;
    internal string third;
    internal string fourth;

    public TextSlots() {
    }
  }
}
