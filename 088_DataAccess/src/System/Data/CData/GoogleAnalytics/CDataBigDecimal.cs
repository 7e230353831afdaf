/*
 * Wraps an internal DecimalValue so callers outside the assembly can read its scale, precision,
 * sign and text form, with every member forwarding straight to the wrapped value.
 */
namespace System.Data.CData.GoogleAnalytics {
  public class CDataBigDecimal {
    private DataAccess.DecimalValue _bigDecimal;

    internal CDataBigDecimal(DataAccess.DecimalValue bigDecimal) {
      _bigDecimal = bigDecimal;
    }

    public int GetScale() {
      return _bigDecimal.GetScale();
    }

    public int GetPrecision() {
      return _bigDecimal.GetPrecision();
    }

    public bool IsPositive() {
      return _bigDecimal.IsPositiveSign();
    }

    public override string ToString() {
      return _bigDecimal.ToString();
    }
  }
}
