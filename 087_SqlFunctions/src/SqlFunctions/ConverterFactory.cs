namespace SqlFunctions {
  /// <summary>
  /// Provides value converters between data types.
  /// </summary>
  internal sealed class ConverterFactory {
    /// <summary>
    /// The default implementation.
    /// </summary>
    public static ValueConverter2 Identity = new PassThroughConverter();
    /// <summary>
    /// Gets an implementation with the specified values.
    /// </summary>
    /// <param name="a">
    /// the input data type
    /// </param>
    /// <param name="b">
    /// the output data type
    /// </param>
    /// <returns>
    /// the implementation
    /// </returns>
    public static ValueConverter2 ResolveConverter(int a, int b) {
      // Only type 1 to type 16 gets a real conversion, to a hexadecimal string; every other pair
      // passes the value through.
      if (a == 1) {
        if (b == 16) {
          return new BinaryToHexConverter();
        }
        return ConverterFactory.Identity;
      }
      return ConverterFactory.Identity;
    }
  }
}
