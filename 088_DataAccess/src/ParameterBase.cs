using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace DataAccess
{
  /// <summary>
  /// Provides a base representation for a SQL-parameter.
  /// </summary>
  public abstract class ParameterBase : DbParameter
  {
    /// <summary>
    /// These fields have no defaults of their own, so the direction starts as the zero enum value
    /// until it is set.
    /// </summary>
    internal DbType ParamDbType;
    internal ParameterDirection ParamDirection;
    internal bool NullableFlag;

    #region Fields

    /// <summary>
    /// The parameter name.
    /// </summary>
    internal string ParamName;

    /// <summary>
    /// The declared size.
    /// </summary>
    internal int DeclaredSize;

    /// <summary>
    /// The actual size (the set size for this value.)
    /// </summary>
    internal int FixedSize;

    /// <summary>
    /// The internal column name.
    /// </summary>
    internal string SourceColumnName;

    /// <summary>
    /// The source column null mapping.
    /// </summary>
    internal bool SourceNullMapping;

    /// <summary>
    /// The row version used in this parameter.
    /// </summary>
    internal DataRowVersion RowVersion;

    /// <summary>
    /// The cached value.
    /// </summary>
    internal object RawValue;

    /// <summary>
    /// Determines whether there is a manually set dbtype in this parameter.
    /// </summary>
    internal bool TypeExplicit;

    #endregion

    /// <summary>
    /// Initializes a new instance of the ParameterBase class.
    /// </summary>
    public ParameterBase()
    {
      this.TypeExplicit = false;
      // A FixedSize of -1 means no size was fixed by the value, so GetSize falls back to the
      // declared or inferred size.
      this.FixedSize = -1;
    }

    /// <summary>
    /// Gets the last assigned database type.
    /// </summary>
    /// <returns>The last assigned database type.</returns>
    internal System.Data.DbType GetDbType()
    {
      return this.ParamDbType;
    }

    /// <summary>
    /// Sets the parameter field type.
    /// </summary>
    /// <param name="type">The parameter type to use.</param>
    internal void SetDbType(System.Data.DbType type)
    {
      this.SetDbTypeExplicit(type, true);
    }

    /// <summary>
    /// Set the database type, and a boolean to track assignment.
    /// </summary>
    /// <param name="type">The database type.</param>
    /// <param name="wasAssigned">Was the type manually assigned?</param>
    internal void SetDbTypeExplicit(DbType type, bool wasAssigned)
    {
      this.ParamDbType = type;
      this.TypeExplicit = wasAssigned;
    }

    /// <summary>
    /// Retrieves the parameter direction.
    /// </summary>
    /// <returns>The parameter direction.</returns>
    internal ParameterDirection GetDirection()
    {
      return this.ParamDirection;
    }

    /// <summary>
    /// Sets the parameter direction.
    /// </summary>
    /// <param name="direction">The direction to use.</param>
    internal void SetDirection(ParameterDirection direction)
    {
      this.ParamDirection = direction;
    }

    /// <summary>
    /// Gets whether this parameter is nullable.
    /// </summary>
    /// <returns>true if this parameter is nullable; otherwise false.</returns>
    internal bool GetNullable()
    {
      return this.NullableFlag;
    }

    /// <summary>
    /// Sets whether the parameter is nullable.
    /// </summary>
    /// <param name="isNull">The nullable status value.</param>
    internal void SetNullable(bool isNull)
    {
      this.NullableFlag = isNull;
    }

    /// <summary>
    /// Retrieves the name of the parameter.
    /// </summary>
    /// <returns>The name of the parameter.</returns>
    internal string GetParameterName()
    {
      return this.ParamName;
    }

    /// <summary>
    /// Sets the parameter name.
    /// </summary>
    /// <param name="paramName">The parameter name to use.</param>
    internal void SetParameterName(string paramName)
    {
      this.ParamName = paramName;
    }

    /// <summary>
    /// Gets the parameter size.
    /// </summary>
    /// <returns>The parameter size.</returns>
    internal int GetSize()
    {
      // The priority is the fixed size from a byte-array value, then the declared size, then a
      // size taken from the value when the declared size is -1.
      if (-1 < this.FixedSize)
      {
        return this.FixedSize;
      }

      if (-1 == this.DeclaredSize)
      {
        // Only strings, byte arrays and streams no longer than Int32.MaxValue give a size, and
        // everything else counts as 0.
        if (this.RawValue is string)
          return ((string)this.RawValue).Length;
        else if (this.RawValue is byte[])
          return ((byte[])this.RawValue).Length;
        else if (this.RawValue is Stream && ((Stream)this.RawValue).Length <= Int32.MaxValue)
          return (Int32)((Stream)this.RawValue).Length;
        else
          return 0;
      }
      return this.DeclaredSize;
    }

    /// <summary>
    /// Sets the size of the parameter within an accessible property.
    /// </summary>
    /// <param name="size">The parameter size.</param>
    internal void SetSize(int size)
    {
      this.DeclaredSize = size;
    }

    /// <summary>
    /// Gets the source column this parameter maps.
    /// </summary>
    /// <returns>The source column.</returns>
    internal string GetSourceColumn()
    {
      return this.SourceColumnName;
    }

    /// <summary>
    /// Sets the source column.
    /// </summary>
    /// <param name="sourceColumn">The source column name to use.</param>
    internal void SetSourceColumn(string sourceColumn)
    {
      this.SourceColumnName = sourceColumn;
    }

    /// <summary>
    /// Retrieves the source column null mapping.
    /// </summary>
    /// <returns>The source column null mapping.</returns>
    internal bool GetSourceNullMapping()
    {
      return this.SourceNullMapping;
    }

    /// <summary>
    /// Sets the source column null mapping.
    /// </summary>
    /// <param name="nullable">The source column null mapping.</param>
    internal void SetSourceNullMapping(bool nullable)
    {
      this.SourceNullMapping = nullable;
    }

    /// <summary>
    /// Retrieves the data row version.
    /// </summary>
    /// <returns>The data row version.</returns>
    internal DataRowVersion GetSourceVersion()
    {
      return this.RowVersion;
    }

    /// <summary>
    /// Sets the row version to use.
    /// </summary>
    /// <param name="version">The data row version to use.</param>
    internal void SetSourceVersion(DataRowVersion version)
    {
      this.RowVersion = version;
    }

    /// <summary>
    /// Retrieves the cached value.
    /// </summary>
    /// <returns>The cached value.</returns>
    internal object GetValue()
    {
      return this.RawValue;
    }

    /// <summary>
    /// Determines whether the database type was set manually.
    /// </summary>
    /// <returns>True if the database type was set manually.</returns>
    internal bool IsTypeExplicit()
    {
      return this.TypeExplicit;
    }

    /// <summary>
    /// Attempts to reset the Db Type of the parameter.
    /// </summary>
    public override void ResetDbType()
    {
      // This resets more than the type: the value, name, source column, nullability, version and
      // direction all go back to defaults, and TypeExplicit is cleared.
      this.TypeExplicit = false;
      this.RawValue = null;
      this.ParamDbType = DbType.Object;
      this.FixedSize = -1;
      this.ParameterName = null;
      this.SourceColumn = null;
      this.IsNullable = true;
      this.SourceVersion = System.Data.DataRowVersion.Current;
      this.Direction = System.Data.ParameterDirection.Input;
    }

    /// <summary>
    /// Determines whether the given parameter name is in SQL format.
    /// </summary>
    /// <param name="name">The parameter name to check.</param>
    /// <returns>True if the name starts with '@'.</returns>
    internal static bool HasAtPrefix(string name)
    {
      // Null and empty names throw instead of returning false.
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentNullException("name");
      }

      return name.StartsWith("@");
    }

    /// <summary>
    /// Strips the '@' from the name.
    /// </summary>
    /// <returns>The parameter name without the sql token.</returns>
    internal string GetUnprefixedName()
    {
      // A null or empty name is returned as it is.
      if (string.IsNullOrEmpty(this.ParameterName))
      {
        return this.ParameterName;
      }

      if ('@' == this.ParameterName[0])
      {
        return this.ParameterName.Substring(1);
      }

      return ParameterName;
    }

    /// <summary>
    /// Assigns the value to the parameter.
    /// </summary>
    /// <param name="value">The value to use.</param>
    internal void SetValue(object value)
    {
      // The fixed size is cleared on every assignment and set again only for an inferred byte
      // array.
      this.FixedSize = -1;

      // A byte array is cut or zero-padded to the declared size. For example, declared 4 with 6
      // bytes keeps the first 4, and declared 8 with 6 bytes keeps 6.
      if (-1 != this.DeclaredSize && null != value && value is byte[])
      {
        byte[] bytes = (byte[])value;
        if (bytes.Length != this.DeclaredSize)
        {
          int size = (this.DeclaredSize < bytes.Length) ? this.DeclaredSize : bytes.Length;
          Array.Resize(ref bytes, size);
          value = bytes;
        }
      }

      this.RawValue = value;
      // An inferred type is recomputed on every assignment, while an explicit type is never
      // changed here.
      if (!this.TypeExplicit)
      {
        if (null == value)
        {
          this.ParamDbType = System.Data.DbType.Object;
        }
        else if (value is Stream)
        {
          this.ParamDbType = System.Data.DbType.Binary;
          // Streams and byte arrays are stored wrapped, so GetValue returns the wrapper and not
          // the original object.
          this.RawValue = new StreamWrapper((Stream)value);
        }
        else if (value is byte[])
        {
          this.ParamDbType = System.Data.DbType.Binary;
          this.RawValue = new StreamWrapper(new MemoryStream((byte[])value));
          // This uses the length after any resizing, so a fixed size always matches the wrapped
          // bytes.
          this.FixedSize = ((byte[])value).Length;
        }
        else
        {
          this.ParamDbType = ProviderHelpers.ToDbType(value.GetType());
        }
      }
      else
      {
        // With an explicit Binary type, the value is wrapped the same way, but no fixed size is
        // recorded.
        if (System.Data.DbType.Binary == this.ParamDbType)
        {
          if (value is byte[])
          {
            this.RawValue = new StreamWrapper(new MemoryStream((byte[])value));
          }
          else if (value is Stream)
          {
            this.RawValue = new StreamWrapper((Stream)value);
          }
        }
      }
    }
  }
}
