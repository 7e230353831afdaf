namespace SqlFunctions
{
    /// <summary>
    /// Time column converter. For string output it formats to seconds, and adds milliseconds only
    /// when they are non-zero, unless raw strings are kept.
    /// </summary>
    internal sealed class TimeValueConverter : TemporalValueConverter
    {
        public override object ConvertValue(string value, int targetType, int scale)
        {
            bool toString = targetType == 16;
            object result;
            if (toString)
            {
                bool raw = this.keepRawString;
                if (raw)
                {
                    result = value;
                }
                else
                {
                    object converted = this.source.ConvertValue(value, this.column.GetDataType(), scale);
                    string format = "HH:mm:ss";
                    bool hasMilliseconds = (converted is DateValue && ((DateValue)converted).GetMillisecond() > 0) || (converted is TimeBase && ((TimeBase)converted).GetMilliseconds() > 0);
                    if (hasMilliseconds)
                    {
                        format = "HH:mm:ss.fff";
                    }
                    result = this.formatter.FormatWithPattern(converted, format);
                }
            }
            else
            {
                result = base.ConvertValue(value, targetType, scale);
            }
            return result;
        }
    }
}
