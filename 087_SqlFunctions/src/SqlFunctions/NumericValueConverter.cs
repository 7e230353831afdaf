using System;

namespace SqlFunctions
{
    /// <summary>
    /// Numeric converter. String output of types 1 and 16 passes the input through unchanged.
    /// </summary>
    internal sealed class NumericValueConverter : ValueConverter2
    {
    public override object ConvertValue(string value, int targetType, int scale)
    {
      if (targetType == 16)
      {
        int dataType = this.column.GetDataType();
        if (dataType == 1)
          return (object) value;
        if (dataType == 16)
          return (object) value;
        int effectiveScale = scale;
        // A scale of -1 means the column's own scale is used.
        if (scale == -1)
          effectiveScale = this.column.GetScale();
        object converted = this.source.ConvertValue(value, dataType, effectiveScale);
        return this.formatter.FormatObject(converted);
      }
      return this.source.ConvertValue(value, targetType, scale);
    }

    public static NumericValueConverter Create(IDataContext context, EvdeFen.Sql.ColumnInfo column)
    {
      if (context == null)
        throw new ArgumentException("Parameter conn is null");
      ConnectionTypeConverter formatter = ValueConverter2.GetFormatter(context);
      ConnectionTypeConverter source = ValueConverter2.GetSource(context);
      NumericValueConverter converter = new NumericValueConverter();
      converter.SetUseMirorelTime(context.GetBoolOptionFor(EvdeFen.Sql.DbOptions.UseMIRORELTime, false));
      converter.Initialize(column, formatter, source);
      return converter;
    }
  }
}
