/*
 * Turns a column's type code and its optional column size, precision and scale into a
 * ResultDataType, fills any missing parts from data-source defaults, and clamps them to configured
 * limits. The constructor either reads those limits from a connection's properties or, with no
 * connection, builds the baseline result types that the default paths read through the static
 * Defaults instance. GetResultType converts the raw size, precision and scale objects through
 * getLength, where null becomes -1 for "unspecified", and passes them to CreateResultType, which
 * throws for several codes when a required part is missing. BuildResultType takes the same inputs
 * but substitutes defaults where CreateResultType would throw. Both return the shared Defaults
 * object when nothing is specified; otherwise they reuse a per-instance cached ResultDataType
 * whose values match the request, and create a new one on a mismatch.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Abstract base class. Derived classes supply GetDefaultPrecision, GetDefaultScale and
    /// ComputeSize, and this class holds the connection limits and the per-instance cache of result
    /// types. In the int fields and the method arguments, -1 means "unspecified" or "no limit".
    /// </summary>
    internal abstract class DataTypeDescriptor
    {
        /// <summary>
        /// The shared descriptor that holds the default result types.
        /// </summary>
        protected internal static DataTypeDescriptor Defaults;

        /// <summary>
        /// Cache slot for code 2. The null-connection constructor fills it; otherwise the first
        /// explicit request fills it. Later requests get this same object back only when their
        /// column size and precision equal its values.
        /// </summary>
        ResultDataType tinyIntType;

        /// <summary>
        /// Cache slot for code 10, filled and matched the same way as tinyIntType.
        /// </summary>
        ResultDataType smallIntType;

        ResultDataType intType;

        ResultDataType bigIntType;

        /// <summary>
        /// Cache slot for code 15. Its precision may already have been lowered by the MaxPrecision
        /// cap when it was created.
        /// </summary>
        ResultDataType realType;

        ResultDataType doubleType;

        /// <summary>
        /// Cache slot for code 7. Unlike the integer slots, it is matched on column size, precision
        /// and scale together.
        /// </summary>
        ResultDataType decimalType;

        ResultDataType bitType;

        /// <summary>
        /// Cache slot for code 17. It is matched on column size and scale only, because its
        /// precision is always stored as 0.
        /// </summary>
        ResultDataType timeType;

        ResultDataType dateType;

        ResultDataType timestampType;

        /// <summary>
        /// Cache slot for non-key requests of code 16. The null-connection constructor starts it at
        /// size 2000; otherwise the first explicit size fills it.
        /// </summary>
        ResultDataType varcharType;

        /// <summary>
        /// Cache slot for key-sized code-16 requests. The baseline uses 255, the same value
        /// GetKeyColumnSize falls back to, so the default key paths can return the shared object.
        /// </summary>
        ResultDataType keyVarcharType;

        /// <summary>
        /// Cache slot for code 1. It is matched on column size alone.
        /// </summary>
        ResultDataType binaryType;

        /// <summary>
        /// Whether identifier types are reported as text.
        /// </summary>
        bool useStringForGuid;

        /// <summary>
        /// The default column size of the data source
        /// </summary>
        protected internal int DefaultColumnSize;

        /// <summary>
        /// The size of the boolean column
        /// </summary>
        protected internal int BooleanColumnSize;

        /// <summary>
        /// Read from the 'datetimecolumnsize' connection property. getIntProperty yields -1 when
        /// the property is absent or cannot be parsed.
        /// </summary>
        protected internal int DateTimeColumnSize;

        /// <summary>
        /// Read from 'datecolumnsize'. The -1 convention for absent values is the same as for the
        /// other properties.
        /// </summary>
        protected internal int DateColumnSize;

        /// <summary>
        /// Read from 'timecolumnsize'. The -1 convention for absent values is the same as for the
        /// other properties.
        /// </summary>
        protected internal int TimeColumnSize;

        /// <summary>
        /// The default decimal precision of the data source
        /// </summary>
        protected internal int DefaultDecimalPrecision;

        /// <summary>
        /// The default decimal scale of the data source
        /// </summary>
        protected internal int DefaultDecimalScale;

        /// <summary>
        /// The default timestamp scale of the data source
        /// </summary>
        protected internal int DefaultTimestampScale;

        /// <summary>
        /// Upper bound for key-sized text columns. It comes from the connection property, or else
        /// from the connection option; -1 leaves GetKeyColumnSize to use 255.
        /// </summary>
        protected internal int MaxKeyColumnSize;

        /// <summary>
        /// Upper bound on text column sizes; -1 means no bound. A configured 0 is turned into -1 by
        /// the constructor.
        /// </summary>
        protected internal int MaximumColumnSize;

        /// <summary>
        /// Precision cap for codes 15, 8 and 7, and also the scale cap for code 7 through
        /// GetMaxPrecision. When it is -1, every cap check is skipped.
        /// </summary>
        protected internal int MaxPrecision;

        /// <summary>
        /// Read from 'defaultdecimaldisplaysize' with the usual -1 fallback.
        /// </summary>
        protected internal int DefaultDecimalDisplaySize;

        internal static byte[] ScratchBuffer;

        public abstract int ComputeSize(int type, int length, bool flag);

        /// <summary>
        /// The base constructor calls this when it gets no connection. The derived override
        /// therefore runs before the derived constructor body: it sees the derived field
        /// initializers but not values assigned in that body. It also fills missing precision in
        /// both builder methods.
        /// </summary>
        protected internal abstract int GetDefaultPrecision(int type);

        /// <summary>
        /// Like GetDefaultPrecision, this can run during base construction. It supplies the
        /// baseline scales for codes 7, 17 and 6, and fills missing scales later.
        /// </summary>
        protected internal abstract int GetDefaultScale(int type);

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeDescriptor"/> class.
        /// </summary>
        /// <param name="connection">The connection<see cref="ProviderConnection2"/></param>
        protected internal DataTypeDescriptor(ProviderConnection2 connection)
        {
            // The two setups exclude each other. With a connection, only the limits are read, and
            // the method returns before any cached type is built. With null, the int limits keep
            // their default value of 0 rather than -1, and the cached types are created.
            if (connection != null)
            {
                // Every getIntProperty read gives -1 for a missing or malformed value. The checks
                // that follow rely on that sentinel.
                this.MaximumColumnSize = getIntProperty(connection, "MaximumColumnSize");

                // A configured 0 is treated as "no limit". For example, MaximumColumnSize=0
                // becomes -1, so every later "!= -1" guard skips the size cap.
                if (this.MaximumColumnSize == 0)
                {
                    this.MaximumColumnSize = -1;
                }

                this.DefaultColumnSize = getIntProperty(connection, "defaultcolumnsize");

                // Keeps the default no larger than a real maximum. For example, a maximum of 4000
                // and a default of 8000 give 4000. A missing default (-1) stays unchanged, because
                // 4000 < -1 is false.
                if (
                    (this.MaximumColumnSize != -1) &&
                    (this.MaximumColumnSize < this.DefaultColumnSize)
                )
                {
                    this.DefaultColumnSize = this.MaximumColumnSize;
                }

                // Here -1 means no override. The decimal branches apply these values only when the
                // caller leaves size, precision and scale all unspecified.
                this.DefaultDecimalPrecision = getIntProperty(connection, "defaultdecimalprecision");

                this.DefaultDecimalScale = getIntProperty(connection, "defaultdecimalscale");

                // With -1, a fully unspecified timestamp request returns Defaults.timestampType
                // unchanged. Any other value, 0 included, produces a type with that scale.
                this.DefaultTimestampScale = getIntProperty(connection, "defaulttimestampscale");

                this.BooleanColumnSize = getIntProperty(connection, "booleancolumnsize");

                this.DateTimeColumnSize = getIntProperty(connection, "datetimecolumnsize");

                this.DateColumnSize = getIntProperty(connection, "datecolumnsize");

                this.TimeColumnSize = getIntProperty(connection, "timecolumnsize");

                // Unlike the other reads, this passes 28 to the parser as the fallback value.
                this.MaxPrecision = getIntPropertyOrDefault(connection, "maxprecision", 28);

                // The assignment sits inside the condition: the property value is stored first.
                // Only when that value is -1 does the connection option supply one, and the option
                // also defaults to -1, so GetKeyColumnSize then falls back to 255.
                if (
                    (this.MaxKeyColumnSize = getIntProperty(connection, "MaxKeyColumnSize")) == -1
                )
                {
                    this.MaxKeyColumnSize =
                        connection.GetIntOptionFor(DbOptions.MaxKeyColumnSize, -1);
                }

                this.DefaultDecimalDisplaySize = getIntProperty(connection, "defaultdecimaldisplaysize");

                // A comma-separated list of type names. Only two of the names have an effect here:
                // 'UUID' and 'uniqueidentifier', which switch identifier code 9 to a text result.
                string ignoretypes =
                    connection.GetConnectionProperty("ignoretypes");

                // A null or empty list skips the scan and leaves useStringForGuid false.
                if (!StringUtil2.IsNullOrEmpty(ignoretypes))
                {
                    var strs =
                        StringUtil2.Split(ignoretypes, ',');

                    for (int i = 0; i < strs.Length; i++)
                    {
                        // Each entry must match one of the names as a whole, ignoring case. For
                        // example, 'int,uuid' sets the flag at the second entry, and the loop
                        // stops at the first match.
                        if (
                            StringUtil2.EqualsIgnoreCase(strs[i], "UUID")
                             ||
                             StringUtil2.EqualsIgnoreCase(strs[i], "uniqueidentifier")
                        )
                        {
                            this.useStringForGuid = true;
                            break;
                        }
                    }
                }

                // Leaves every cached slot null. This instance fills them lazily on its first
                // explicit requests, and fully unspecified requests are answered from Defaults
                // instead.
                return;
            }

            // Baseline types for an instance built without a connection. Their column sizes equal
            // GetDefaultColumnSize for the same codes, so an explicit request for the default size
            // can reuse these objects.
            this.tinyIntType
                = new ResultDataType(2, 1, this.GetDefaultPrecision(2), 0);

            this.smallIntType
                = new ResultDataType(10, 2, this.GetDefaultPrecision(10), 0);

            this.intType =
                new ResultDataType(11, 4, this.GetDefaultPrecision(11), 0);

            this.bigIntType =
                new ResultDataType(12, 8, this.GetDefaultPrecision(12), 0);

            // The baseline precision for code 15 comes from the derived class. The MaxPrecision
            // checks later compare against this value to decide whether Defaults.realType can be
            // returned as is.
            this.realType =
                new ResultDataType(15, 4, this.GetDefaultPrecision(15), 0);

            this.doubleType =
                new ResultDataType(8, 8, this.GetDefaultPrecision(8), 0);

            // Decimal is the only baseline that takes both precision and scale from the derived
            // overrides. Its size of 17 matches GetDefaultColumnSize(7).
            this.decimalType =
                new ResultDataType(7, 17, this.GetDefaultPrecision(7),
                             this.GetDefaultScale(7));

            this.bitType =
                new ResultDataType(3, 1, this.GetDefaultPrecision(3), 0);

            // The date and time baselines store precision 0. Time and timestamp take their scale
            // from GetDefaultScale, while date keeps scale 0.
            this.timeType =
                new ResultDataType(17, 5, 0, this.GetDefaultScale(17));

            this.dateType =
                new ResultDataType(5, 3, 0, 0);

            this.timestampType =
                new ResultDataType(6, 8, 0, this.GetDefaultScale(6));

            // The text baseline of 2000 matches GetDefaultColumnSize(16). The key variant below
            // uses 255, the same fallback as GetKeyColumnSize.
            this.varcharType =
                new ResultDataType(16, 2000, 0, 0);

            this.keyVarcharType =
                new ResultDataType(16, 255, 0, 0);

            // The binary baseline of 2000 matches the fallback size that GetDefaultColumnSize
            // gives to unlisted codes such as 1.
            this.binaryType =
                new ResultDataType(1, 2000, 0, 0);
        }

        /// <summary>
        /// Overload for non-key columns: it forwards with useKeySize false.
        /// </summary>
        public ResultDataType GetResultType(int type, object columnSize, object precision, object scale)
        {
            return GetResultType(type, columnSize, precision, scale, false);
        }

        /// <summary>
        /// Each of the three objects goes through getLength. Null becomes -1, and a non-numeric
        /// string or an unsupported boxed type throws before CreateResultType runs.
        /// </summary>
        public ResultDataType GetResultType(
            int type, object columnSize, object precision, object scale, bool useKeySize)
        {
            int lengthByColumnSize = getLength(columnSize);

            int lengthByPrecision = getLength(precision);

            int lengthByScale = getLength(scale);

            return
                CreateResultType(type, lengthByColumnSize, lengthByPrecision, lengthByScale, useKeySize);
        }

        /// <summary>
        /// Strict variant: for codes 2, 10, 11, 12, 15, 8, 7, 3, 17, 5 and 6, a required part that
        /// the caller leaves at -1 raises an SQL exception instead of being defaulted. When
        /// everything is -1, the shared Defaults object is returned. Otherwise this instance's slot
        /// is reused when its values match.
        /// </summary>
        public ResultDataType CreateResultType(
            int type, int columnSize, int precision, int scale, bool useKeySize)
        {
            switch (type)
            {
                case 2:
                    {
                        // With both parts unspecified, this returns the shared default rather than
                        // this instance's slot, so an instance configured from a connection still
                        // hands out the baseline. The scale argument is ignored for this code.
                        if ((columnSize == -1) && (precision == -1))
                        {
                            return Defaults.tinyIntType;
                        }

                        // Reached only with at least one part given, and precision must be one of
                        // them. For example, size 1 with precision -1 throws, while precision 3
                        // with size -1 passes and gets size 1 on the next step.
                        checkPrecision(precision, type);

                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(type);
                        }

                        // The first explicit request fills the slot. If the slot holds (1, 3), a
                        // later request for (1, 5) gets a new, uncached ResultDataType, and the
                        // slot keeps (1, 3).
                        if (this.tinyIntType == null)
                        {
                            this.tinyIntType = new ResultDataType(type, columnSize, precision, 0);
                        }

                        if (this.tinyIntType.ColumnSize == columnSize && this.tinyIntType.Precision == precision)
                        {
                            return this.tinyIntType;
                        }
                        else
                        {
                            return new ResultDataType(type, columnSize, precision, 0);
                        }
                    }
                case 10:
                    {
                        if ((columnSize == -1) && (precision == -1))
                        {
                            return Defaults.smallIntType;
                        }

                        // Same rules as code 2; only the default size from GetDefaultColumnSize
                        // differs, at 2.
                        checkPrecision(precision, type);

                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (smallIntType == null)
                        {
                            smallIntType = new ResultDataType(type, columnSize, precision, 0);
                        }

                        if (smallIntType.ColumnSize == columnSize && smallIntType.Precision == precision)
                        {
                            return smallIntType;
                        }
                        else
                        {
                            return new ResultDataType(type, columnSize, precision, 0);
                        }
                    }

                case 11:
                    {
                        if (columnSize == -1 && precision == -1)
                        {
                            return Defaults.intType;
                        }

                        // Same rules as code 2, with a default size of 4.
                        checkPrecision(precision, type);

                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (intType == null)
                        {
                            intType = new ResultDataType(type, columnSize, precision, 0);
                        }

                        if (intType.ColumnSize == columnSize && intType.Precision == precision)
                        {
                            return intType;
                        }
                        else
                        {
                            return new ResultDataType(type, columnSize, precision, 0);
                        }
                    }

                case 12:
                    if (columnSize == -1 && precision == -1)
                    {
                        return Defaults.bigIntType;
                    }

                    // Same rules as code 2, with a default size of 8.
                    checkPrecision(precision, type);

                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(type);
                    }

                    if (this.bigIntType == null)
                    {
                        this.bigIntType = new ResultDataType(type, columnSize, precision, 0);
                    }

                    if (this.bigIntType.ColumnSize == columnSize && this.bigIntType.Precision == precision)
                    {
                        return this.bigIntType;
                    }
                    else
                    {
                        return new ResultDataType(type, columnSize, precision, 0);
                    }
                case 15:
                    // Floating codes 15 and 8 follow the integer pattern and add MaxPrecision
                    // capping.
                    if (columnSize == -1 && precision == -1)
                    {
                        ResultDataType dt = Defaults.realType;

                        // When the baseline precision exceeds the cap, a capped type is built
                        // instead of returning the shared object. For example, baseline precision
                        // 24 with MaxPrecision 15 continues with the baseline size and precision
                        // 15, so checkPrecision then passes.
                        if (this.MaxPrecision != -1 && dt.Precision > this.MaxPrecision)
                        {
                            columnSize = dt.ColumnSize;
                            precision = this.MaxPrecision;
                        }
                        else
                        {
                            return dt;
                        }
                    }

                    checkPrecision(precision, type);

                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(type);
                    }

                    // An explicit precision is capped too before the cache comparison. For
                    // example, 20 with MaxPrecision 15 becomes 15.
                    if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
                    {
                        precision = this.MaxPrecision;
                    }

                    if (this.realType == null)
                    {
                        this.realType = new ResultDataType(type, columnSize, precision, 0);
                    }

                    if (this.realType.ColumnSize == columnSize && this.realType.Precision == precision)
                    {
                        return this.realType;
                    }
                    else
                    {
                        return new ResultDataType(type, columnSize, precision, 0);
                    }
                case 8:
                    if (columnSize == -1 && precision == -1)
                    {
                        ResultDataType dt = Defaults.doubleType;

                        // Same cap logic as code 15, applied to the code-8 baseline and slot.
                        if (this.MaxPrecision != -1 && dt.Precision > this.MaxPrecision)
                        {
                            columnSize = dt.ColumnSize;
                            precision = this.MaxPrecision;
                        }
                        else
                        {
                            return dt;
                        }
                    }

                    checkPrecision(precision, type);

                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(type);
                    }

                    if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
                    {
                        precision = this.MaxPrecision;
                    }

                    if (this.doubleType == null)
                    {
                        this.doubleType = new ResultDataType(type, columnSize, precision, 0);
                    }

                    if (this.doubleType.ColumnSize == columnSize && this.doubleType.Precision == precision)
                    {
                        return this.doubleType;
                    }
                    else
                    {
                        return new ResultDataType(type, columnSize, precision, 0);
                    }
                case 7:
                    // A fully unspecified decimal starts from the baseline and then applies the
                    // connection's overrides and cap. If none of them changes anything, the shared
                    // baseline is returned.
                    if (columnSize == -1 && precision == -1 && scale == -1)
                    {
                        ResultDataType dt = Defaults.decimalType;

                        // An override applies only when it is configured and differs from the
                        // baseline, so a configuration equal to the baseline still returns the
                        // shared object.
                        if (this.DefaultDecimalPrecision > -1 && dt.Precision != this.DefaultDecimalPrecision)
                        {
                            precision = this.DefaultDecimalPrecision;
                        }

                        if (this.DefaultDecimalScale > -1 && dt.Scale != this.DefaultDecimalScale)
                        {
                            scale = this.DefaultDecimalScale;
                        }

                        // The test uses the baseline's precision, not an override just applied.
                        // When it fires, it replaces that override: baseline 30, override 38 and
                        // cap 28 end at 28.
                        if (this.MaxPrecision != -1 && dt.Precision > this.MaxPrecision)
                        {
                            precision = this.MaxPrecision;
                        }

                        // All three are still -1 only when no override and no cap applied.
                        if (columnSize == -1 && precision == -1 && scale == -1)
                        {
                            return dt;
                        }

                        // Fills whatever the overrides left unset. For example, with only
                        // DefaultDecimalScale 4 configured, the result is size 17, precision from
                        // GetDefaultPrecision(7) and scale 4.
                        if (columnSize == -1)
                        {
                            columnSize = this.GetDefaultColumnSize(7);
                        }

                        if (precision == -1)
                        {
                            precision = this.GetDefaultPrecision(7);
                        }

                        if (scale == -1)
                        {
                            scale = this.GetDefaultScale(7);
                        }
                    }

                    // After the block above, this check always passes for a fully unspecified
                    // request. A partly specified one throws if precision or scale is -1; for
                    // example, (20, 10, -1) throws on the scale.
                    checkPrecisionAndScale(precision, scale, type);

                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(type);
                    }

                    // An explicit precision above the cap is lowered, whether it came from the
                    // caller or from an override.
                    if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
                    {
                        precision = this.MaxPrecision;
                    }

                    // GetMaxPrecision(7) returns MaxPrecision, so the scale is held to the same
                    // cap. A cap of 28 with scale 30 gives 28.
                    if (GetMaxPrecision(type) != -1 && scale > GetMaxPrecision(type))
                    {
                        scale = GetMaxPrecision(type);
                    }

                    if (this.decimalType == null)
                    {
                        this.decimalType = new ResultDataType(type, columnSize, precision, scale);
                    }

                    // The decimal slot is reused only when size, precision and scale all match.
                    if (this.decimalType.ColumnSize == columnSize && this.decimalType.Precision == precision && this.decimalType.Scale == scale)
                    {
                        return this.decimalType;
                    }
                    else
                    {
                        return new ResultDataType(type, columnSize, precision, scale);
                    }
                case 3:
                    // For code 3, column size is the required part and precision is defaulted, the
                    // reverse of the integer codes.
                    if (columnSize == -1 && precision == -1)
                    {
                        return Defaults.bitType;
                    }

                    // A request with precision given but size -1 throws here.
                    checkColumnSize(columnSize, type);

                    if (precision == -1)
                    {
                        precision = this.GetDefaultPrecision(type);
                    }

                    if (this.bitType == null)
                    {
                        this.bitType = new ResultDataType(type, columnSize, precision, 0);
                    }

                    if (this.bitType.ColumnSize == columnSize && this.bitType.Precision == precision)
                    {
                        return this.bitType;
                    }
                    else
                    {
                        return new ResultDataType(type, columnSize, precision, 0);
                    }
                case 17:
                    // Time requires a scale. Its precision is always stored as 0, and any
                    // precision argument is ignored.
                    if (columnSize == -1 && scale == -1)
                    {
                        return Defaults.timeType;
                    }

                    // A size without a scale throws, for example (5, any, -1).
                    checkScale(scale, type);

                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(type);
                    }

                    if (this.timeType == null)
                    {
                        this.timeType = new ResultDataType(type, columnSize, 0, scale);
                    }

                    if (this.timeType.ColumnSize == columnSize && this.timeType.Scale == scale)
                    {
                        return this.timeType;
                    }
                    else
                    {
                        return new ResultDataType(type, columnSize, 0, scale);
                    }
                case 5:
                    // Date mirrors time in reverse: column size is required and scale is
                    // defaulted.
                    if (columnSize == -1 && scale == -1)
                    {
                        return Defaults.dateType;
                    }

                    checkColumnSize(columnSize, type);

                    if (scale == -1)
                    {
                        scale = this.GetDefaultScale(type);
                    }

                    if (this.dateType == null)
                    {
                        this.dateType = new ResultDataType(type, columnSize, 0, scale);
                    }

                    if (this.dateType.ColumnSize == columnSize && this.dateType.Scale == scale)
                    {
                        return this.dateType;
                    }
                    else
                    {
                        return new ResultDataType(type, columnSize, 0, scale);
                    }
                case 6:
                    // When DefaultTimestampScale is configured, a fully unspecified request
                    // becomes the baseline size plus that scale, for example 8 and 3. When it is
                    // -1, the shared baseline is returned.
                    if (columnSize == -1 && scale == -1)
                    {
                        ResultDataType dt = Defaults.timestampType;

                        if (this.DefaultTimestampScale > -1)
                        {
                            columnSize = dt.ColumnSize;
                            scale = this.DefaultTimestampScale;
                        }
                        else
                        {
                            return Defaults.timestampType;
                        }
                    }

                    // Only an explicit size without a scale can throw here.
                    checkScale(scale, type);

                    if (columnSize == -1)
                    {
                        columnSize = this.GetDefaultColumnSize(type);
                    }

                    if (this.timestampType == null)
                    {
                        this.timestampType = new ResultDataType(type, columnSize, 0, scale);
                    }

                    if (this.timestampType.ColumnSize == columnSize && this.timestampType.Scale == scale)
                    {
                        return this.timestampType;
                    }
                    else
                    {
                        return new ResultDataType(type, columnSize, 0, scale);
                    }

                // Text sizing depends on three limits: DefaultColumnSize, MaximumColumnSize and
                // the key limit. useKeySize chooses between the key slot and the plain slot.
                case 16:
                    {
                        // The key length limit: MaxKeyColumnSize, or 255 when that is -1.
                        int maxcolumnsize = this.GetKeyColumnSize();

                        if (columnSize == -1)
                        {
                            // A configured default size takes precedence. Every result in this
                            // branch is a new, uncached object, except the shared key default.
                            if (this.DefaultColumnSize != -1)
                            {
                                columnSize = this.DefaultColumnSize;

                                if (this.MaximumColumnSize != -1 && columnSize > this.MaximumColumnSize)
                                {
                                    columnSize = this.MaximumColumnSize;
                                }

                                // Key columns are cut to the key limit. For example, with
                                // DefaultColumnSize 8000, MaximumColumnSize 4000 and no
                                // MaxKeyColumnSize, 4000 exceeds 255, and the shared key default
                                // is returned because its size is 255.
                                if (useKeySize)
                                {
                                    if (columnSize > maxcolumnsize)
                                    {
                                        if (Defaults.keyVarcharType.ColumnSize == maxcolumnsize)
                                        {
                                            return Defaults.keyVarcharType;
                                        }
                                        else
                                        {
                                            return new ResultDataType(type, maxcolumnsize, 0, 0);
                                        }
                                    }
                                    else
                                    {
                                        return new ResultDataType(type, columnSize, 0, 0);
                                    }
                                }

                                return new ResultDataType(type, columnSize, 0, 0);
                            }

                            // With no configured default, key columns take MaxKeyColumnSize or the
                            // baseline key size, capped by MaximumColumnSize. The shared object is
                            // reused when the result equals its size.
                            if (useKeySize)
                            {
                                columnSize =
                                MaxKeyColumnSize == -1 ?
                                Defaults.keyVarcharType.ColumnSize :
                                MaxKeyColumnSize;

                                if (-1 != MaximumColumnSize && columnSize > MaximumColumnSize)
                                {
                                    columnSize = MaximumColumnSize;
                                }

                                if (columnSize == Defaults.keyVarcharType.ColumnSize)
                                {
                                    return Defaults.keyVarcharType;
                                }

                                return new ResultDataType(type, columnSize, 0, 0);
                            }
                            else
                            {
                                // Non-key columns get the shared 2000 baseline unless
                                // MaximumColumnSize is smaller; for example, 1000 gives a new type
                                // of size 1000.
                                if (MaximumColumnSize != -1 && Defaults.varcharType.ColumnSize > MaximumColumnSize)
                                {
                                    return new ResultDataType(type, MaximumColumnSize, 0, 0);
                                }

                                return Defaults.varcharType;
                            }
                        }

                        // This check cannot fail here, because every path of the unspecified
                        // branch above returns, so columnSize is not -1.
                        checkColumnSize(columnSize, type);

                        // An explicit size is capped by the maximum first and then by the key
                        // limit. For example, a request of 5000 with maximum 4000 and key limit
                        // 900 gives 900.
                        if (MaximumColumnSize != -1 && MaximumColumnSize < columnSize)
                        {
                            columnSize = MaximumColumnSize;
                        }

                        if (useKeySize)
                        {
                            if (columnSize > maxcolumnsize)
                            {
                                columnSize = maxcolumnsize;
                            }

                            // Key and non-key requests keep separate cache slots, so a key-sized
                            // result never replaces the plain text slot.
                            if (keyVarcharType == null)
                            {
                                keyVarcharType = new ResultDataType(type, columnSize, 0, 0);
                            }

                            if (keyVarcharType.ColumnSize == columnSize)
                            {
                                return keyVarcharType;
                            }
                            else
                            {
                                return new ResultDataType(type, columnSize, 0, 0);
                            }
                        }
                        else
                        {
                            if (varcharType == null)
                            {
                                varcharType = new ResultDataType(type, columnSize, 0, 0);
                            }

                            if (varcharType.ColumnSize == columnSize)
                            {
                                return varcharType;
                            }
                            else
                            {
                                return new ResultDataType(type, columnSize, 0, 0);
                            }
                        }
                    }
                case 1:
                    {
                        // For binary, only column size matters; precision and scale are dropped.
                        if (columnSize == -1)
                        {
                            return Defaults.binaryType;
                        }

                        // This check never fails, because -1 already returned above.
                        checkColumnSize(columnSize, type);

                        if (binaryType == null)
                        {
                            binaryType = new ResultDataType(type, columnSize, 0, 0);
                        }

                        if (binaryType.ColumnSize == columnSize)
                        {
                            return binaryType;
                        }
                        else
                        {
                            return new ResultDataType(type, columnSize, 0, 0);
                        }
                    }
                case 9:
                    {
                        // When the ignoretypes flag is set, identifier code 9 is reported as a
                        // code-16 text type of size 32, whatever the inputs.
                        if (this.useStringForGuid)
                        {
                            return new ResultDataType(16, 32, 0, 0);
                        }

                        // Otherwise each missing part is defaulted, and a new object is built on
                        // every call.
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultColumnSize(type);
                        }

                        if (precision == -1)
                        {
                            precision = this.GetDefaultPrecision(type);
                        }

                        if (scale == -1)
                        {
                            scale = GetDefaultScale(type);
                        }

                        return new ResultDataType(type, columnSize, precision, scale);
                    }
                default:
                    {
                        // Other codes get no validation and no caching; each missing part comes
                        // from the default methods.
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultColumnSize(type);
                        }

                        if (precision == -1)
                        {
                            precision = this.GetDefaultPrecision(type);
                        }

                        if (scale == -1)
                        {
                            scale = GetDefaultScale(type);
                        }

                        return new ResultDataType(type, columnSize, precision, scale);
                    }
            }
        }

        /// <summary>
        /// Lenient counterpart of GetResultType: it uses the same shared defaults, caching and
        /// caps. A missing required part is filled from GetDefaultPrecision, GetDefaultScale or
        /// GetDefaultColumnSize instead of throwing. It converts its objects with getLength itself,
        /// so the same conversion errors apply.
        /// </summary>
        public ResultDataType BuildResultType(
            int type, object columnSize, object precision, object scale, bool useKeySize)
        {
            // null becomes -1, which the branches below read as "take the default".
            int _columnSize =
            getLength(columnSize);

            int _precision =
            getLength(precision);

            int _scale =
            getLength(scale);

            switch (type)
            {
                case 2:
                    {
                        if (_columnSize == -1 && _precision == -1)
                        {
                            return Defaults.tinyIntType;
                        }

                        // Where CreateResultType would throw, this fills the precision. For
                        // example, size 1 with precision -1 becomes (1, GetDefaultPrecision(2)).
                        if (_precision == -1)
                        {
                            _precision = this.GetDefaultPrecision(type);
                        }

                        if (_columnSize == -1)
                        {
                            _columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (this.tinyIntType == null)
                        {
                            this.tinyIntType = new ResultDataType(type, _columnSize, _precision, 0);
                        }

                        if (this.tinyIntType.ColumnSize == _columnSize && this.tinyIntType.Precision == _precision)
                        {
                            return this.tinyIntType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, _precision, 0);
                        }
                    }
                case 10:
                    {
                        if (_columnSize == -1 && _precision == -1)
                        {
                            return Defaults.smallIntType;
                        }

                        // Same as code 2: the missing precision is filled before the column size.
                        if (_precision == -1)
                        {
                            _precision = this.GetDefaultPrecision(type);
                        }

                        if (_columnSize == -1)
                        {
                            _columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (smallIntType == null)
                        {
                            smallIntType = new ResultDataType(type, _columnSize, _precision, 0);
                        }

                        if (smallIntType.ColumnSize == _columnSize && smallIntType.Precision == _precision)
                        {
                            return smallIntType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, _precision, 0);
                        }
                    }
                case 11:
                    {
                        if ((_columnSize == -1) && (_precision == -1))
                        {
                            return Defaults.intType;
                        }

                        // Same filling order for code 11.
                        if (_precision == -1)
                        {
                            _precision = this.GetDefaultPrecision(type);
                        }

                        if (_columnSize == -1)
                        {
                            _columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (intType == null)
                        {
                            intType = new ResultDataType(type, _columnSize, _precision, 0);
                        }

                        if (intType.ColumnSize == _columnSize && intType.Precision == _precision)
                        {
                            return intType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, _precision, 0);
                        }
                    }
                case 12:
                    {
                        if ((_columnSize == -1) && (_precision == -1))
                        {
                            return Defaults.bigIntType;
                        }

                        // Same filling order for code 12.
                        if (_precision == -1)
                        {
                            _precision = this.GetDefaultPrecision(type);
                        }

                        if (_columnSize == -1)
                        {
                            _columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (bigIntType == null)
                        {
                            bigIntType = new ResultDataType(type, _columnSize, _precision, 0);
                        }

                        if (bigIntType.ColumnSize == _columnSize && bigIntType.Precision == _precision)
                        {
                            return bigIntType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, _precision, 0);
                        }
                    }
                case 15:
                    {
                        if ((_columnSize == -1) && (_precision == -1))
                        {
                            ResultDataType dt = Defaults.realType;

                            // The same baseline cap as in CreateResultType: a baseline above
                            // MaxPrecision is rebuilt at the cap.
                            if (this.MaxPrecision != -1 && dt.Precision > this.MaxPrecision)
                            {
                                _columnSize = dt.ColumnSize;
                                _precision = this.MaxPrecision;
                            }
                            else
                            {
                                return dt;
                            }
                        }

                        if (_precision == -1)
                        {
                            _precision = this.GetDefaultPrecision(type);
                        }

                        if (_columnSize == -1)
                        {
                            _columnSize = GetDefaultColumnSize(type);
                        }

                        // Because precision is filled first, the cap also applies to a value taken
                        // from GetDefaultPrecision.
                        if (this.MaxPrecision != -1 && _precision > this.MaxPrecision)
                        {
                            _precision = this.MaxPrecision;
                        }

                        if (realType == null)
                        {
                            realType = new ResultDataType(type, _columnSize, _precision, 0);
                        }

                        if (realType.ColumnSize == _columnSize && realType.Precision == _precision)
                        {
                            return realType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, _precision, 0);
                        }
                    }
                case 8:
                    {
                        if (_columnSize == -1 && _precision == -1)
                        {
                            ResultDataType dt = Defaults.doubleType;

                            // The cap logic from code 15, applied to the code-8 baseline and slot.
                            if (this.MaxPrecision != -1 && dt.Precision > this.MaxPrecision)
                            {
                                _columnSize = dt.ColumnSize;
                                _precision = this.MaxPrecision;
                            }
                            else
                            {
                                return dt;
                            }
                        }

                        if (_precision == -1)
                        {
                            _precision = this.GetDefaultPrecision(type);
                        }

                        if (_columnSize == -1)
                        {
                            _columnSize = GetDefaultColumnSize(type);
                        }

                        if (this.MaxPrecision != -1 && _precision > this.MaxPrecision)
                        {
                            _precision = this.MaxPrecision;
                        }

                        if (doubleType == null)
                        {
                            doubleType = new ResultDataType(type, _columnSize, _precision, 0);
                        }

                        if (doubleType.ColumnSize == _columnSize && doubleType.Precision == _precision)
                        {
                            return doubleType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, _precision, 0);
                        }
                    }
                case 7:
                    {
                        // The override and cap steps match CreateResultType. Here the default
                        // filling happens after the block, so it also covers partly specified
                        // requests.
                        if ((_columnSize == -1) && (_precision == -1) && (_scale == -1))
                        {
                            ResultDataType dt = Defaults.decimalType;

                            if (this.DefaultDecimalPrecision > -1 && dt.Precision != this.DefaultDecimalPrecision)
                            {
                                _precision = this.DefaultDecimalPrecision;
                            }

                            if (this.DefaultDecimalScale > -1 && dt.Scale != this.DefaultDecimalScale)
                            {
                                _scale = this.DefaultDecimalScale;
                            }

                            if (this.MaxPrecision != -1 && dt.Precision > this.MaxPrecision)
                            {
                                _precision = this.MaxPrecision;
                            }

                            if (_columnSize == -1 && _precision == -1 && _scale == -1)
                            {
                                return dt;
                            }
                        }

                        // For example, (20, 10, -1) gets its scale from GetDefaultScale(7) here,
                        // where CreateResultType throws.
                        if (_precision == -1)
                        {
                            _precision = this.GetDefaultPrecision(type);
                        }

                        if (_scale == -1)
                        {
                            _scale = this.GetDefaultScale(type);
                        }

                        if (_columnSize == -1)
                        {
                            _columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (this.MaxPrecision != -1 && _precision > this.MaxPrecision)
                        {
                            _precision = this.MaxPrecision;
                        }

                        // The scale is held to the decimal precision cap, as in the strict
                        // variant.
                        if (GetMaxPrecision(type) != -1 && _scale > GetMaxPrecision(type))
                        {
                            _scale = GetMaxPrecision(type);
                        }

                        if (decimalType == null)
                        {
                            decimalType = new ResultDataType(type, _columnSize, _precision, _scale);
                        }

                        // All three parts must match to reuse the decimal slot.
                        if (decimalType.ColumnSize == _columnSize && decimalType.Precision == _precision && decimalType.Scale == _scale)
                        {
                            return decimalType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, _precision, _scale);
                        }
                    }

                case 3:
                    {
                        if ((_columnSize == -1) && (_precision == -1))
                        {
                            return Defaults.bitType;
                        }

                        // Unlike the strict variant, a missing size is filled with 1 rather than
                        // rejected.
                        if (_columnSize == -1)
                        {
                            _columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (_precision == -1)
                        {
                            _precision = this.GetDefaultPrecision(type);
                        }

                        if (bitType == null)
                        {
                            bitType = new ResultDataType(type, _columnSize, _precision, 0);
                        }

                        if (bitType.ColumnSize == _columnSize && bitType.Precision == _precision)
                        {
                            return bitType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, _precision, 0);
                        }
                    }
                case 17:
                    {
                        if ((_columnSize == -1) && (_scale == -1))
                        {
                            return Defaults.timeType;
                        }

                        // A missing time scale is defaulted instead of rejected.
                        if (_scale == -1)
                        {
                            _scale = this.GetDefaultScale(type);
                        }

                        if (_columnSize == -1)
                        {
                            _columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (timeType == null)
                        {
                            timeType = new ResultDataType(type, _columnSize, 0, _scale);
                        }

                        if (timeType.ColumnSize == _columnSize && timeType.Scale == _scale)
                        {
                            return timeType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, 0, _scale);
                        }
                    }
                case 5:
                    {
                        if ((_columnSize == -1) && (_scale == -1))
                        {
                            return Defaults.dateType;
                        }

                        // Date fills a missing size from GetDefaultColumnSize(5), which is 3.
                        if (_columnSize == -1)
                        {
                            _columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (_scale == -1)
                        {
                            _scale = this.GetDefaultScale(type);
                        }

                        if (dateType == null)
                        {
                            dateType = new ResultDataType(type, _columnSize, 0, _scale);
                        }

                        if (dateType.ColumnSize == _columnSize && dateType.Scale == _scale)
                        {
                            return dateType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, 0, _scale);
                        }
                    }
                case 6:
                    {
                        if (_columnSize == -1 && _scale == -1)
                        {
                            ResultDataType dt = Defaults.timestampType;

                            // When DefaultTimestampScale is configured, the baseline size is
                            // combined with that scale, as in CreateResultType.
                            if (this.DefaultTimestampScale > -1)
                            {
                                _columnSize = dt.ColumnSize;
                                _scale = this.DefaultTimestampScale;
                            }
                            else
                            {
                                return Defaults.timestampType;
                            }
                        }

                        // A missing scale after an explicit size is defaulted here instead of
                        // throwing.
                        if (_scale == -1)
                        {
                            _scale = this.GetDefaultScale(type);
                        }

                        if (_columnSize == -1)
                        {
                            _columnSize = this.GetDefaultColumnSize(type);
                        }

                        if (timestampType == null)
                        {
                            timestampType = new ResultDataType(type, _columnSize, 0, _scale);
                        }

                        if (timestampType.ColumnSize == _columnSize && timestampType.Scale == _scale)
                        {
                            return timestampType;
                        }
                        else
                        {
                            return new ResultDataType(type, _columnSize, 0, _scale);
                        }
                    }
                // The decisions are the same as in the code-16 branch of CreateResultType. The
                // explicit-size path simply omits the column size check.
                case 16:
                    {
                        int maxcolumnsize = this.GetKeyColumnSize();

                        if (_columnSize == -1)
                        {
                            if (this.DefaultColumnSize != -1)
                            {
                                _columnSize = this.DefaultColumnSize;

                                if (this.MaximumColumnSize != -1 && _columnSize > this.MaximumColumnSize)
                                {
                                    _columnSize = this.MaximumColumnSize;
                                }

                                if (useKeySize)
                                {
                                    if (_columnSize > maxcolumnsize)
                                    {
                                        if (Defaults.keyVarcharType.ColumnSize == maxcolumnsize)
                                        {
                                            return Defaults.keyVarcharType;
                                        }

                                        return new ResultDataType(type, maxcolumnsize, 0, 0);
                                    }

                                    return new ResultDataType(type, _columnSize, 0, 0);
                                }

                                return new ResultDataType(type, _columnSize, 0, 0);
                            }

                            if (useKeySize)
                            {
                                _columnSize =
                                MaxKeyColumnSize == -1 ?
                                Defaults.keyVarcharType.ColumnSize :
                                MaxKeyColumnSize;

                                if (MaximumColumnSize != -1 && _columnSize > MaximumColumnSize)
                                {
                                    _columnSize = MaximumColumnSize;
                                }

                                if (_columnSize == Defaults.keyVarcharType.ColumnSize)
                                {
                                    return Defaults.keyVarcharType;
                                }

                                return new ResultDataType(type, _columnSize, 0, 0);
                            }

                            if (MaximumColumnSize != -1 && Defaults.varcharType.ColumnSize > MaximumColumnSize)
                            {
                                return new ResultDataType(type, MaximumColumnSize, 0, 0);
                            }

                            return Defaults.varcharType;
                        }

                        // The maximum cap comes before the key cap, so a key column never exceeds
                        // either limit.
                        if (MaximumColumnSize != -1 && MaximumColumnSize < _columnSize)
                        {
                            _columnSize = MaximumColumnSize;
                        }

                        if (useKeySize)
                        {
                            if (_columnSize > maxcolumnsize)
                            {
                                _columnSize = maxcolumnsize;
                            }

                            if (keyVarcharType == null)
                            {
                                keyVarcharType = new ResultDataType(type, _columnSize, 0, 0);
                            }

                            if (keyVarcharType.ColumnSize == _columnSize)
                            {
                                return keyVarcharType;
                            }

                            return new ResultDataType(type, _columnSize, 0, 0);
                        }

                        if (varcharType == null)
                        {
                            varcharType = new ResultDataType(type, _columnSize, 0, 0);
                        }

                        if (varcharType.ColumnSize == _columnSize)
                        {
                            return varcharType;
                        }

                        return new ResultDataType(type, _columnSize, 0, 0);
                    }
                case 1:
                    {
                        // Without a size, the shared binary baseline is returned; any given size
                        // is used as is.
                        if (_columnSize == -1)
                        {
                            return Defaults.binaryType;
                        }

                        if (binaryType == null)
                        {
                            binaryType = new ResultDataType(type, _columnSize, 0, 0);
                        }

                        if (binaryType.ColumnSize == _columnSize)
                        {
                            return binaryType;
                        }

                        return new ResultDataType(type, _columnSize, 0, 0);
                    }
                default:
                    {
                        // Code 9 has no case of its own here and is handled in the default branch.
                        // With the ignoretypes flag set, it becomes the same size-32 code-16 type
                        // as in CreateResultType.
                        if (type == 9 && this.useStringForGuid)
                        {
                            return new ResultDataType(16, 32, 0, 0);
                        }

                        // For any other code, each missing part is filled, and a new object is
                        // built on every call.
                        if (_columnSize == -1)
                        {
                            _columnSize = GetDefaultColumnSize(type);
                        }

                        if (_precision == -1)
                        {
                            _precision = this.GetDefaultPrecision(type);
                        }

                        if (_scale == -1)
                        {
                            _scale = GetDefaultScale(type);
                        }

                        return new ResultDataType(type, _columnSize, _precision, _scale);
                    }
            }
        }

        /// <summary>
        /// Gets the maximum precision for the type.
        /// </summary>
        /// <param name="type">The type<see cref="int"/></param>
        /// <returns>The <see cref="int"/></returns>
        public int GetMaxPrecision(int type)
        {
            // Only code 7 uses the configured cap; every other code reports its default precision
            // from the derived class. Within this class, the result caps decimal scale.
            if (type == 7)
            {
                return this.MaxPrecision;
            }

            return this.GetDefaultPrecision(type);
        }

        /// <summary>
        /// Gets the default column size for the type.
        /// </summary>
        /// <param name="dataTypeClass">The dataTypeClass<see cref="int"/></param>
        /// <returns>The <see cref="int"/></returns>
        protected internal int GetDefaultColumnSize(int dataTypeClass)
        {
            // These sizes equal those of the baseline types built by the null-connection
            // constructor. Code 21 shares the decimal size, and any unlisted code, including 1 and
            // 9, falls back to 2000.
            switch (dataTypeClass)
            {
                case 2:
                    return 1;
                case 10:
                    return 2;
                case 11:
                    return 4;
                case 12:
                    return 8;
                case 15:
                    return 4;
                case 8:
                    return 8;
                case 7:
                case 21:
                    return 17;
                case 3:
                    return 1;
                case 5:
                    return 3;
                case 17:
                    return 5;
                case 6:
                    return 8;
                case 16:
                    return 2000;
                default:
                    return 2000;
            }
        }

        /// <summary>
        /// Gets the maximum key column size, 255 when not configured.
        /// </summary>
        /// <returns>The <see cref="int"/></returns>
        protected internal int GetKeyColumnSize()
        {
            // Here -1 means unset. On an instance built without a connection, the field is 0 and 0
            // is returned as is.
            if (this.MaxKeyColumnSize != -1)
            {
                return this.MaxKeyColumnSize;
            }

            // 255 equals the size of the baseline key text type, which lets the default key paths
            // return that shared object.
            return 255;
        }

        /// <summary>
        /// Converts a column size, precision or scale value to an integer, -1 for null.
        /// </summary>
        /// <param name="number">The value<see cref="object"/></param>
        /// <returns>The <see cref="int"/></returns>
        private static int getLength(Object number)
        {
            // null stands for an unspecified part.
            if (number == null)
            {
                return -1;
            }
            else if (number is int)
            {
                return (int)number;
            }
            else if (number is string)
            {
                int intresult = -1;

                try
                {
                    // -1 is passed as the parser's fallback value. Any exception the parser raises
                    // is rethrown as an illegal-argument error that carries the original
                    // exception.
                    intresult = StringUtil2.ParseInt32((string)number, -1);
                }
                catch (Exception exc)
                {
                    throw ErrorFactory2.CreateIllegalArgumentException("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", exc);
                }

                return intresult;
            }
            else if (number is short)
            {
                return (short)number;
            }
            else if (number is byte)
            {
                return (byte)number;
            }
            else
            {
                // Unsupported types raise a generic SQL exception rather than an illegal-argument
                // one.
                throw ErrorFactory2.CreateGenericSQLException("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.");
            }
        }

        /// <summary>
        /// Method checkColumnSize.
        /// </summary>
        /// <param name="columnSize">The columnSize<see cref="int"/></param>
        /// <param name="type">The type<see cref="int"/></param>
        private static void checkColumnSize(int columnSize, int type)
        {
            // -1 is the only value rejected. CodeToTypeName turns the code into a readable name
            // for the message.
            if (columnSize == -1)
            {
                throw ErrorFactory2.CreateGenericSQLException("", "The provider doesn't specify the columnsize value for type '{0}'", SqlMetadataHelpers.CodeToTypeName(type));
            }
        }

        /// <summary>
        /// Method checkPrecision.
        /// </summary>
        /// <param name="precision">The precision<see cref="int"/></param>
        /// <param name="type">The type<see cref="int"/></param>
        private static void checkPrecision(int precision, int type)
        {
            // -1 is the only value rejected, and the message names the type through
            // CodeToTypeName.
            if (precision == -1)
            {
                throw ErrorFactory2.CreateGenericSQLException(
                "",
                "The provider doesn't specify the precision value for type '{0}'",
                SqlMetadataHelpers.CodeToTypeName(type));
            }
        }

        /// <summary>
        /// Method checkScale.
        /// </summary>
        /// <param name="scale">The scale<see cref="int"/></param>
        /// <param name="type">The type<see cref="int"/></param>
        private static void checkScale(int scale, int type)
        {
            // Used by the time and timestamp branches of CreateResultType, where scale is the
            // required part.
            if (scale == -1)
            {
                throw ErrorFactory2.CreateGenericSQLException("", "The provider doesn't specify the scale value for type '{0}'", SqlMetadataHelpers.CodeToTypeName(type));
            }
        }

        /// <summary>
        /// Method checkPrecisionAndScale.
        /// </summary>
        /// <param name="precision">The precision<see cref="int"/></param>
        /// <param name="scale">The scale<see cref="int"/></param>
        /// <param name="type">The type<see cref="int"/></param>
        private static void checkPrecisionAndScale(int precision, int scale, int type)
        {
            // Precision is checked first, so when both are -1 only the precision error is
            // reported.
            if (precision == -1)
            {
                throw ErrorFactory2.CreateGenericSQLException(
                "",
                "The provider doesn't specify the precision value for type '{0}'",
                SqlMetadataHelpers.CodeToTypeName(type));
            }

            if (scale == -1)
            {
                throw ErrorFactory2.CreateGenericSQLException(
                "",
                "The provider doesn't specify the scale value for type '{0}'",
                SqlMetadataHelpers.CodeToTypeName(type));
            }
        }

        /// <summary>
        /// Reads an integer connection property, -1 when missing or invalid.
        /// </summary>
        /// <param name="connection">The connection<see cref="ProviderConnection2"/></param>
        /// <param name="key">The key<see cref="string"/></param>
        /// <returns>The <see cref="int"/></returns>
        private int getIntProperty(ProviderConnection2 connection, string key)
        {
            // The constructor reads every limit property through this helper, so -1 is the common
            // "absent" marker.
            string attribute = connection.GetConnectionProperty(key);

            try
            {
                return StringUtil2.ParseInt32(attribute, -1);
            }
            catch (Exception)
            {
                // A parse exception also gives -1, the same value as the fallback, so a missing
                // property and a malformed one look alike to the caller.
                return -1;
            }
        }

        /// <summary>
        /// Reads an integer connection property with a default value.
        /// </summary>
        /// <param name="connection">The connection<see cref="ProviderConnection2"/></param>
        /// <param name="key">The key<see cref="string"/></param>
        /// <param name="defaultAttribute">The defaultAttribute<see cref="int"/></param>
        /// <returns>The <see cref="int"/></returns>
        private int getIntPropertyOrDefault(ProviderConnection2 connection, String key, int defaultAttribute)
        {
            string attribute = connection.GetConnectionProperty(key);

            try
            {
                // The fallback value passed in is handed to the parser for its own fallback case.
                return StringUtil2.ParseInt32(attribute, defaultAttribute);
            }
            catch (Exception)
            {
                // A parse exception returns -1 rather than defaultAttribute. For 'maxprecision',
                // that -1 disables all MaxPrecision caps.
                return -1;
            }
        }
    }
}
