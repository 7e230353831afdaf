using System;

namespace EvdeFen.Sql
{
    /// <summary>
    /// This Is an immutable object with static information about each type.
    /// </summary>
    public class DataTypeInfo
    {

        // Data type code of the type
        public readonly int DataType;
        // Data type per SQL types, This getSQLDataType
        public readonly int SQLDataType;

        // precision of the SQL data type, This getPrecision
        public readonly int Precision;
        // Can this data type Be null, This getNullable
        public readonly int Nullable;
        // Can this data type be used in search clause between != , This getSearchable 
        public readonly int Searchable;
        // Name of the SQL type, This getTypeName
        public readonly string TypeName;
        // Local Name of the SQL type causes I18N Issues, This getLocalTypeName
        public readonly string LocalTypeName;

        // Prefix Literal used with this type, This getLiteralPrefix
        public readonly string LiteralPrefix;
        // Suffix Literal used with this type, This getLiteralSuffix
        public readonly string LiteralSuffix;
        // Create Parameters Arguments for DDM based on DBC Target, This getCreateParams
        public readonly string CreateParams;
        /// <summary>
        /// minimum scale for this data type, This getMinimumScale.
        /// </summary>
        public readonly Nullable<Int32> MinimumScale;
        /// <summary>
        /// The maximum scale supported by the data type
        /// </summary>
        public readonly Nullable<Int32> MaximumScale;
        /// <summary>
        /// sql datetime subcode, Null if not datetime or internval.
        /// </summary>
        public readonly Nullable<Int32> SqlDateTimeSub;
        /// <summary>
        /// numprec radix, Null if not Numeric, getNumPrecRadix.
        /// </summary>
        public readonly Nullable<Int32> NumPrecRadix;
        /// <summary>
        /// interval precision, Null if not Interval.
        /// </summary>
        public readonly Nullable<Int32> IntervalPrecision;
        /// <summary>
        /// Case Sensitivity of the DataType, This isCaseSensitive.
        /// </summary>
        public readonly Nullable<Boolean> CaseSensitive;
        /// <summary>
        /// Unsigned attribute of the data type, nullable.
        /// </summary>
        public readonly Nullable<Boolean> UnsignedAttribute;

        /// <summary>
        /// Fixed Precision Scale of the data type, nullable.
        /// </summary>
        public readonly Nullable<Boolean> FixedPrecScale;
        /// <summary>
        /// Auto INcrement for the data type, This isAutoIncrement.
        /// </summary>
        public readonly Nullable<Boolean> AutoIncrement;

        /// <summary>
        /// Constructor
        /// </summary>
        public DataTypeInfo(
            // Name of the SQL type, This getTypeName
            String typeName,
            // Data type per SQL types, This getSQLDataType
            int dataType,
            // precision of the SQL data type, This getPrecision
            int precision,
            // Prefix Literal used with this type, This getLiteralPrefix
            String literalPrefix,
            // Suffix Literal used with this type, This getLiteralSuffix
            String literalSuffix,
            // Create Parameters Arguments for DDM based on DBC Target, This getCreateParams
            String createParams,
            // Can this data type Be null, This getNullable
            int nullable,
            // Case Sensitivity of the DataType, This isCaseSensitive.
            Nullable<Boolean> caseSensitive,
            // Can this data type be used in search clause between != , This getSearchable
            int searchable,
            // Unsigned attribute of the data type, nullable.
            Nullable<Boolean> unsignedAttribute,
            // Is Fixed Precision Scale of the data type.
            Nullable<Boolean> fixedPrecScale,
            // Auto Increment for the data type, This isAutoIncrement.
            Nullable<Boolean> autoIncrement,
            // Local Name of the SQL type causes I18N Issues, This getLocalTypeName
            String localTypeName,
            // minimum scale for this data type, This getMinimumScale.
            Nullable<Int32> minimumScale,
            // Maximum Scale for this data type, This getMaximumScale.
            Nullable<Int32> maximumScale,
            // Sql datatype code, This getSQLDataType.
            int sqlDataType,
            // sql datetime subcode, Null if not datetime or internval.
            Nullable<Int32> sqlDateTimeSub,
            // numprec radix, Null if not Numeric.
            Nullable<Int32> numPrecRadix,
            // interval precision, Null if not Interval.
            Nullable<Int32> intervalPrecision
            ) {
            // Every field is assigned once here and nothing else in the class writes to them, so
            // an instance never changes after construction.
            TypeName = typeName;
            DataType = dataType;
            Precision = precision;
            LiteralPrefix = literalPrefix;
            LiteralSuffix = literalSuffix;
            CreateParams = createParams;
            Nullable = nullable;
            CaseSensitive = caseSensitive;
            Searchable = searchable;
            UnsignedAttribute = unsignedAttribute;
            FixedPrecScale = fixedPrecScale;
            AutoIncrement = autoIncrement;
            LocalTypeName = localTypeName;
            MinimumScale = minimumScale;
            MaximumScale = maximumScale;
            // SQLDataType is kept apart from DataType so a caller can report a different SQL code;
            // the shorter overload passes the same value for both.
            SQLDataType = sqlDataType;
            SqlDateTimeSub = sqlDateTimeSub;
            NumPrecRadix = numPrecRadix;
            IntervalPrecision = intervalPrecision;

        }

        /// <summary>
        /// Convenience overload for non-interval types: SQLDataType is set equal to dataType and
        /// IntervalPrecision is always null.
        /// </summary>
        public DataTypeInfo(
            // Name of the SQL type, This getTypeName
            String typeName,
            // Data type per SQL types, This getSQLDataType
            int dataType,
            // precision of the SQL data type, This getPrecision
            int precision,
            // Prefix Literal used with this type, This getLiteralPrefix
            String literalPrefix,
            // Suffix Literal used with this type, This getLiteralSuffix
            String literalSuffix,
            // Create Parameters Arguments for DDM based on DBC Target, This getCreateParams
            String createParams,
            // Can this data type Be null, This getNullable
            int nullable,
            // Case Sensitivity of the DataType, This isCaseSensitive.
            Nullable<Boolean> caseSensitive,
            // Can this data type be used in search clause between != , This getSearchable
            int searchable,
            // Unsigned attribute of the data type, nullable.
            Nullable<Boolean> unsignedAttribute,
            // Is Fixed Precision Scale of the data type.
            Nullable<Boolean> fixedPrecScale,
            // Auto Increment for the data type, This isAutoIncrement.
            Nullable<Boolean> autoIncrement,
            // Local Name of the SQL type causes I18N Issues, This getLocalTypeName
            String localTypeName,
            // minimum scale for this data type, This getMinimumScale.
            Nullable<Int32> minimumScale,
            // Maximum Scale for this data type, This getMaximumScale.
            Nullable<Int32> maximumScale,
            // sql datetime subcode, Null if not datetime or internval.
            Nullable<Int32> sqlDateTimeSub,
            // numprec radix, Null if not Numeric.
            Nullable<Int32> numPrecRadix
            ) :
            this(typeName, dataType, precision, literalPrefix, literalSuffix, createParams, 
                nullable, caseSensitive, searchable, unsignedAttribute, fixedPrecScale, autoIncrement, 
                localTypeName, minimumScale, maximumScale, dataType, sqlDateTimeSub, numPrecRadix, null) {
        }

    }

}
