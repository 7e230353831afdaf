using System.Data.Common;

using OAuthClient;

namespace System.Data.CData.REST {
  /// <summary>
  /// Represents a parameter to a <see cref="RESTCommand"/>.
  /// </summary>
  public class RESTParameter : ParameterBase, ICloneable {
    /// <summary>
    /// Initializes a new instance of the <see cref="RESTParameter" /> class.
    /// </summary>
    public RESTParameter()
      : this(null) {
    }

    /// <summary>
    /// Initializes a new <see cref="RESTParameter" /> class.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="dbType">One of the <see cref="System.Data.DbType" /> values.</param>
    public RESTParameter(String name, DbType dbType)
      : this(name) {
      // Recording that the type was set explicitly lets the base class tell it apart from the
      // default Object type.
      this.dbType = dbType;
      // A later SetValue, as in the value-plus-type constructor, can then keep this explicit type
      // instead of inferring one from the value.
      this.dbTypeSet = true;
    }

    /// <summary>
    /// Initializes a new <see cref="RESTParameter" /> class.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="value">The value of the parameter.</param>
    public RESTParameter(String name, object value)
      : this(name) {
      // The value goes through SetValue rather than the raw field, so any base-class handling of
      // the value applies.
      this.SetValue(value);
    }

    /// <summary>
    /// Initializes a new <see cref="RESTParameter" /> class.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="value">The value of the parameter.</param>
    public RESTParameter(String name, Int32 value)
      : this(name) {
      // This overload exists so an integer literal is not treated as a DbType argument. Without
      // it, Add("p", 0) could bind to the (string, DbType) constructor.
      this.SetValue(value);
    }

    /// <summary>
    /// Initializes a new <see cref="RESTParameter" /> class.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="value">The value of the parameter.</param>
    /// <param name="dbType">One of the <see cref="System.Data.DbType" /> values.</param>
    public RESTParameter(String name, object value, DbType dbType)
      : this(name) {
      this.dbType = dbType;
      this.dbTypeSet = true;
      // The type is assigned before the value so that SetValue sees the explicit type rather than
      // inferring one.
      this.SetValue(value);
    }

    /// <summary>
    /// Initializes a new <see cref="RESTParameter" /> class.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="dbType">One of the <see cref="System.Data.DbType" /> values.</param>
    /// <param name="size">An Int32 that is either the maximum number of bytes used in a byte-oriented parameter, or the maximum number of characters used in a character-oriented parameter.</param>
    public RESTParameter(String name, DbType dbType, Int32 size)
      : this(name) {
      this.dbType = dbType;
      this.dbTypeSet = true;
      // The size is stored without validation, so zero or negative sizes are accepted here.
      this.size = size;
    }

    /// <summary>
    /// Initializes a new <see cref="RESTParameter" /> class.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="dbType">One of the <see cref="System.Data.DbType" /> values.</param>
    /// <param name="size">An Int32 that is either the maximum number of bytes used in a byte-oriented parameter, or the maximum number of characters used in a character-oriented parameter.</param>
    /// <param name="sourceColumn">The name of the source column.</param>
    public RESTParameter(String name, DbType dbType, Int32 size, string sourceColumn)
      : this(name) {
      this.dbType = dbType;
      this.dbTypeSet = true;
      this.size = size;
      this.sourceColumn = sourceColumn;
    }

    /// <summary>
    /// Initializes a new <see cref="RESTParameter" /> class.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="dbType">One of the <see cref="System.Data.DbType" /> values.</param>
    /// <param name="sourceColumn">The name of the source column.</param>
    public RESTParameter(String name, DbType dbType, string sourceColumn)
      : this(name) {
      this.dbType = dbType;
      this.dbTypeSet = true;
      this.sourceColumn = sourceColumn;
    }

    /// <summary>
    /// Initializes a new <see cref="RESTParameter" /> class.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    private RESTParameter(String name) {
      // Every public constructor chains here first, so these defaults apply unless the caller
      // overrides them.
      this.parameterName = name;
      this.parameterValue = null;
      this.sourceColumn = null;
      this.isNullable = true;
      this.sourceVersion = System.Data.DataRowVersion.Current;
      this.direction = System.Data.ParameterDirection.Input;
      // Object together with dbTypeSet false means no type has been chosen yet.
      this.dbType = System.Data.DbType.Object;
      this.dbTypeSet = false;
      // Minus one marks the size as unspecified.
      this.size = -1;
    }

    /// <summary>
    /// Determines whether the the <see cref="string"/> is a parameter vs an identifier.
    /// </summary>
    /// <param name="name"></param>
    /// <returns>True if the <see cref="string"/> is a parameter; otherwise false.</returns>
    public static bool IsParam(String name) {
      // Name-format rules come from the base class.
      return ParameterBase.IsParameterName(name);
    }

    /// <summary>
    /// Makes a copy of the <see cref="RESTParameter.ICloneable" />.
    /// </summary>
    public virtual RESTParameter Clone() {
      // This copy is shallow: parameterValue is shared by reference, so a mutable value such as a
      // byte array is shared between clone and original.
      RESTParameter p = new RESTParameter(this.parameterName);
      p.parameterValue = parameterValue;
      p.sourceColumn = sourceColumn;
      p.isNullable = isNullable;
      p.sourceVersion = sourceVersion;
      p.direction = direction;
      p.dbType = dbType;
      p.dbTypeSet = dbTypeSet;
      p.size = size;
      return p;
    }

    /// <summary>
    /// Makes a copy of the <see cref="RESTParameter" />.
    /// </summary>
    object ICloneable.Clone() {
      // The explicit interface form forwards to the virtual Clone, so subclasses that override
      // Clone are used here too.
      return Clone();
    }

    /// <summary>
    /// Gets or sets the <see cref="System.Data.DbType" /> of the parameter.
    /// </summary>
    public override DbType DbType {
      get {
        return this.GetDbType();
      }
      set {
        this.SetDbType(value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating input-only, output-only, bidirectional, or stored procedure return value parameters.
    /// </summary>
    /// <value></value>
    /// <returns>One of the <see cref="System.Data.ParameterDirection" /> values.</returns>
    /// <exception cref="System.ArgumentException">The property is not <see cref="System.Data.ParameterDirection.Input" />.</exception>
    public override ParameterDirection Direction {
      get {
        return this.GetDirection();
      }
      set {
        this.SetDirection(value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the parameter accepts <see langword="null" /> values.
    /// </summary>
    public override Boolean IsNullable {
      get {
        return this.GetIsNullable();
      }
      set {
        this.SetIsNullable(value);
      }
    }

    /// <summary>
    /// Gets or sets the name of the Parameter.
    /// </summary>
    /// <value></value>
    /// <returns>The name of the Parameter.</returns>
    public override string ParameterName {
      get {
        return this.GetParameterName();
      }
      set {
        this.SetParameterName(value);
      }
    }

    /// <summary>
    /// Gets or sets the maximum number of bytes used in a byte-oriented parameter, or the maximum number of characters used in a character-oriented parameter.
    /// </summary>
    /// <returns>An Int32 representing the maximum number of bytes used in a byte-oriented parameter, or the maximum number of characters used in a character-oriented parameter.</returns>
    public override Int32 Size {
      get {
        return this.GetSize();
      }
      set {
        this.SetSize(value);
      }
    }

    /// <summary>
    /// Gets or sets the name of the source column mapped to the <see cref="System.Data.DataSet" /> and used for loading or returning the <see cref="Value" />.
    /// </summary>
    /// <returns>
    /// The name of the source column mapped to the <see cref="System.Data.DataSet" /> and used for loading or returning the <see cref="Value" />.
    /// </returns>
    public override string SourceColumn {
      get {
        return this.GetSourceColumn();
      }
      set {
        this.SetSourceColumn(value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether source column is nullable.
    /// This allows <see cref="System.Data.Common.DbCommandBuilder" /> to correctly generate Update statements
    /// for nullable columns.
    /// </summary>
    /// <returns>
    /// A Boolean indicating whether the source column is nullable.
    /// </returns>
    public override bool SourceColumnNullMapping {
      get {
        return GetSourceColumnNullMapping();
      }
      set {
        SetSourceColumnNullMapping(value);
      }
    }

    /// <summary>
    /// Gets or sets the <see cref="System.Data.DataRowVersion" /> to use when loading <see cref="Value" />.
    /// </summary>
    /// <returns>One of the <see cref="System.Data.DataRowVersion" /> values.</returns>
    /// <exception cref="System.ArgumentException">The property is not <see cref="System.Data.DataRowVersion.Current" />, <see cref="System.Data.DataRowVersion.Original" />, <see cref="System.Data.DataRowVersion.Proposed" />, or <see cref="System.Data.DataRowVersion.Default" />.</exception>
    public override DataRowVersion SourceVersion {
      get {
        return GetSourceVersion();
      }
      set {
        this.SetSourceVersion(value);
      }
    }

    /// <summary>
    /// Gets or sets the value of the <see cref="RESTParameter" />.
    /// </summary>
    public override object Value {
      get {
        return GetValue();
      }
      set {
        this.SetValue(value);
      }
    }
  }
}
