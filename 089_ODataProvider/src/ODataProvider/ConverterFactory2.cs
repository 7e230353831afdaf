namespace ODataProvider
{
    /// <summary>
    /// The utility class to get CMbTypeConverter instance between the two datatypes.
    /// </summary>
    internal sealed class ConverterFactory2
    {
        /// <summary>
        /// Gets a converter between two data types.
        /// </summary>
        /// <param name="sourceDataType">The data type to convert.</param>
        /// <param name="destDataType">The data type to be converted to.</param>
        /// <param name="options">The options for converter.</param>
        /// <returns>A converter between two data types.</returns>
        public static IValueConverter2 GetConverter(EvdeFen.Sql.ColumnInfo sourceDataType, EvdeFen.Sql.ColumnInfo destDataType, CacheOptions options)
        {
            int typeSrc = sourceDataType.GetDataType();
            int typeDest = destDataType.GetDataType();
            // Only the source types in these cases get a converter; every other pair returns null,
            // which leaves the value unconverted.
            switch (typeSrc)
            {
                case 6:
                    // Types 16 and 23 are the two text targets that every convertible source type
                    // accepts.
                    if (typeDest == 16 || typeDest == 23)
                        return new TimestampConverter();
                    return null;
                case 17:
                    if (typeDest == 16 || typeDest == 23)
                        return new TimeConverter();
                    return null;
                case 5:
                    if (typeDest == 16 || typeDest == 23)
                        return new DateCast();
                    return null;
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                case 21:
                    if (typeDest == 16 || typeDest == 23)
                        return new NumberCast();
                    // Numeric to the same numeric type needs no conversion.
                    if (typeSrc == typeDest)
                        return null;
                    // Between different numeric types in this set, NumericCast converts to the
                    // destination type.
                    if (typeDest == 11 || typeDest == 12 || typeDest == 2 || typeDest == 10 || typeDest == 15 || typeDest == 8 || typeDest == 7 || typeDest == 21)
                        return new NumericCast(typeDest);
                    return null;
                case 9:
                    if (typeDest == 16 || typeDest == 23)
                        return new UuidVarcharCast();
                    return null;
            }
            return null;
        }
    }
}
