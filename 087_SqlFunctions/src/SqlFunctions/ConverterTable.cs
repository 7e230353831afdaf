using EvdeFen.Sql;
namespace SqlFunctions {
  /// <summary>
  /// Holds column casters.
  /// </summary>
  internal sealed class ConverterTable {
    /// <summary>
    /// Each column has 19 slots, one for each data type that GetSlot maps.
    /// </summary>
    private static int SlotCount = 19;
    /// <summary>
    /// The column casters.
    /// </summary>
    private ValueConverter2[] converters;
    /// <summary>
    /// Initializes a new instance with the specified size.
    /// </summary>
    /// <param name="a">
    /// the size
    /// </param>
    public ConverterTable(int a) {
      // For example, 3 columns need 57 slots.
      this.converters = new ValueConverter2[a * ConverterTable.SlotCount];
    }
    /// <summary>
    /// Gets the column caster with the specified values.
    /// </summary>
    /// <param name="a">
    /// the column ordinal
    /// </param>
    /// <param name="b">
    /// the output data type
    /// </param>
    /// <returns>
    /// the column caster
    /// </returns>
    public ValueConverter2 Get(int a, int b) {
      // The slot index is ordinal × 19 + type slot; for column 2 with type 16 that is 2 × 19 + 14
      // = 52.
      return this.converters[a * ConverterTable.SlotCount + ConverterTable.GetSlot(b)];
    }
    /// <summary>
    /// Sets the column caster with the specified values.
    /// </summary>
    /// <param name="a">
    /// the column ordinal
    /// </param>
    /// <param name="b">
    /// the output data type
    /// </param>
    /// <param name="c">
    /// the column caster
    /// </param>
    public void Set(int a, int b, ValueConverter2 c) {
      this.converters[a * ConverterTable.SlotCount + ConverterTable.GetSlot(b)] = c;
    }
    /// <summary>
    /// Returns the mapping ordinal.
    /// </summary>
    /// <param name="a">
    /// the data type
    /// </param>
    /// <returns>
    /// the mapping ordinal
    /// </returns>
    private static int GetSlot(int a) {
      // Type -99 maps to slot 1, which no other type uses, so it stays within the column's 19
      // slots (0 to 18).
      if (a != -99) {
        switch (a) {
        case 1:
          return 0;
        case 3:
          return 4;
        case 5:
          return 5;
        case 6:
          return 6;
        case 7:
          return 7;
        case 8:
          return 8;
        case 2:
          return 9;
        case 10:
          return 10;
        case 11:
          return 11;
        case 12:
          return 12;
        case 15:
          return 13;
        case 16:
          return 14;
        case 17:
          return 15;
        case 13:
          return 16;
        case 21:
          return 17;
        case 9:
          return 18;
        // Unknown types share slot 0 with type 1.
        default:
          return 0;
        }
      }
      return 1;
    }
  }
}
