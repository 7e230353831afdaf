/*
 * Defines the provider's DbParameter, whose public properties all forward to getters and setters
 * in ParameterBase. Every constructor chains to a private one that sets the defaults, then
 * overrides whichever type, value, size or source column it was given. Clone builds a new
 * parameter through that same private constructor and copies each stored setting, and the
 * ICloneable form returns that copy.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.CData.GoogleAnalytics;

namespace System.Data.CData.GoogleAnalytics
{
  public class GoogleAnalyticsParameter : DataAccess.ParameterBase, ICloneable
	{

#region Public Constructors

    /// <summary>
    /// Chains with a null name, so the parameter starts unnamed with all the defaults.
    /// </summary>
    public GoogleAnalyticsParameter()
      : this(null)
    {
    }

    /// <summary>
    /// Setting TypeExplicit records that the caller chose the DbType, as opposed to the
    /// DbType.Object default left by the private constructor.
    /// </summary>
    public GoogleAnalyticsParameter(string name, DbType dbType)
      : this(name)
    {
      ParamDbType = dbType;
      TypeExplicit = true;
    }

    /// <summary>
    /// The type stays implicit here; only the value is stored.
    /// </summary>
    public GoogleAnalyticsParameter(string name, object value)
      : this(name)
    {
      Value = value;
    }

    /// <summary>
    /// A literal 0 converts implicitly to any enum, so this exact int overload keeps new
    /// GoogleAnalyticsParameter(name, 0) from binding to the DbType constructor. The value is
    /// stored like any other.
    /// </summary>
    public GoogleAnalyticsParameter(string name, int value)
      : this(name)
    {
      Value = value;
    }

    public GoogleAnalyticsParameter(string name, object value, DbType dbType)
      : this(name)
    {
      ParamDbType = dbType;
      TypeExplicit = true;
      Value = value;
    }

    /// <summary>
    /// Marks the type explicit and records the declared size, replacing the -1 default.
    /// </summary>
    public GoogleAnalyticsParameter(string name, DbType dbType, int size)
      : this(name)
    {
      ParamDbType = dbType;
      TypeExplicit = true;
      this.DeclaredSize = size;
    }

    public GoogleAnalyticsParameter(string name, DbType dbType, int size, string sourceColumn)
      : this(name)
    {
      ParamDbType = dbType;
      TypeExplicit = true;
      this.DeclaredSize = size;
      this.SourceColumnName = sourceColumn;
    }

    public GoogleAnalyticsParameter(string name, DbType dbType, string sourceColumn)
      : this(name)
    {
      ParamDbType = dbType;
      TypeExplicit = true;
      this.SourceColumnName = sourceColumn;
    }

    /// <summary>
    /// Sets the defaults every public constructor relies on: no value and no source column,
    /// nullable, current row version, input direction, DbType.Object with TypeExplicit false, and
    /// DeclaredSize -1.
    /// </summary>
    private GoogleAnalyticsParameter(string name)
      {
        this.ParamName = name;
        this.RawValue = null;
        this.SourceColumnName = null;
        this.NullableFlag = true;
        this.RowVersion = DataRowVersion.Current;
        this.ParamDirection = ParameterDirection.Input;
        this.ParamDbType = DbType.Object;
        this.TypeExplicit = false;

        this.DeclaredSize = -1;
  		}

    /// <summary>
    /// Hides the base member with new and delegates the check to ParameterBase.HasAtPrefix.
    /// </summary>
    public static new bool IsParam(string name) {
      return DataAccess.ParameterBase.HasAtPrefix(name);
    }

    
    /// <summary>
    /// The copy starts from the private constructor's defaults and then receives each listed
    /// setting. Later assignments to the clone's properties therefore leave this parameter's
    /// settings unchanged.
    /// </summary>
    public virtual GoogleAnalyticsParameter Clone() {
      return new GoogleAnalyticsParameter(this.ParamName) {
      RawValue = this.RawValue,
          SourceColumnName = this.SourceColumnName,
          NullableFlag = this.NullableFlag,
          RowVersion = this.RowVersion,
          ParamDirection = this.ParamDirection,
          ParamDbType = this.ParamDbType,
          TypeExplicit = this.TypeExplicit,
          DeclaredSize = this.DeclaredSize
      };
    }

    object ICloneable.Clone() {
      return this.Clone();
    }

    #endregion

    #region Public Override Properties

    /// <summary>
    /// These overrides keep no state of their own; each reads and writes through the matching
    /// ParameterBase accessor.
    /// </summary>
    public override DbType DbType {
      get {
        return base.GetDbType();
      }
      set {
        base.SetDbType(value);
      }
    }

    public override ParameterDirection Direction {
      get {
        return base.GetDirection();
      }
      set {
        base.SetDirection(value);
      }
    }

    public override bool IsNullable {
      get {
        return base.GetNullable();
      }
      set {
        base.SetNullable(value);
      }
    }

    public override string ParameterName {
      get {
        return base.GetParameterName();
      }
      set {
        base.SetParameterName(value);
      }
    }

    public override Int32 Size {
      get {
        return base.GetSize();
      }
      set {
        base.SetSize(value);
      }
    }

    public override string SourceColumn {
      get {
        return base.GetSourceColumn();
      }
      set {
        base.SetSourceColumn(value);
      }
    }

    public override bool SourceColumnNullMapping {
      get {
        return base.GetSourceNullMapping();
      }
      set {
        base.SetSourceNullMapping(value);
      }
    }

    public override DataRowVersion SourceVersion {
      get {
        return base.GetSourceVersion();
      }
      set {
        base.SetSourceVersion(value);
      }
    }

    public override object Value {
      get {
        return base.GetValue();
      }
      set {
        base.SetValue(value);
      }
    }
    #endregion
  }

}
