using System.Numerics;

using OAuthClient;

namespace System.Data.CData.REST {
  /// <summary>
  /// Bridges the java BigDecimal and Core CLR BigInteger types.
  /// </summary>
  public class CDataBigDecimal {

    /// <summary>
    /// The BigDecimal object to delegate to.
    /// </summary>
    private NumericValue _bigDecimal;

    /// <summary>
    /// Initializes a new instance of the <see 
    /// cref="CDataBigDecimal"/> class.
    /// </summary>
    /// <param name="bigDecimal"></param>
    internal CDataBigDecimal(NumericValue bigDecimal) {
      // The wrapped value is not null-checked, so a null argument fails only when a member is
      // first used.
      this._bigDecimal = bigDecimal;
    }

    /// <summary>
    /// Returns the result of calling 'scale()' on the underlying BigDecimal.
    /// </summary>
    public int GetScale() {
      // Scale, precision and sign come from the wrapped value unchanged.
      return _bigDecimal.GetScale();
    }

    /// <summary>
    /// Returns the result of calling 'precision()' on the underlying BigDecimal.
    /// </summary>
    public int GetPrecision() {
      return _bigDecimal.GetPrecision();
    }

    /// <summary>
    /// Returns true if 'signum() == 1' on the underlying BigDecimal.
    /// </summary>
    public bool IsPositive() {
      // Zero is not positive here, so zero and negative values both return false.
      return _bigDecimal.IsPositive();
    }

    /// <summary>
    /// Returns the string returned by the underlying BigDecimal.
    /// </summary>
    /// <returns>The formatted string.</returns>
    public override String ToString() {
      return _bigDecimal.ToString();
    }
  }
}
