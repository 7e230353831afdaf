namespace SqlFunctions {
  /// <summary>
  /// Does not cast values, just returns the specified value.
  /// </summary>
  internal sealed class PassThroughConverter : ValueCast {
    public override object ConvertValue(object a, ParseOptions b) {
      // ConverterFactory.Identity is this converter, and it is compared by Equals to skip
      // conversion.
      return a;
    }
  }
}
