/*
 * Turns a byte array into a string made of "0x" followed by the formatter's output and maps null
 * to DBNull; any other input raises a NumberValueCast ProviderException.
 */
namespace SqlFunctions {
  /// <summary>
  /// Converts binary values to hexadecimal strings.
  /// </summary>
  internal sealed class BinaryToHexConverter : ValueCast {
    public override object ConvertValue(object a, ParseOptions b) {
      if (a == null) {
        return System.DBNull.Value;
      }
      object c;
      if (a is byte[]) {
        try {
          c = "0x" + ConnectionTypeConverter.Default.FormatObject(a);
        } catch (System.Exception d) {
          // A formatter failure keeps only its message in the new exception.
          throw new ProviderException("NumberValueCast", d.Message);
        }
      } else {
        throw new ProviderException("NumberValueCast", "Could not cast the value to string with \"" + a.GetType().Name + "\".");
      }
      return c;
    }
  }
}
