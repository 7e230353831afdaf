namespace ODataProvider
{
    using System;
    /// <summary>
    /// The converter from TimestampType to CharacterType.
    /// </summary>
    internal sealed class TimestampConverter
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
            // A null becomes DBNull so the database receives SQL NULL.
            if (value == null)
                return System.DBNull.Value;
            // The default pattern writes the date, time with milliseconds and the UTC offset.
            // options.aqk, when set, replaces it.
            string formatPattern = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
            if (!StringUtil.Nm(options.aqk))
            {
                formatPattern = options.aqk;
            }
            if (value is System.DateTime)
            {
                // A DateTime is wrapped by its tick count, so the value is formatted as the same
                // instant.
                DateTimeParts calendarLong = new DateTimeParts(((System.DateTime)value).Ticks);
                return calendarLong.A(formatPattern, options.aqm);
            }
            else if (value is DateTimeParts)
            {
                return ((DateTimeParts)value).A(formatPattern, options.aqm);
            }
            // Any other runtime type is rejected, not formatted through ToString.
            throw new ConnectorException("TimeStampValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
        }
    }
}
