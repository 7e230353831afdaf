/*
 * Turns a type code plus an optional column size, precision and scale into a ResultDataType. Gaps
 * are filled from connection properties and per-type defaults, and values are clamped to
 * configured limits. The constructor either reads those limits from a connection or, with no
 * connection, prepopulates one cached descriptor per type code. The public entry points convert
 * boxed inputs through ComputeSize, where -1 means unspecified, then branch on the type code.
 * Fully unspecified requests return descriptors from the static Default instance; other requests
 * reuse this instance's first descriptor for that type when its values match, and otherwise
 * allocate a new one.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
  /// <summary>
  /// Subclasses supply per-type default precision and scale through the abstract members; the
  /// sizing, clamping and caching rules are shared here. A value of -1 in any size field or
  /// argument means not specified, or not limited.
  /// </summary>
  internal abstract class DataTypeDescriptor
  {
    /// <summary>
    /// Shared instance whose cached descriptors answer requests that specify nothing. It starts
    /// null, so every path that reads Default throws NullReferenceException until it is assigned.
    /// The fields it reads are filled eagerly only by the null-connection branch of the
    /// constructor, so Default must point at an instance whose caches hold every descriptor those
    /// paths touch.
    /// </summary>
    protected internal static DataTypeDescriptor Default = null;
    /// <summary>
    /// One cached descriptor per type code. With a null connection they are built in the
    /// constructor. Otherwise each stays null until the first explicit request for its type, and
    /// that descriptor stays cached for the life of the instance; it is never replaced.
    /// </summary>
    private ResultDataType cachedType2;
    private ResultDataType cachedType10;
    private ResultDataType cachedType11;
    private ResultDataType cachedType12;
    private ResultDataType cachedType15;
    private ResultDataType cachedType8;
    private ResultDataType cachedType7;
    private ResultDataType cachedType21;
    private ResultDataType cachedType3;
    private ResultDataType cachedType17;
    private ResultDataType cachedType5;
    private ResultDataType cachedType6;
    private ResultDataType cachedType16;
    private ResultDataType cachedType23;
    /// <summary>
    /// Separate caches for type codes 16 and 23 when usereal is true. These are sized against the
    /// key column limit rather than the general column limit, so they must not share a cache with
    /// the non-key descriptors.
    /// </summary>
    private ResultDataType cachedKeyType16;
    private ResultDataType cachedKeyType23;
    private ResultDataType cachedType1;
    /// <summary>
    /// Set by the constructor when the ignoretypes connection property lists UUID or
    /// uniqueidentifier. It makes type code 9 resolve to a type 16 descriptor of size 32.
    /// </summary>
    private bool treatUuidAsString;
    /// <summary>
    /// Limits and defaults read from connection properties, where -1 means the property gave no
    /// usable number. With a null connection none of these fields are assigned, so they keep the
    /// int default of 0.
    /// </summary>
    protected internal int defaultColumnSize;
    protected internal int maxColumnSize;
    protected internal int defaultBinarySize;
    protected internal int maxBinarySize;
    protected internal int booleanColumnSize;
    protected internal int dateTimeColumnSize;
    protected internal int defaultTimestampScale;
    protected internal int dateColumnSize;
    protected internal int timeColumnSize;
    protected internal int defaultDecimalPrecision;
    protected internal int defaultDecimalScale;
    protected internal int minimumDecimalScale;
    protected internal int defaultDecimalDisplaySize;
    protected internal int maxPrecision;
    protected internal int maxKeyColumnSize;

    /// <summary>
    /// Abstract member implemented by subclasses; nothing in this class calls it.
    /// </summary>
    public abstract int CreateType(int dataType, int size, bool option);

    /// <summary>
    /// Per-type defaults supplied by subclasses. They feed the constructor's prepopulated caches,
    /// fill any precision left at -1, and set the scale limit in GetPrecisionLimit for every type
    /// except 7. Because the constructor calls them, an override runs before the subclass
    /// constructor body and cannot rely on fields assigned there.
    /// </summary>
    protected internal abstract int GetDefaultPrecision(int dataType);

    protected internal abstract int GetDefaultScale(int dataType);

    protected internal DataTypeDescriptor(ProviderConnection connection)
    {
      // With a connection, only limits are read and the caches are left to fill lazily. The else
      // branch is the only place the caches are built eagerly.
      if (connection != null)
      {
        maxColumnSize = ReadIntProperty(connection, "MaximumColumnSize");
        // A reported maximum of 0 is turned into -1, so every later clamp against maxColumnSize is
        // skipped.
        if (maxColumnSize == 0)
        {
          maxColumnSize = -1;
        }
        defaultColumnSize = ReadIntProperty(connection, "defaultcolumnsize");
        // Keeps the default inside the maximum. Example: max 1000 and default 4000 give a default
        // of 1000. A missing default stays -1, because -1 is never greater than a positive
        // maximum.
        if (maxColumnSize != -1 && maxColumnSize < defaultColumnSize)
        {
          defaultColumnSize = maxColumnSize;
        }
        maxBinarySize = ReadIntProperty(connection, "maxbinarysize");
        defaultBinarySize = ReadIntProperty(connection, "defaultbinarysize");
        // Same clamping for the binary pair. Here a maximum of 0 is not rewritten first.
        if (maxBinarySize != -1 && maxBinarySize < defaultBinarySize)
        {
          defaultBinarySize = maxBinarySize;
        }
        // Used only by the decimal cases 21 and 7, to override Default's precision and scale when
        // a request leaves all three values unspecified.
        defaultDecimalPrecision = ReadIntProperty(connection, "defaultdecimalprecision");
        defaultDecimalScale = ReadIntProperty(connection, "defaultdecimalscale");
        // These two reads pass 6 and 28 as the ParseInt fallback instead of -1, so the scale floor
        // and the precision cap are normally active.
        minimumDecimalScale = ReadIntProperty(connection, "minimumdecimalscale", 6);
        defaultDecimalDisplaySize = ReadIntProperty(connection, "defaultdecimaldisplaysize");
        maxPrecision = ReadIntProperty(connection, "maxprecision", 28);
        defaultTimestampScale = ReadIntProperty(connection, "defaulttimestampscale");
        dateTimeColumnSize = ReadIntProperty(connection, "datetimecolumnsize");
        dateColumnSize = ReadIntProperty(connection, "datecolumnsize");
        timeColumnSize = ReadIntProperty(connection, "timecolumnsize");
        booleanColumnSize = ReadIntProperty(connection, "booleancolumnsize");
        // The connection property takes priority. Only when it yields -1 is the DbOptions setting
        // consulted, and that setting itself falls back to -1.
        if ((maxKeyColumnSize = ReadIntProperty(connection, "MaxKeyColumnSize")) == -1)
        {
          maxKeyColumnSize = connection.GetIntOption(DbOptions.MaxKeyColumnSize, -1);
        }
        // ignoretypes is a comma-separated list; only the UUID and uniqueidentifier entries matter
        // to this class.
        string text = connection.GetConnectionProperty("ignoretypes");
        if (!StringUtil.IsNullOrEmpty(text))
        {
          string[] array = StringUtil.Split(text, ',');
          for (int i = 0; i < array.Length; i++)
          {
            // The first match is enough. The returns only leave the constructor, whose remaining
            // work sits in the other branch.
            if (StringUtil.AreEqual(array[i], "UUID") || StringUtil.AreEqual(array[i], "uniqueidentifier"))
            {
              treatUuidAsString = true;
              return;
            }
          }
          return;
        }
      }
      else
      {
        // Prepopulated defaults. Column sizes equal those of GetDefaultColumnSize, and precision
        // and scale come from the subclass overrides. The key variants for 16 and 23 use 255, the
        // same value GetKeyColumnSize returns when no key limit is set.
        cachedType2 = new ResultDataType(2, 1, GetDefaultPrecision(2), 0);
        cachedType10 = new ResultDataType(10, 2, GetDefaultPrecision(10), 0);
        cachedType11 = new ResultDataType(11, 4, GetDefaultPrecision(11), 0);
        cachedType12 = new ResultDataType(12, 8, GetDefaultPrecision(12), 0);
        cachedType15 = new ResultDataType(15, 4, GetDefaultPrecision(15), 0);
        cachedType8 = new ResultDataType(8, 8, GetDefaultPrecision(8), 0);
        cachedType7 = new ResultDataType(7, 17, GetDefaultPrecision(7), GetDefaultScale(7));
        cachedType21 = new ResultDataType(21, 17, GetDefaultPrecision(21), GetDefaultScale(21));
        cachedType3 = new ResultDataType(3, 1, GetDefaultPrecision(3), 0);
        cachedType17 = new ResultDataType(17, 5, 0, GetDefaultScale(17));
        cachedType5 = new ResultDataType(5, 3, 0, 0);
        cachedType6 = new ResultDataType(6, 8, 0, GetDefaultScale(6));
        cachedType16 = new ResultDataType(16, 2000, 0, 0);
        cachedType23 = new ResultDataType(23, 2000, 0, 0);
        cachedKeyType16 = new ResultDataType(16, 255, 0, 0);
        cachedKeyType23 = new ResultDataType(23, 255, 0, 0);
        cachedType1 = new ResultDataType(1, 2000, 0, 0);
      }
    }

    /// <summary>
    /// Shorthand with usereal false, which sends types 16 and 23 down the non-key path.
    /// </summary>
    public ResultDataType ResolveDescriptor(int dataType, object columnSize, object precision, object scale)
    {
      return ResolveDescriptorWithOptions(dataType, columnSize, precision, scale, false);
    }

    /// <summary>
    /// Unboxes the three sizes through ComputeSize, so null becomes -1 and unsupported types throw.
    /// It then hands them to BuildDescriptor, which raises an error for required values that are
    /// missing.
    /// </summary>
    public ResultDataType ResolveDescriptorWithOptions(int dataType, object rawColumnSize, object rawPrecision, object rawScale, bool usereal)
    {
      int columnSize = ComputeSize(rawColumnSize);
      int precision = ComputeSize(rawPrecision);
      int scale = ComputeSize(rawScale);
      return BuildDescriptor(dataType, columnSize, precision, scale, usereal);
    }

    /// <summary>
    /// Central rule table. A fully unspecified request returns Default's cached descriptor.
    /// Otherwise required values are checked (throwing on -1), missing ones are defaulted, limits
    /// are applied, and the result is compared with this instance's cache for that type. Since the
    /// first explicit request fills the cache, a later request with other values gets a new,
    /// uncached object.
    /// </summary>
    public ResultDataType BuildDescriptor(int dataType, int columnSize, int precision, int scale, bool usereal)
    {
      switch (dataType)
      {
      case 2:
        // Cases 2, 10, 11 and 12 require a precision once anything is given: a column size on its
        // own throws from CheckPrecision, while a precision alone gets the default column size.
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType2;
        }
        CheckPrecision(precision, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        // Lazy cache fill. The first explicit values seen become the cached descriptor, so on that
        // first call the equality test that follows always succeeds.
        if (cachedType2 == null)
        {
          cachedType2 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType2.ColumnSize == columnSize && cachedType2.Precision == precision)
        {
          return cachedType2;
        }
        // Values that differ from the cached descriptor get a fresh object; the cache keeps its
        // first values.
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 10:
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType10;
        }
        CheckPrecision(precision, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType10 == null)
        {
          cachedType10 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType10.ColumnSize == columnSize && cachedType10.Precision == precision)
        {
          return cachedType10;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 11:
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType11;
        }
        CheckPrecision(precision, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType11 == null)
        {
          cachedType11 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType11.ColumnSize == columnSize && cachedType11.Precision == precision)
        {
          return cachedType11;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 12:
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType12;
        }
        CheckPrecision(precision, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType12 == null)
        {
          cachedType12 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType12.ColumnSize == columnSize && cachedType12.Precision == precision)
        {
          return cachedType12;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 15:
        // Cases 15 and 8 also cap precision at maxPrecision. If Default's precision already
        // exceeds the cap, an unspecified request does not return Default. It falls through with
        // Default's column size and the capped precision, then goes through the normal cache
        // check.
        if (columnSize == -1 && precision == -1)
        {
          ResultDataType defaultType = Default.cachedType15;
          if (maxPrecision != -1 && defaultType.Precision > maxPrecision)
          {
            columnSize = defaultType.ColumnSize;
            precision = maxPrecision;
          }
          else
          {
            return defaultType;
          }
        }
        CheckPrecision(precision, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        // An explicit precision above the cap is reduced while the column size stays unchanged.
        // Example: precision 38 with maxPrecision 28 becomes 28.
        if (maxPrecision != -1 && precision > maxPrecision)
        {
          precision = maxPrecision;
        }
        if (cachedType15 == null)
        {
          cachedType15 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType15.ColumnSize == columnSize && cachedType15.Precision == precision)
        {
          return cachedType15;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 8:
        if (columnSize == -1 && precision == -1)
        {
          ResultDataType defaultType = Default.cachedType8;
          if (maxPrecision != -1 && defaultType.Precision > maxPrecision)
          {
            columnSize = defaultType.ColumnSize;
            precision = maxPrecision;
          }
          else
          {
            return defaultType;
          }
        }
        CheckPrecision(precision, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (maxPrecision != -1 && precision > maxPrecision)
        {
          precision = maxPrecision;
        }
        if (cachedType8 == null)
        {
          cachedType8 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType8.ColumnSize == columnSize && cachedType8.Precision == precision)
        {
          return cachedType8;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 21:
        // Cases 21 and 7 start from Default and override its precision or scale with the
        // connection's decimal defaults only where those differ. The cap test looks at Default's
        // precision, and when it fires it replaces any configured precision. If nothing changed,
        // Default is returned; otherwise the values still at -1 are filled from the per-type
        // defaults.
        if (columnSize == -1 && precision == -1 && scale == -1)
        {
          ResultDataType defaultType = Default.cachedType21;
          if (defaultDecimalPrecision > -1 && defaultType.Precision != defaultDecimalPrecision)
          {
            precision = defaultDecimalPrecision;
          }
          if (defaultDecimalScale > -1 && defaultType.Scale != defaultDecimalScale)
          {
            scale = defaultDecimalScale;
          }
          if (maxPrecision != -1 && defaultType.Precision > maxPrecision)
          {
            precision = maxPrecision;
          }
          if (columnSize == -1 && precision == -1 && scale == -1)
          {
            return defaultType;
          }
          if (columnSize == -1)
          {
            columnSize = GetDefaultColumnSize(21);
          }
          if (precision == -1)
          {
            precision = GetDefaultPrecision(21);
          }
          if (scale == -1)
          {
            scale = GetDefaultScale(21);
          }
        }
        // Both values are present here, either passed in or filled above; otherwise this throws.
        CheckPrecisionAndScale(precision, scale, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        // When precision is reduced, the same number of digits is taken off the scale, but never
        // below minimumDecimalScale, and a scale already at or below that floor is left alone.
        // Example: precision 38, scale 10, maxPrecision 28, floor 6 gives excess 10 and precision
        // 28. The scale becomes 10 - 10 = 0, then is raised to 6.
        if (maxPrecision != -1 && precision > maxPrecision)
        {
          int excess = precision - maxPrecision;
          precision = maxPrecision;
          if (scale > minimumDecimalScale)
          {
            scale -= excess;
            scale = ((scale < minimumDecimalScale) ? minimumDecimalScale : scale);
          }
        }
        // Final cap on the scale. For type 21 the limit is GetDefaultPrecision(21); for type 7 it
        // is maxPrecision, as chosen by GetPrecisionLimit.
        if (scale > GetPrecisionLimit(dataType))
        {
          scale = GetPrecisionLimit(dataType);
        }
        if (cachedType21 == null)
        {
          cachedType21 = new ResultDataType(dataType, columnSize, precision, scale);
        }
        // Reuse requires all three values to match the cached descriptor.
        if (cachedType21.ColumnSize == columnSize && cachedType21.Precision == precision && cachedType21.Scale == scale)
        {
          return cachedType21;
        }
        return new ResultDataType(dataType, columnSize, precision, scale);
      case 7:
        // Same default override, cap and scale reduction as case 21, with type 7's own cache.
        if (columnSize == -1 && precision == -1 && scale == -1)
        {
          ResultDataType defaultType = Default.cachedType7;
          if (defaultDecimalPrecision > -1 && defaultType.Precision != defaultDecimalPrecision)
          {
            precision = defaultDecimalPrecision;
          }
          if (defaultDecimalScale > -1 && defaultType.Scale != defaultDecimalScale)
          {
            scale = defaultDecimalScale;
          }
          if (maxPrecision != -1 && defaultType.Precision > maxPrecision)
          {
            precision = maxPrecision;
          }
          if (columnSize == -1 && precision == -1 && scale == -1)
          {
            return defaultType;
          }
          if (columnSize == -1)
          {
            columnSize = GetDefaultColumnSize(7);
          }
          if (precision == -1)
          {
            precision = GetDefaultPrecision(7);
          }
          if (scale == -1)
          {
            scale = GetDefaultScale(7);
          }
        }
        CheckPrecisionAndScale(precision, scale, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (maxPrecision != -1 && precision > maxPrecision)
        {
          int excess = precision - maxPrecision;
          precision = maxPrecision;
          if (scale > minimumDecimalScale)
          {
            scale -= excess;
            scale = ((scale < minimumDecimalScale) ? minimumDecimalScale : scale);
          }
        }
        if (scale > GetPrecisionLimit(dataType))
        {
          scale = GetPrecisionLimit(dataType);
        }
        if (cachedType7 == null)
        {
          cachedType7 = new ResultDataType(dataType, columnSize, precision, scale);
        }
        if (cachedType7.ColumnSize == columnSize && cachedType7.Precision == precision && cachedType7.Scale == scale)
        {
          return cachedType7;
        }
        return new ResultDataType(dataType, columnSize, precision, scale);
      // Case 3 requires a column size instead of a precision; a missing precision comes from
      // GetDefaultPrecision. Scale is always 0.
      case 3:
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType3;
        }
        CheckColumnSize(columnSize, dataType);
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (cachedType3 == null)
        {
          cachedType3 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType3.ColumnSize == columnSize && cachedType3.Precision == precision)
        {
          return cachedType3;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 17:
        // Case 17 requires a scale and keeps precision at 0; a missing column size is defaulted.
        if (columnSize == -1 && scale == -1)
        {
          return Default.cachedType17;
        }
        CheckScale(scale, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType17 == null)
        {
          cachedType17 = new ResultDataType(dataType, columnSize, 0, scale);
        }
        if (cachedType17.ColumnSize == columnSize && cachedType17.Scale == scale)
        {
          return cachedType17;
        }
        return new ResultDataType(dataType, columnSize, 0, scale);
      // Case 5 is the reverse of 17: it requires a column size and defaults the scale.
      case 5:
        if (columnSize == -1 && scale == -1)
        {
          return Default.cachedType5;
        }
        CheckColumnSize(columnSize, dataType);
        if (scale == -1)
        {
          scale = GetDefaultScale(dataType);
        }
        if (cachedType5 == null)
        {
          cachedType5 = new ResultDataType(dataType, columnSize, 0, scale);
        }
        if (cachedType5.ColumnSize == columnSize && cachedType5.Scale == scale)
        {
          return cachedType5;
        }
        return new ResultDataType(dataType, columnSize, 0, scale);
      case 6:
        // When defaulttimestampscale is set, an unspecified request keeps Default's column size
        // but takes that scale. It then goes through the normal scale check and cache comparison
        // rather than returning Default.
        if (columnSize == -1 && scale == -1)
        {
          ResultDataType defaultType = Default.cachedType6;
          if (defaultTimestampScale > -1)
          {
            columnSize = defaultType.ColumnSize;
            scale = defaultTimestampScale;
          }
          else
          {
            return Default.cachedType6;
          }
        }
        CheckScale(scale, dataType);
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType6 == null)
        {
          cachedType6 = new ResultDataType(dataType, columnSize, 0, scale);
        }
        if (cachedType6.ColumnSize == columnSize && cachedType6.Scale == scale)
        {
          return cachedType6;
        }
        return new ResultDataType(dataType, columnSize, 0, scale);
      // Character-style sizing with two modes. With usereal, the key cache is used and the size is
      // capped at GetKeyColumnSize. Without it, the general cache is used and maxColumnSize is the
      // only cap.
      case 16:
      {
        int keySize = GetKeyColumnSize();
        // With no size given, a configured defaultColumnSize is clamped to maxColumnSize and, with
        // usereal, to the key size. These results are fresh objects except when the key size
        // equals Default's key descriptor. Example: default 4000, no maximum, usereal and no key
        // limit give keySize 255; since 4000 > 255, Default.cachedKeyType16 is returned when its
        // size is 255.
        if (columnSize == -1)
        {
          if (defaultColumnSize != -1)
          {
            columnSize = defaultColumnSize;
            if (maxColumnSize != -1 && columnSize > maxColumnSize)
            {
              columnSize = maxColumnSize;
            }
            if (usereal)
            {
              if (columnSize > keySize)
              {
                if (Default.cachedKeyType16.ColumnSize == keySize)
                {
                  return Default.cachedKeyType16;
                }
                return new ResultDataType(dataType, keySize, 0, 0);
              }
              else
              {
                return new ResultDataType(dataType, columnSize, 0, 0);
              }
            }
            else
            {
              return new ResultDataType(dataType, columnSize, 0, 0);
            }
          }
          else if (usereal)
          {
            // Without a default size, key mode starts from maxKeyColumnSize or Default's key size,
            // then clamps to maxColumnSize.
            columnSize = ((maxKeyColumnSize == -1) ? Default.cachedKeyType16.ColumnSize : maxKeyColumnSize);
            if (maxColumnSize != -1 && columnSize > maxColumnSize)
            {
              columnSize = maxColumnSize;
            }
            if (columnSize == Default.cachedKeyType16.ColumnSize)
            {
              return Default.cachedKeyType16;
            }
            return new ResultDataType(dataType, columnSize, 0, 0);
          }
          else if (maxColumnSize != -1 && Default.cachedType16.ColumnSize > maxColumnSize)
          {
            return new ResultDataType(dataType, maxColumnSize, 0, 0);
          }
          return Default.cachedType16;
        }
        // An explicit size is clamped to maxColumnSize first and, in key mode, then to the key
        // size. Example: 500 with max 8000 and key size 255 becomes 255.
        CheckColumnSize(columnSize, dataType);
        if (maxColumnSize != -1 && maxColumnSize < columnSize)
        {
          columnSize = maxColumnSize;
        }
        if (usereal)
        {
          if (columnSize > keySize)
          {
            columnSize = keySize;
          }
          // The key cache and the general cache are filled independently, each by its own first
          // explicit request.
          if (cachedKeyType16 == null)
          {
            cachedKeyType16 = new ResultDataType(dataType, columnSize, 0, 0);
          }
          if (cachedKeyType16.ColumnSize == columnSize)
          {
            return cachedKeyType16;
          }
          return new ResultDataType(dataType, columnSize, 0, 0);
        }
        else
        {
          if (cachedType16 == null)
          {
            cachedType16 = new ResultDataType(dataType, columnSize, 0, 0);
          }
          if (cachedType16.ColumnSize == columnSize)
          {
            return cachedType16;
          }
          return new ResultDataType(dataType, columnSize, 0, 0);
        }
      }
      // Case 23 follows the same shape as case 16, with its own pair of caches.
      case 23:
      {
        int keySize = GetKeyColumnSize();
        if (columnSize == -1)
        {
          if (defaultColumnSize != -1)
          {
            columnSize = defaultColumnSize;
            if (maxColumnSize != -1 && columnSize > maxColumnSize)
            {
              columnSize = maxColumnSize;
            }
            if (usereal)
            {
              if (columnSize > keySize)
              {
                if (Default.cachedKeyType23.ColumnSize == keySize)
                {
                  return Default.cachedKeyType23;
                }
                return new ResultDataType(dataType, keySize, 0, 0);
              }
              else
              {
                return new ResultDataType(dataType, columnSize, 0, 0);
              }
            }
            else
            {
              return new ResultDataType(dataType, columnSize, 0, 0);
            }
          }
          else if (usereal)
          {
            columnSize = ((maxKeyColumnSize == -1) ? Default.cachedKeyType16.ColumnSize : maxKeyColumnSize);
            if (maxColumnSize != -1 && columnSize > maxColumnSize)
            {
              columnSize = maxColumnSize;
            }
            if (columnSize == Default.cachedKeyType23.ColumnSize)
            {
              return Default.cachedKeyType23;
            }
            return new ResultDataType(dataType, columnSize, 0, 0);
          }
          else if (maxColumnSize != -1 && Default.cachedType23.ColumnSize > maxColumnSize)
          {
            return new ResultDataType(dataType, maxColumnSize, 0, 0);
          }
          return Default.cachedType23;
        }
        // An explicit size for case 23 goes through the same clamping order as case 16: column
        // maximum first, then the key size.
        CheckColumnSize(columnSize, dataType);
        if (maxColumnSize != -1 && maxColumnSize < columnSize)
        {
          columnSize = maxColumnSize;
        }
        if (usereal)
        {
          if (columnSize > keySize)
          {
            columnSize = keySize;
          }
          if (cachedKeyType23 == null)
          {
            cachedKeyType23 = new ResultDataType(dataType, columnSize, 0, 0);
          }
          if (cachedKeyType23.ColumnSize == columnSize)
          {
            return cachedKeyType23;
          }
          return new ResultDataType(dataType, columnSize, 0, 0);
        }
        else
        {
          if (cachedType23 == null)
          {
            cachedType23 = new ResultDataType(dataType, columnSize, 0, 0);
          }
          if (cachedType23.ColumnSize == columnSize)
          {
            return cachedType23;
          }
          return new ResultDataType(dataType, columnSize, 0, 0);
        }
      }
      // Case 1 uses the binary limits. With no size given, defaultBinarySize is clamped to
      // maxBinarySize; failing that, Default's size is used, capped by maxBinarySize.
      case 1:
        if (columnSize == -1)
        {
          if (defaultBinarySize != -1)
          {
            columnSize = defaultBinarySize;
            if (maxBinarySize != -1 && columnSize > maxBinarySize)
            {
              columnSize = maxBinarySize;
            }
            return new ResultDataType(dataType, columnSize, 0, 0);
          }
          if (maxBinarySize != -1 && Default.cachedType1.ColumnSize > maxBinarySize)
          {
            return new ResultDataType(dataType, maxBinarySize, 0, 0);
          }
          return Default.cachedType1;
        }
        CheckColumnSize(columnSize, dataType);
        // An explicit binary size is capped at maxBinarySize before the cache check.
        if (maxBinarySize != -1 && maxBinarySize < columnSize)
        {
          columnSize = maxBinarySize;
        }
        if (cachedType1 == null)
        {
          cachedType1 = new ResultDataType(dataType, columnSize, 0, 0);
        }
        if (cachedType1.ColumnSize == columnSize)
        {
          return cachedType1;
        }
        return new ResultDataType(dataType, columnSize, 0, 0);
      // Case 9 is never cached. With treatUuidAsString it yields a new type 16 descriptor of size
      // 32; otherwise missing values come from the defaults.
      case 9:
        if (treatUuidAsString)
        {
          return new ResultDataType(16, 32, 0, 0);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (scale == -1)
        {
          scale = GetDefaultScale(dataType);
        }
        return new ResultDataType(dataType, columnSize, precision, scale);
      // Unlisted type codes are neither cached nor validated. Each -1 is filled from the defaults,
      // which give a column size of 2000 for any code GetDefaultColumnSize does not list.
      default:
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (scale == -1)
        {
          scale = GetDefaultScale(dataType);
        }
        return new ResultDataType(dataType, columnSize, precision, scale);
      }
    }

    /// <summary>
    /// Same structure as BuildDescriptor, but lenient: a missing precision, scale or column size is
    /// filled from the defaults instead of being checked, so absent values do not throw, though
    /// ComputeSize still can. Cases 16 and 23 skip CheckColumnSize, and case 1 applies no binary
    /// limits.
    /// </summary>
    public ResultDataType BuildDescriptorFromObjects(int dataType, object rawColumnSize, object rawPrecision, object rawScale, bool usereal)
    {
      int columnSize = ComputeSize(rawColumnSize);
      int precision = ComputeSize(rawPrecision);
      int scale = ComputeSize(rawScale);
      switch (dataType)
      {
      case 2:
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType2;
        }
        // Here a missing precision is defaulted rather than rejected, so a column size alone is
        // accepted.
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType2 == null)
        {
          cachedType2 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType2.ColumnSize == columnSize && cachedType2.Precision == precision)
        {
          return cachedType2;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 10:
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType10;
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType10 == null)
        {
          cachedType10 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType10.ColumnSize == columnSize && cachedType10.Precision == precision)
        {
          return cachedType10;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 11:
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType11;
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType11 == null)
        {
          cachedType11 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType11.ColumnSize == columnSize && cachedType11.Precision == precision)
        {
          return cachedType11;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 12:
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType12;
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType12 == null)
        {
          cachedType12 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType12.ColumnSize == columnSize && cachedType12.Precision == precision)
        {
          return cachedType12;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      // Same Default-based cap as BuildDescriptor, followed by defaulting rather than
      // CheckPrecision.
      case 15:
        if (columnSize == -1 && precision == -1)
        {
          ResultDataType defaultType = Default.cachedType15;
          if (maxPrecision != -1 && defaultType.Precision > maxPrecision)
          {
            columnSize = defaultType.ColumnSize;
            precision = maxPrecision;
          }
          else
          {
            return defaultType;
          }
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (maxPrecision != -1 && precision > maxPrecision)
        {
          precision = maxPrecision;
        }
        if (cachedType15 == null)
        {
          cachedType15 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType15.ColumnSize == columnSize && cachedType15.Precision == precision)
        {
          return cachedType15;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 8:
        if (columnSize == -1 && precision == -1)
        {
          ResultDataType defaultType = Default.cachedType8;
          if (maxPrecision != -1 && defaultType.Precision > maxPrecision)
          {
            columnSize = defaultType.ColumnSize;
            precision = maxPrecision;
          }
          else
          {
            return defaultType;
          }
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (maxPrecision != -1 && precision > maxPrecision)
        {
          precision = maxPrecision;
        }
        if (cachedType8 == null)
        {
          cachedType8 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType8.ColumnSize == columnSize && cachedType8.Precision == precision)
        {
          return cachedType8;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 21:
        // The default-override step matches BuildDescriptor. The general fills below then supply
        // anything still at -1 instead of an inner fill block.
        if (columnSize == -1 && precision == -1 && scale == -1)
        {
          ResultDataType defaultType = Default.cachedType21;
          if (defaultDecimalPrecision > -1 && defaultType.Precision != defaultDecimalPrecision)
          {
            precision = defaultDecimalPrecision;
          }
          if (defaultDecimalScale > -1 && defaultType.Scale != defaultDecimalScale)
          {
            scale = defaultDecimalScale;
          }
          if (maxPrecision != -1 && defaultType.Precision > maxPrecision)
          {
            precision = maxPrecision;
          }
          if (columnSize == -1 && precision == -1 && scale == -1)
          {
            return defaultType;
          }
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (scale == -1)
        {
          scale = GetDefaultScale(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        // Same precision reduction. Example: precision 30, scale 8, maxPrecision 28, floor 6 gives
        // excess 2, so precision becomes 28 and scale 8 - 2 = 6.
        if (maxPrecision != -1 && precision > maxPrecision)
        {
          int excess = precision - maxPrecision;
          precision = maxPrecision;
          if (scale > minimumDecimalScale)
          {
            scale -= excess;
            scale = ((scale < minimumDecimalScale) ? minimumDecimalScale : scale);
          }
        }
        if (scale > GetPrecisionLimit(dataType))
        {
          scale = GetPrecisionLimit(dataType);
        }
        if (cachedType21 == null)
        {
          cachedType21 = new ResultDataType(dataType, columnSize, precision, scale);
        }
        if (cachedType21.ColumnSize == columnSize && cachedType21.Precision == precision && cachedType21.Scale == scale)
        {
          return cachedType21;
        }
        return new ResultDataType(dataType, columnSize, precision, scale);
      case 7:
        if (columnSize == -1 && precision == -1 && scale == -1)
        {
          ResultDataType defaultType = Default.cachedType7;
          if (defaultDecimalPrecision > -1 && defaultType.Precision != defaultDecimalPrecision)
          {
            precision = defaultDecimalPrecision;
          }
          if (defaultDecimalScale > -1 && defaultType.Scale != defaultDecimalScale)
          {
            scale = defaultDecimalScale;
          }
          if (maxPrecision != -1 && defaultType.Precision > maxPrecision)
          {
            precision = maxPrecision;
          }
          if (columnSize == -1 && precision == -1 && scale == -1)
          {
            return defaultType;
          }
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (scale == -1)
        {
          scale = GetDefaultScale(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (maxPrecision != -1 && precision > maxPrecision)
        {
          int excess = precision - maxPrecision;
          precision = maxPrecision;
          if (scale > minimumDecimalScale)
          {
            scale -= excess;
            scale = ((scale < minimumDecimalScale) ? minimumDecimalScale : scale);
          }
        }
        if (scale > GetPrecisionLimit(dataType))
        {
          scale = GetPrecisionLimit(dataType);
        }
        if (cachedType7 == null)
        {
          cachedType7 = new ResultDataType(dataType, columnSize, precision, scale);
        }
        if (cachedType7.ColumnSize == columnSize && cachedType7.Precision == precision && cachedType7.Scale == scale)
        {
          return cachedType7;
        }
        return new ResultDataType(dataType, columnSize, precision, scale);
      case 3:
        if (columnSize == -1 && precision == -1)
        {
          return Default.cachedType3;
        }
        // Unlike BuildDescriptor, case 3 here also defaults a missing column size.
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (cachedType3 == null)
        {
          cachedType3 = new ResultDataType(dataType, columnSize, precision, 0);
        }
        if (cachedType3.ColumnSize == columnSize && cachedType3.Precision == precision)
        {
          return cachedType3;
        }
        return new ResultDataType(dataType, columnSize, precision, 0);
      case 17:
        if (columnSize == -1 && scale == -1)
        {
          return Default.cachedType17;
        }
        // Case 17 defaults a missing scale rather than calling CheckScale.
        if (scale == -1)
        {
          scale = GetDefaultScale(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType17 == null)
        {
          cachedType17 = new ResultDataType(dataType, columnSize, 0, scale);
        }
        if (cachedType17.ColumnSize == columnSize && cachedType17.Scale == scale)
        {
          return cachedType17;
        }
        return new ResultDataType(dataType, columnSize, 0, scale);
      case 5:
        if (columnSize == -1 && scale == -1)
        {
          return Default.cachedType5;
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (scale == -1)
        {
          scale = GetDefaultScale(dataType);
        }
        if (cachedType5 == null)
        {
          cachedType5 = new ResultDataType(dataType, columnSize, 0, scale);
        }
        if (cachedType5.ColumnSize == columnSize && cachedType5.Scale == scale)
        {
          return cachedType5;
        }
        return new ResultDataType(dataType, columnSize, 0, scale);
      case 6:
        if (columnSize == -1 && scale == -1)
        {
          ResultDataType defaultType = Default.cachedType6;
          // Same timestamp-scale override as BuildDescriptor; a scale still missing afterwards
          // comes from GetDefaultScale.
          if (defaultTimestampScale > -1)
          {
            columnSize = defaultType.ColumnSize;
            scale = defaultTimestampScale;
          }
          else
          {
            return Default.cachedType6;
          }
        }
        if (scale == -1)
        {
          scale = GetDefaultScale(dataType);
        }
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (cachedType6 == null)
        {
          cachedType6 = new ResultDataType(dataType, columnSize, 0, scale);
        }
        if (cachedType6.ColumnSize == columnSize && cachedType6.Scale == scale)
        {
          return cachedType6;
        }
        return new ResultDataType(dataType, columnSize, 0, scale);
      case 16:
      {
        int keySize = GetKeyColumnSize();
        if (columnSize == -1)
        {
          if (defaultColumnSize != -1)
          {
            columnSize = defaultColumnSize;
            if (maxColumnSize != -1 && columnSize > maxColumnSize)
            {
              columnSize = maxColumnSize;
            }
            if (usereal)
            {
              if (columnSize > keySize)
              {
                if (Default.cachedKeyType16.ColumnSize == keySize)
                {
                  return Default.cachedKeyType16;
                }
                return new ResultDataType(dataType, keySize, 0, 0);
              }
              else
              {
                return new ResultDataType(dataType, columnSize, 0, 0);
              }
            }
            else
            {
              return new ResultDataType(dataType, columnSize, 0, 0);
            }
          }
          else if (usereal)
          {
            columnSize = ((maxKeyColumnSize == -1) ? Default.cachedKeyType16.ColumnSize : maxKeyColumnSize);
            if (maxColumnSize != -1 && columnSize > maxColumnSize)
            {
              columnSize = maxColumnSize;
            }
            if (columnSize == Default.cachedKeyType16.ColumnSize)
            {
              return Default.cachedKeyType16;
            }
            return new ResultDataType(dataType, columnSize, 0, 0);
          }
          else if (maxColumnSize != -1 && Default.cachedType16.ColumnSize > maxColumnSize)
          {
            return new ResultDataType(dataType, maxColumnSize, 0, 0);
          }
          return Default.cachedType16;
        }
        // There is no CheckColumnSize on this path; an explicit size goes straight to clamping.
        if (maxColumnSize != -1 && maxColumnSize < columnSize)
        {
          columnSize = maxColumnSize;
        }
        if (usereal)
        {
          if (columnSize > keySize)
          {
            columnSize = keySize;
          }
          if (cachedKeyType16 == null)
          {
            cachedKeyType16 = new ResultDataType(dataType, columnSize, 0, 0);
          }
          if (cachedKeyType16.ColumnSize == columnSize)
          {
            return cachedKeyType16;
          }
          return new ResultDataType(dataType, columnSize, 0, 0);
        }
        else
        {
          if (cachedType16 == null)
          {
            cachedType16 = new ResultDataType(dataType, columnSize, 0, 0);
          }
          if (cachedType16.ColumnSize == columnSize)
          {
            return cachedType16;
          }
          return new ResultDataType(dataType, columnSize, 0, 0);
        }
      }
      case 23:
      {
        int keySize = GetKeyColumnSize();
        if (columnSize == -1)
        {
          if (defaultColumnSize != -1)
          {
            columnSize = defaultColumnSize;
            if (maxColumnSize != -1 && columnSize > maxColumnSize)
            {
              columnSize = maxColumnSize;
            }
            if (usereal)
            {
              if (columnSize > keySize)
              {
                if (Default.cachedKeyType23.ColumnSize == keySize)
                {
                  return Default.cachedKeyType23;
                }
                return new ResultDataType(dataType, keySize, 0, 0);
              }
              else
              {
                return new ResultDataType(dataType, columnSize, 0, 0);
              }
            }
            else
            {
              return new ResultDataType(dataType, columnSize, 0, 0);
            }
          }
          else if (usereal)
          {
            columnSize = ((maxKeyColumnSize == -1) ? Default.cachedKeyType16.ColumnSize : maxKeyColumnSize);
            if (maxColumnSize != -1 && columnSize > maxColumnSize)
            {
              columnSize = maxColumnSize;
            }
            if (columnSize == Default.cachedKeyType23.ColumnSize)
            {
              return Default.cachedKeyType23;
            }
            return new ResultDataType(dataType, columnSize, 0, 0);
          }
          else if (maxColumnSize != -1 && Default.cachedType23.ColumnSize > maxColumnSize)
          {
            return new ResultDataType(dataType, maxColumnSize, 0, 0);
          }
          return Default.cachedType23;
        }
        if (maxColumnSize != -1 && maxColumnSize < columnSize)
        {
          columnSize = maxColumnSize;
        }
        if (usereal)
        {
          if (columnSize > keySize)
          {
            columnSize = keySize;
          }
          if (cachedKeyType23 == null)
          {
            cachedKeyType23 = new ResultDataType(dataType, columnSize, 0, 0);
          }
          if (cachedKeyType23.ColumnSize == columnSize)
          {
            return cachedKeyType23;
          }
          return new ResultDataType(dataType, columnSize, 0, 0);
        }
        else
        {
          if (cachedType23 == null)
          {
            cachedType23 = new ResultDataType(dataType, columnSize, 0, 0);
          }
          if (cachedType23.ColumnSize == columnSize)
          {
            return cachedType23;
          }
          return new ResultDataType(dataType, columnSize, 0, 0);
        }
      }
      case 1:
        // On this path, Default.cachedType1 is returned without the maxBinarySize check, and
        // explicit sizes are cached or returned as given.
        if (columnSize == -1)
        {
          return Default.cachedType1;
        }
        if (cachedType1 == null)
        {
          cachedType1 = new ResultDataType(dataType, columnSize, 0, 0);
        }
        if (cachedType1.ColumnSize == columnSize)
        {
          return cachedType1;
        }
        return new ResultDataType(dataType, columnSize, 0, 0);
      default:
        // Same default fill as BuildDescriptor: never cached, never validated.
        if (columnSize == -1)
        {
          columnSize = GetDefaultColumnSize(dataType);
        }
        if (precision == -1)
        {
          precision = GetDefaultPrecision(dataType);
        }
        if (scale == -1)
        {
          scale = GetDefaultScale(dataType);
        }
        return new ResultDataType(dataType, columnSize, precision, scale);
      }
    }

    /// <summary>
    /// Upper bound for scale in the decimal cases: maxPrecision for type 7, and the subclass
    /// default precision for anything else.
    /// </summary>
    public int GetPrecisionLimit(int dataType)
    {
      if (dataType == 7)
      {
        return maxPrecision;
      }
      return GetDefaultPrecision(dataType);
    }

    /// <summary>
    /// Reads precision from Default's prepopulated caches, so it reflects the defaults rather than
    /// anything built on this instance. Codes without a case here, including 23 and 9, give 0.
    /// </summary>
    public int GetPrecision(int dataType)
    {
      switch (dataType)
      {
      case 2:
        return Default.cachedType2.Precision;
      case 10:
        return Default.cachedType10.Precision;
      case 11:
        return Default.cachedType11.Precision;
      case 12:
        return Default.cachedType12.Precision;
      case 15:
        return Default.cachedType15.Precision;
      case 8:
        return Default.cachedType8.Precision;
      case 21:
        return Default.cachedType21.Precision;
      case 7:
        return Default.cachedType7.Precision;
      case 3:
        return Default.cachedType3.Precision;
      case 17:
        return Default.cachedType17.Precision;
      case 5:
        return Default.cachedType5.Precision;
      case 6:
        return Default.cachedType6.Precision;
      case 16:
        return Default.cachedType16.Precision;
      case 1:
        return Default.cachedType1.Precision;
      default:
        return 0;
      }
    }

    /// <summary>
    /// Same lookup for scale, again with 0 for codes that have no case.
    /// </summary>
    public int GetScale(int dataType)
    {
      switch (dataType)
      {
      case 2:
        return Default.cachedType2.Scale;
      case 10:
        return Default.cachedType10.Scale;
      case 11:
        return Default.cachedType11.Scale;
      case 12:
        return Default.cachedType12.Scale;
      case 15:
        return Default.cachedType15.Scale;
      case 8:
        return Default.cachedType8.Scale;
      case 21:
        return Default.cachedType21.Scale;
      case 7:
        return Default.cachedType7.Scale;
      case 3:
        return Default.cachedType3.Scale;
      case 17:
        return Default.cachedType17.Scale;
      case 5:
        return Default.cachedType5.Scale;
      case 6:
        return Default.cachedType6.Scale;
      case 16:
        return Default.cachedType16.Scale;
      case 1:
        return Default.cachedType1.Scale;
      default:
        return 0;
      }
    }

    /// <summary>
    /// Fixed per-type column sizes used to fill a missing column size; they match the sizes given
    /// to the null-connection cache entries. Codes 16, 23 and any unlisted code get 2000.
    /// </summary>
    protected internal int GetDefaultColumnSize(int dataType)
    {
      switch (dataType)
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
      case 23:
        return 2000;
      default:
        return 2000;
      }
    }

    /// <summary>
    /// Key-mode size cap for types 16 and 23: the configured maxKeyColumnSize, or 255 when none is
    /// set.
    /// </summary>
    protected internal int GetKeyColumnSize()
    {
      if (maxKeyColumnSize != -1)
      {
        return maxKeyColumnSize;
      }
      return 255;
    }

    /// <summary>
    /// Converts a boxed size to int, with -1 for null. int, short and byte are unboxed; strings are
    /// parsed by StringUtil.ParseInt with -1 as the fallback, and any exception is rethrown through
    /// ErrorFactory. Each check needs the exact boxed type, so a boxed long or decimal falls to the
    /// final throw. Example: "12" gives 12, (short)5 gives 5, 12L throws.
    /// </summary>
    private static int ComputeSize(object size)
    {
      if (size == null)
      {
        return -1;
      }
      if (size is int)
      {
        return (int)size;
      }
      if (size is string)
      {
        int result = -1;
        try
        {
          result = StringUtil.ParseInt((string)size, -1);
        }
        catch (Exception ex)
        {
          throw ErrorFactory.Create("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", ex);
        }
        return result;
      }
      if (size is short)
      {
        return (short)size;
      }
      if (size is byte)
      {
        return (byte)size;
      }
      throw ErrorFactory.Create("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.");
    }

    /// <summary>
    /// These check helpers throw a provider error naming the type through TypeNames only when the
    /// value is the -1 sentinel; any other value, even 0 or negative, passes.
    /// </summary>
    private static void CheckColumnSize(int columnSize, int dataType)
    {
      if (columnSize == -1)
      {
        throw ErrorFactory.Create("", "The provider doesn't specify the columnsize value for type '{0}'", new object[]
        {
          TypeNames.GetTypeName(dataType)
        });
      }
    }

    private static void CheckPrecision(int precision, int dataType)
    {
      if (precision == -1)
      {
        throw ErrorFactory.Create("", "The provider doesn't specify the precision value for type '{0}'", new object[]
        {
          TypeNames.GetTypeName(dataType)
        });
      }
    }

    private static void CheckScale(int scale, int dataType)
    {
      if (scale == -1)
      {
        throw ErrorFactory.Create("", "The provider doesn't specify the scale value for type '{0}'", new object[]
        {
          TypeNames.GetTypeName(dataType)
        });
      }
    }

    /// <summary>
    /// Precision is checked first, so when both values are missing the error names precision.
    /// </summary>
    private static void CheckPrecisionAndScale(int precision, int scale, int dataType)
    {
      if (precision == -1)
      {
        throw ErrorFactory.Create("", "The provider doesn't specify the precision value for type '{0}'", new object[]
        {
          TypeNames.GetTypeName(dataType)
        });
      }
      if (scale == -1)
      {
        throw ErrorFactory.Create("", "The provider doesn't specify the scale value for type '{0}'", new object[]
        {
          TypeNames.GetTypeName(dataType)
        });
      }
    }

    /// <summary>
    /// Reads a connection property as an int, yielding -1 when ParseInt falls back or throws.
    /// </summary>
    private int ReadIntProperty(ProviderConnection connection, string name)
    {
      string connectionProperty = connection.GetConnectionProperty(name);
      try
      {
        return StringUtil.ParseInt(connectionProperty, -1);
      }
      catch (Exception)
      {
        return -1;
      }
    }

    /// <summary>
    /// Overload that passes a caller-chosen fallback to ParseInt; it is used for
    /// minimumdecimalscale and maxprecision.
    /// </summary>
    private int ReadIntProperty(ProviderConnection connection, string name, int defaultValue)
    {
      string connectionProperty = connection.GetConnectionProperty(name);
      try
      {
        return StringUtil.ParseInt(connectionProperty, defaultValue);
      }
      catch (Exception)
      {
        return -1;
      }
    }
  }
}
