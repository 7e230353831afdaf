/*
 * Holds three value converters. NumberCast and UuidVarcharCast format a value through the shared
 * ConverterEngine.CultureFormatter, using the culture named in CacheOptions; UuidVarcharCast also
 * upper-cases the text. NumericCast coerces a value to the numeric type chosen by the column type
 * code given at construction.
 */
using System;
using System.Globalization;

using EvdeFen.Sql;

namespace ODataProvider {
  /// <summary>
  /// Summary description for NumberValueCast.
  /// </summary>
  internal sealed class NumberCast : IValueConverter2 {
    public object Convert(object a, CacheOptions b) {
      if (a == null) {
        return DBNull.Value;
      }

      try {
        // The lock covers both SetCulture and Format because the formatter is shared; without it,
        // another thread could switch the culture between the two calls. An invalid CultureName,
        // or any formatting failure, surfaces as ConnectorException carrying the original message.
        lock (ConverterEngine.CultureFormatter) {
          ConverterEngine.CultureFormatter.SetCulture(new CultureInfo(b.CultureName));

          return ConverterEngine.CultureFormatter.Format(a);
        }
      } catch (Exception e) {
        throw new ConnectorException("NumberValueCast", e.Message);
      }
    }
  }

  /// <summary>
  /// Summary description for UUID2VarcharCast.
  /// </summary>
  internal sealed class UuidVarcharCast : IValueConverter2 {
    public object Convert(object a, CacheOptions b) {
      if (a == null) {
        return DBNull.Value;
      }

      try {
        lock (ConverterEngine.CultureFormatter) {
          ConverterEngine.CultureFormatter.SetCulture(new CultureInfo(b.CultureName));

          return ConverterEngine.CultureFormatter.Format(a).ToUpper();
        }
      } catch (Exception e) {
        throw new ConnectorException("UUID2VarcharCast", e.Message);
      }
    }
  }

  /// <summary>
  /// Summary description for NumericValueCast.
  /// </summary>
  internal sealed class NumericCast : IValueConverter2 {

    private ValueConverter2 converter;

    private int columnType;

    public NumericCast(int type) {
      converter = new ValueConverter2();

      // set type
      columnType = type;
    }

    /// <summary>
    /// Unlike the other converters, this returns null rather than DBNull for null input. Codes 7
    /// and 21 both yield a decimal. A code outside the listed cases throws for every non-null
    /// value.
    /// </summary>
    public object Convert(object o, CacheOptions info) {
      if (o == null) {
        return null;
      }

      // apply strong casting and convert data types accordingly
      switch (columnType) {
        case 11:
          return converter.GetValueAsInt(o, 0);
        case 12:
          return converter.GetValueAsLong(o, 0);
        case 2:
          return converter.GetValueAsByte(o, 0);
        case 10:
          return converter.GetValueAsShort(o, 0);
        case 15:
          return converter.GetValueAsFloat(o, 0);
        case 8:
          return converter.GetValueAsDouble(o, 0);
        case 7:
        case 21:
          return converter.GetValueAsDecimal(o, 0);
      }

      throw new ConnectorException("NumericValueCast", "The column type() is not the same as the object type(" + o.GetType().Name + ")");
    }
  }
}
