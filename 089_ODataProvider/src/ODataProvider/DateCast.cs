/*
 * Formats a date value as text for CacheOptions. Null becomes DBNull. The pattern is b.DateFormat,
 * or "yyyy-MM-dd" when that is null or empty. A DateTime goes through DateTimeParts built from its
 * ticks, and any other type except DateTimeParts throws ConnectorException.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
  /// <summary>
  /// Summary description for DateValueCast.
  /// </summary>
  internal sealed class DateCast : IValueConverter2 {
    public object Convert(object a, CacheOptions b) {
      if (a == null) {
        return DBNull.Value;
      }

      string dateFormat = "yyyy-MM-dd";
      if (!StringUtil.IsNullOrEmpty(b.DateFormat)) {
        dateFormat = b.DateFormat;
      }

      if (a is DateTime) {
        DateTimeParts result = new DateTimeParts(((DateTime)a).Ticks);

        return result.Format(dateFormat, b.DateCulture);
      } else if (a is DateTimeParts) {
        return ((DateTimeParts)a).Format(dateFormat, b.DateCulture);
      }

      throw new ConnectorException("DateValueCast", "The column type() is not the same as the object type(" + a.GetType().Name + ")");
    }
  }
}
