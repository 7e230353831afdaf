namespace ODataProvider
{
    using System;
    /// <summary>
    /// The converter from Timestamp with Timezone Type to CharacterType Type.
    /// </summary>
    internal sealed class TimeConverter
        : IValueConverter2
    {
        /// <summary>
        /// Converts a value of object.
        /// </summary>
        /// <param name="value">The value of object to convert.</param>
        /// <param name="options">The options for converter.</param>
        /// <returns>The converted object.</returns>
        public object Convert(object value, CacheOptions options)
        {
            if (value == null)
                return System.DBNull.Value;
            // Time values default to a time-only pattern with milliseconds; options.aqk replaces
            // it when set.
            string formatPattern = "HH:mm:ss.fff";
            if (!StringUtil.Nm(options.aqk))
            {
                formatPattern = options.aqk;
            }
            if (value is System.TimeSpan)
            {
                // A TimeSpan is formatted from its ticks, so the elapsed time is shown as a time
                // of day.
                DateTimeParts calendarLong = new DateTimeParts(((System.TimeSpan)value).Ticks);
                return calendarLong.A(formatPattern, options.aqm);
            }
            else if (value is DateTimeParts)
            {
                return ((DateTimeParts)value).A(formatPattern, options.aqm);
            }
            else if (value is IntervalValue)
                return value.ToString();
            throw new ConnectorException("TimeValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
        }
    }
}
