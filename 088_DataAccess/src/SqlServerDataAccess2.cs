/*
 * Provides the SQL Server flavour of DriverDataAccess. It recognises its provider by name and
 * builds a type map whose entries depend on the server's major version. It maps SQL Server type
 * names to internal codes and reads column and parameter metadata from schema tables and readers.
 * It rewrites queries that use both limit and offset into a ROW_NUMBER form. It also picks a
 * change-capture reader: ResetTableCache probes the table and sets cdcEnabled, and the first
 * GetWriteBackInfo call reads that flag to choose one of four replicators and cache it.
 */
using EvdeFen.Sql;
using System;
using System.Data;

namespace DataAccess
{
  class SqlServerDataAccess2 : DriverDataAccess
  {

    /// <summary>
    /// Cached replicator, created on the first GetWriteBackInfo call.
    /// </summary>
    private IDbCommandRunner dataReader;
    /// <summary>
    /// Stays true, selecting the CDC replicators, until ResetTableCache finds change tracking
    /// only.
    /// </summary>
    private bool cdcEnabled = true;
    /// <summary>
    /// Only passes the connection to the base, so a new instance starts with cdcEnabled true and no
    /// cached replicator.
    /// </summary>
    public SqlServerDataAccess2(IDataConnection conn) : base(conn)
    {
    }

    /// <summary>
    /// Returns true only when the whole string equals the provider name that CreateDialect loads,
    /// ignoring case. Null or empty input gives false, and so does any longer string that merely
    /// contains the name.
    /// </summary>
    public static bool IsSupportedConnectionString(string str)
    {

      if (!StringUtil.IsNullOrEmpty(str))
      {
        return StringUtil.EqualsIgnoreCase(str, "System.Data.CData.SQL");
      }

      return false;
    }

    /// <summary>
    /// Takes the base capabilities, marks them as SQL Server and supported, and stores them in the
    /// inherited capabilities field before returning that same object, so later readers of the
    /// field see the marked values.
    /// </summary>
    public override ProviderCapabilities GetCache()
    {
      this.capabilities = base.GetCache();
      this.capabilities.ServerType = ProviderCapabilities.SqlServer;
      this.capabilities.IsSupported = true;

      return this.capabilities;
    }

    public override string GetServerName()
    {
      return "CDataSQLServerDataAccess";
    }



    /// <summary>
    /// The replicator is built once and cached. cdcEnabled and the three flags are read only on the
    /// first call, so ResetTableCache has to run before it. Later calls return the same
    /// instance whatever their arguments are.
    /// </summary>
    public override IDbCommandRunner GetWriteBackInfo(bool detailed, bool includeAllChanges, bool includeOldValues)
    {
      if (dataReader == null)
      {
        if (cdcEnabled)
        {
          if (detailed)
          {
            dataReader = new CdcDetailedReplicator(this, includeAllChanges, includeOldValues);
          }
          else
          {
            dataReader = new CdcReplicator(this);
          }
        }
        else
        {
          if (detailed)
          {
            dataReader = new ChangeTrackingAccess(this, includeAllChanges, includeOldValues);
          }
          else
          {
            dataReader = new ChangeTrackingReplicator(this);
          }
        }
      }
      return dataReader;
    }



    /// <summary>
    /// Parses the statement and lets the optional normalizer from CreateSqlModifier rewrite it in
    /// place. It then hands the parser, the inherited rebuild options and a fresh SqlServerDialect
    /// to BuildSql. A null modifier just skips the rewrite.
    /// </summary>
    public override string BuildSqlText(SqlStatement statement)
    {
      SqlParser sqlParser = new SqlParser(statement);
      NameAndTypeNormalizer modifier = CreateSqlModifier();
      if (modifier != null)
      {
        modifier.Modify(sqlParser);
      }
      SqlServerDialect dialect = new SqlServerDialect();
      return this.BuildSql(sqlParser, this.rebuildOptions, dialect);
    }

    /// <summary>
    /// CDC is probed first, so a table that has both features enabled sets cdcEnabled true. Both
    /// probes catch their own errors and return false, so a failed query looks the same as a
    /// disabled feature. When neither probe succeeds the exception is thrown and cdcEnabled keeps
    /// its previous value.
    /// </summary>
    public override void ResetTableCache(SqlTable sqlTable)
    {
      if (this.IsChangeDataCaptureEnabled(sqlTable))
      {
        this.cdcEnabled = true;
        Log(2, "Verified ChangeDataCapture is enabled for " + sqlTable.GetFullName());
        return;
      }

      if (this.IsChangeTrackingEnabled(sqlTable))
      {
        this.cdcEnabled = false;
        Log(2, "Verified ChangeTracking is enabled for " + sqlTable.GetFullName());
        return;
      }

      throw new ProviderException("Replicate", "Please enable the SQL Server Change Data Capture or SQL Server Change Tracking When ReplicationType is set to ChangeDataCapture");
    }


    /// <summary>
    /// All three arguments are ignored; the same assembly name accepted by
    /// IsSupportedConnectionString is loaded every time.
    /// </summary>
    protected internal override AssemblyLoader CreateDialect(string str, string str2, KeyValueMap<string, string> properties)
    {
      return AssemblyLoader.Load("System.Data.CData.SQL");
    }


    /// <summary>
    /// Builds a new list of type descriptions on every call, gated on the server's major version.
    /// If GetServerVersion throws, the error is logged and majorVersion stays 0, so the older set
    /// is built. Example: version 8 or a failed lookup gives image entries for binary data and
    /// datetime2 entries for date and time. Version 15 gives binary and varbinary entries,
    /// max-length nvarchar entries, and native date and time(7).
    /// </summary>
    protected internal override ObjectList CreateTypeMap()
    {
      ObjectList typeMap = new ObjectList();
      int majorVersion = 0;
      try
      {
        majorVersion = this.GetServerVersion().MajorVersion;
      }
      catch (Exception e)
      {
        this.Log(RealDbDataAccess.columnLogLevel, "[Sql Server] Retrieveing server version is failed. Error:{0}", StringUtil.GetExceptionMessage(e));
      }

      // Bounded nvarchar entry. Its CreateFormat placeholder is filled from the "length"
      // parameter, and 4000 is the column size it advertises.
      DataTypeInfo2 nvarcharType = new DataTypeInfo2();
      nvarcharType.TypeName = "nvarchar";
      nvarcharType.DataType = 16;
      nvarcharType.ColumnSize = 4000;
      nvarcharType.CreateFormat = "nvarchar({0})";
      nvarcharType.CreateParams = "length";
      nvarcharType.LocalTypeName = "VARCHAR";
      nvarcharType.IsFixedSize = false;
      nvarcharType.IsFixedPrecisionScale = true;
      nvarcharType.DefaultPrecision = null;
      nvarcharType.DefaultScale = null;
      nvarcharType.Aliases = new string[]
      {
        "nvarchar",
        "varchar"
      };
      typeMap.Add(nvarcharType);
      DataTypeInfo2 ncharType = new DataTypeInfo2();
      ncharType.TypeName = "nchar";
      ncharType.DataType = 23;
      ncharType.ColumnSize = 4000;
      ncharType.CreateFormat = "nchar({0})";
      ncharType.CreateParams = "length";
      ncharType.LocalTypeName = "CHAR";
      ncharType.IsFixedSize = false;
      ncharType.IsFixedPrecisionScale = true;
      ncharType.DefaultPrecision = null;
      ncharType.DefaultScale = null;
      ncharType.Aliases = new string[]
      {
        "char",
        "nchar"
      };
      typeMap.Add(ncharType);
      // The max-length entries exist only above version 8. They advertise ColumnSize int.MaxValue
      // and use a bare CreateFormat with no placeholder, so a type created from them carries no
      // length argument.
      if (majorVersion > 8)
      {
        DataTypeInfo2 nvarcharMaxType = new DataTypeInfo2();
        nvarcharMaxType.TypeName = "nvarchar";
        nvarcharMaxType.DataType = 16;
        nvarcharMaxType.ColumnSize = 2147483647;
        nvarcharMaxType.CreateFormat = "nvarchar";
        nvarcharMaxType.CreateParams = "max length";
        nvarcharMaxType.LocalTypeName = "VARCHAR";
        nvarcharMaxType.IsFixedSize = true;
        nvarcharMaxType.IsFixedPrecisionScale = true;
        nvarcharMaxType.DefaultPrecision = null;
        nvarcharMaxType.DefaultScale = null;
        nvarcharMaxType.Aliases = new string[]
        {
          "nvarchar",
          "varchar",
          "char",
          "nchar"
        };
        typeMap.Add(nvarcharMaxType);
        // This entry alone sets NativeDataType: code 16 is stored while DataType stays 23, so a
        // char-coded column is created as nvarchar.
        DataTypeInfo2 ncharMaxType = new DataTypeInfo2();
        ncharMaxType.TypeName = "nvarchar";
        ncharMaxType.NativeDataType = 16;
        ncharMaxType.DataType = 23;
        ncharMaxType.ColumnSize = 2147483647;
        ncharMaxType.CreateFormat = "nvarchar";
        ncharMaxType.CreateParams = "max length";
        ncharMaxType.LocalTypeName = "CHAR";
        ncharMaxType.IsFixedSize = true;
        ncharMaxType.IsFixedPrecisionScale = true;
        ncharMaxType.DefaultPrecision = null;
        ncharMaxType.DefaultScale = null;
        ncharMaxType.Aliases = new string[]
        {
          "nvarchar",
          "varchar",
          "char",
          "nchar"
        };
        typeMap.Add(ncharMaxType);
      }
      DataTypeInfo2 bitType = new DataTypeInfo2();
      bitType.TypeName = "bit";
      bitType.DataType = 3;
      bitType.ColumnSize = 1;
      bitType.CreateFormat = "bit";
      bitType.CreateParams = null;
      bitType.LocalTypeName = "BIT";
      bitType.IsFixedSize = true;
      bitType.IsFixedPrecisionScale = true;
      bitType.DefaultPrecision = null;
      bitType.DefaultScale = null;
      bitType.Aliases = new string[]
      {
        "bit"
      };
      typeMap.Add(bitType);
      // Above version 8, binary data gets four entries, all with code 1: bounded binary, unbounded
      // varbinary under the BINARY local name, and bounded and unbounded varbinary under
      // VARBINARY.
      if (majorVersion > 8)
      {
        DataTypeInfo2 binaryType = new DataTypeInfo2();
        binaryType.TypeName = "binary";
        binaryType.DataType = 1;
        binaryType.ColumnSize = 8000;
        binaryType.CreateFormat = "binary({0})";
        binaryType.CreateParams = "length";
        binaryType.LocalTypeName = "BINARY";
        binaryType.IsFixedSize = false;
        binaryType.IsFixedPrecisionScale = true;
        binaryType.DefaultPrecision = null;
        binaryType.DefaultScale = null;
        typeMap.Add(binaryType);
        DataTypeInfo2 binaryMaxType = new DataTypeInfo2();
        binaryMaxType.TypeName = "varbinary";
        binaryMaxType.DataType = 1;
        binaryMaxType.ColumnSize = 2147483647;
        binaryMaxType.CreateFormat = "varbinary";
        binaryMaxType.CreateParams = "max length";
        binaryMaxType.LocalTypeName = "BINARY";
        binaryMaxType.IsFixedSize = true;
        binaryMaxType.IsFixedPrecisionScale = true;
        binaryMaxType.DefaultPrecision = null;
        binaryMaxType.DefaultScale = null;
        typeMap.Add(binaryMaxType);
        DataTypeInfo2 varbinaryType = new DataTypeInfo2();
        varbinaryType.TypeName = "varbinary";
        varbinaryType.DataType = 1;
        varbinaryType.ColumnSize = 4000;
        varbinaryType.CreateFormat = "varbinary({0})";
        varbinaryType.CreateParams = "length";
        varbinaryType.LocalTypeName = "VARBINARY";
        varbinaryType.IsFixedSize = false;
        varbinaryType.IsFixedPrecisionScale = true;
        varbinaryType.DefaultPrecision = null;
        varbinaryType.DefaultScale = null;
        varbinaryType.Aliases = new string[]
        {
          "image",
          "varbinary"
        };
        typeMap.Add(varbinaryType);
        DataTypeInfo2 varbinaryMaxType = new DataTypeInfo2();
        varbinaryMaxType.TypeName = "varbinary";
        varbinaryMaxType.DataType = 1;
        varbinaryMaxType.ColumnSize = 2147483647;
        varbinaryMaxType.CreateFormat = "varbinary";
        varbinaryMaxType.CreateParams = "max length";
        varbinaryMaxType.LocalTypeName = "VARBINARY";
        varbinaryMaxType.IsFixedSize = true;
        varbinaryMaxType.IsFixedPrecisionScale = true;
        varbinaryMaxType.DefaultPrecision = null;
        varbinaryMaxType.DefaultScale = null;
        varbinaryMaxType.Aliases = new string[]
        {
          "image",
          "varbinary"
        };
        typeMap.Add(varbinaryMaxType);
      }
      else
      {
        // For version 8 and below, both the BINARY and VARBINARY local names map to image, with no
        // length parameter and the int.MaxValue size.
        DataTypeInfo2 imageBinaryType = new DataTypeInfo2();
        imageBinaryType.TypeName = "image";
        imageBinaryType.DataType = 1;
        imageBinaryType.ColumnSize = 2147483647;
        imageBinaryType.CreateFormat = "image";
        imageBinaryType.CreateParams = null;
        imageBinaryType.LocalTypeName = "BINARY";
        imageBinaryType.IsFixedSize = true;
        imageBinaryType.IsFixedPrecisionScale = true;
        imageBinaryType.DefaultPrecision = null;
        imageBinaryType.DefaultScale = null;
        imageBinaryType.Aliases = new string[]
        {
          "image",
          "binary"
        };
        typeMap.Add(imageBinaryType);
        DataTypeInfo2 imageVarbinaryType = new DataTypeInfo2();
        imageVarbinaryType.TypeName = "image";
        imageVarbinaryType.DataType = 1;
        imageVarbinaryType.ColumnSize = 2147483647;
        imageVarbinaryType.CreateFormat = "image";
        imageVarbinaryType.CreateParams = null;
        imageVarbinaryType.LocalTypeName = "VARBINARY";
        imageVarbinaryType.IsFixedSize = true;
        imageVarbinaryType.IsFixedPrecisionScale = true;
        imageVarbinaryType.DefaultPrecision = null;
        imageVarbinaryType.DefaultScale = null;
        imageVarbinaryType.Aliases = new string[]
        {
          "image",
          "varbinary"
        };
        typeMap.Add(imageVarbinaryType);
      }
      DataTypeInfo2 bigintType = new DataTypeInfo2();
      bigintType.TypeName = "bigint";
      bigintType.DataType = 12;
      bigintType.ColumnSize = 19;
      bigintType.CreateFormat = "bigint";
      bigintType.CreateParams = null;
      bigintType.LocalTypeName = "BIGINT";
      bigintType.IsFixedSize = true;
      bigintType.IsFixedPrecisionScale = true;
      bigintType.DefaultPrecision = null;
      bigintType.DefaultScale = null;
      bigintType.Aliases = new string[]
      {
        "bigint"
      };
      typeMap.Add(bigintType);
      DataTypeInfo2 intType = new DataTypeInfo2();
      intType.TypeName = "int";
      intType.DataType = 11;
      intType.ColumnSize = 10;
      intType.CreateFormat = "int";
      intType.CreateParams = null;
      intType.LocalTypeName = "INTEGER";
      intType.IsFixedSize = true;
      intType.IsFixedPrecisionScale = true;
      intType.DefaultPrecision = null;
      intType.DefaultScale = null;
      intType.Aliases = new string[]
      {
        "int"
      };
      typeMap.Add(intType);
      DataTypeInfo2 smallintType = new DataTypeInfo2();
      smallintType.TypeName = "smallint";
      smallintType.DataType = 10;
      smallintType.ColumnSize = 5;
      smallintType.CreateFormat = "smallint";
      smallintType.CreateParams = null;
      smallintType.LocalTypeName = "SMALLINT";
      smallintType.IsFixedSize = true;
      smallintType.IsFixedPrecisionScale = true;
      smallintType.DefaultPrecision = null;
      smallintType.DefaultScale = null;
      smallintType.Aliases = new string[]
      {
        "smallint"
      };
      typeMap.Add(smallintType);
      // The two float entries share the SQL Server name "float" and differ by precision: 24 with
      // code 15 (FLOAT) and 53 with code 8 (DOUBLE). The precision fills the "float({0})"
      // placeholder.
      DataTypeInfo2 floatType = new DataTypeInfo2();
      floatType.TypeName = "float";
      floatType.DataType = 15;
      floatType.ColumnSize = 24;
      floatType.CreateFormat = "float({0})";
      floatType.CreateParams = "precision";
      floatType.LocalTypeName = "FLOAT";
      floatType.IsFixedSize = true;
      floatType.IsFixedPrecisionScale = true;
      floatType.DefaultPrecision = null;
      floatType.DefaultScale = null;
      floatType.Aliases = new string[]
      {
        "float"
      };
      typeMap.Add(floatType);
      DataTypeInfo2 doubleType = new DataTypeInfo2();
      doubleType.TypeName = "float";
      doubleType.DataType = 8;
      doubleType.ColumnSize = 53;
      doubleType.CreateFormat = "float({0})";
      doubleType.CreateParams = "precision";
      doubleType.LocalTypeName = "DOUBLE";
      doubleType.IsFixedSize = true;
      doubleType.IsFixedPrecisionScale = true;
      doubleType.DefaultPrecision = null;
      doubleType.DefaultScale = null;
      doubleType.Aliases = new string[]
      {
        "double"
      };
      typeMap.Add(doubleType);
      // This is the only entry with default precision and scale, 38 and 0, for filling
      // "decimal({0},{1})" when none are given. money and numeric are aliased onto it.
      DataTypeInfo2 decimalType = new DataTypeInfo2();
      decimalType.TypeName = "decimal";
      decimalType.DataType = 7;
      decimalType.ColumnSize = 38;
      decimalType.CreateFormat = "decimal({0},{1})";
      decimalType.CreateParams = "precision, scale";
      decimalType.LocalTypeName = "DECIMAL";
      decimalType.IsFixedSize = true;
      decimalType.IsFixedPrecisionScale = false;
      decimalType.DefaultPrecision = "38";
      decimalType.DefaultScale = "0";
      decimalType.Aliases = new string[]
      {
        "decimal",
        "money",
        "numeric"
      };
      typeMap.Add(decimalType);
      if (majorVersion > 8)
      {
        // Native date has no parameters, while time takes a scale up to 7 through "time({0})".
        DataTypeInfo2 dateType = new DataTypeInfo2();
        dateType.TypeName = "date";
        dateType.DataType = 5;
        dateType.ColumnSize = 3;
        dateType.CreateFormat = "date";
        dateType.CreateParams = null;
        dateType.LocalTypeName = "DATE";
        dateType.IsFixedSize = true;
        dateType.IsFixedPrecisionScale = true;
        dateType.DefaultPrecision = null;
        dateType.DefaultScale = null;
        dateType.Aliases = new string[]
        {
          "date"
        };
        typeMap.Add(dateType);
        DataTypeInfo2 timeType = new DataTypeInfo2();
        timeType.TypeName = "time";
        timeType.DataType = 17;
        timeType.ColumnSize = 7;
        timeType.CreateFormat = "time({0})";
        timeType.CreateParams = "scale";
        timeType.LocalTypeName = "TIME";
        timeType.IsFixedSize = true;
        timeType.IsFixedPrecisionScale = false;
        timeType.DefaultPrecision = null;
        timeType.DefaultScale = null;
        timeType.Aliases = new string[]
        {
          "time"
        };
        typeMap.Add(timeType);
      }
      else
      {
        // On older versions, date and time columns are created as datetime2 with a scale but keep
        // their own codes, 5 and 17, and local names.
        DataTypeInfo2 dateAsDatetime2Type = new DataTypeInfo2();
        dateAsDatetime2Type.TypeName = "datetime2";
        dateAsDatetime2Type.DataType = 5;
        dateAsDatetime2Type.ColumnSize = 7;
        dateAsDatetime2Type.CreateFormat = "datetime2({0})";
        dateAsDatetime2Type.CreateParams = "scale";
        dateAsDatetime2Type.LocalTypeName = "DATE";
        dateAsDatetime2Type.IsFixedSize = true;
        dateAsDatetime2Type.IsFixedPrecisionScale = false;
        dateAsDatetime2Type.DefaultPrecision = null;
        dateAsDatetime2Type.DefaultScale = null;
        dateAsDatetime2Type.Aliases = new string[]
        {
          "date"
        };
        typeMap.Add(dateAsDatetime2Type);
        DataTypeInfo2 timeAsDatetime2Type = new DataTypeInfo2();
        timeAsDatetime2Type.TypeName = "datetime2";
        timeAsDatetime2Type.DataType = 17;
        timeAsDatetime2Type.ColumnSize = 7;
        timeAsDatetime2Type.CreateFormat = "datetime2({0})";
        timeAsDatetime2Type.CreateParams = "scale";
        timeAsDatetime2Type.LocalTypeName = "TIME";
        timeAsDatetime2Type.IsFixedSize = true;
        timeAsDatetime2Type.IsFixedPrecisionScale = false;
        timeAsDatetime2Type.DefaultPrecision = null;
        timeAsDatetime2Type.DefaultScale = null;
        timeAsDatetime2Type.Aliases = new string[]
        {
          "time"
        };
        typeMap.Add(timeAsDatetime2Type);
      }
      // The single timestamp entry, code 6, also covers datetime and smalldatetime through its
      // aliases. MapSqlServerType returns 6 for the same names.
      DataTypeInfo2 timestampType = new DataTypeInfo2();
      timestampType.TypeName = "datetime2";
      timestampType.DataType = 6;
      timestampType.ColumnSize = 7;
      timestampType.CreateFormat = "datetime2({0})";
      timestampType.CreateParams = "scale";
      timestampType.LocalTypeName = "TIMESTAMP";
      timestampType.IsFixedSize = true;
      timestampType.IsFixedPrecisionScale = false;
      timestampType.DefaultPrecision = null;
      timestampType.DefaultScale = null;
      timestampType.Aliases = new string[]
      {
        "datetime",
        "datetime2",
        "smalldatetime"
      };
      typeMap.Add(timestampType);
      // The scale 7 is fixed into both TypeName and CreateFormat, so no parameter is taken, and no
      // local name is given.
      DataTypeInfo2 datetimeoffsetType = new DataTypeInfo2();
      datetimeoffsetType.TypeName = "datetimeoffset(7)";
      datetimeoffsetType.DataType = -99;
      datetimeoffsetType.ColumnSize = 7;
      datetimeoffsetType.CreateFormat = "datetimeoffset(7)";
      datetimeoffsetType.CreateParams = null;
      datetimeoffsetType.LocalTypeName = null;
      datetimeoffsetType.IsFixedSize = true;
      datetimeoffsetType.IsFixedPrecisionScale = true;
      datetimeoffsetType.DefaultPrecision = null;
      datetimeoffsetType.DefaultScale = null;
      datetimeoffsetType.Aliases = new string[]
      {
        "datetimeoffset"
      };
      typeMap.Add(datetimeoffsetType);
      // The uniqueidentifier entry has code 9, the code that ReadMetaInfos labels "UUID".
      DataTypeInfo2 uuidType = new DataTypeInfo2();
      uuidType.TypeName = "uniqueidentifier";
      uuidType.DataType = 9;
      uuidType.ColumnSize = 16;
      uuidType.CreateFormat = "uniqueidentifier";
      uuidType.CreateParams = null;
      uuidType.LocalTypeName = "UUID";
      uuidType.IsFixedSize = false;
      uuidType.IsFixedPrecisionScale = false;
      uuidType.DefaultPrecision = null;
      uuidType.DefaultScale = null;
      uuidType.Aliases = new string[]
      {
        "uniqueidentifier"
      };
      typeMap.Add(uuidType);

      return typeMap;
    }

    /// <summary>
    /// Builds one SpParameterInfo from the current row of a parameter reader. Names come from the
    /// reader with fallbacks, and the type code comes from MapTypeNameToCode.
    /// </summary>
    protected internal override SpParameterInfo CreateProcedureParameterInfo(TableReader reader, string catalog, string schema, string procedure)
    {
      // specific_name is preferred, and PROCEDURE_NAME is used only when it is null or empty.
      string procedureName = reader.GetString("specific_name");
      if (StringUtil.IsNullOrEmpty(procedureName))
      {
        procedureName = reader.GetString("PROCEDURE_NAME");
      }
      string schemaName = reader.GetString("specific_schema", schema);
      string parameterName = reader.GetString("parameter_name");
      // A leading "@" is dropped from the stored name and added back in the full name. For
      // example, "@id" becomes "id".
      parameterName = (parameterName.StartsWith("@") ? parameterName.Substring(1) : parameterName);
      int dataType = this.MapTypeNameToCode(reader.GetString("data_type"));
      // The nested defaults fall back from datetime_precision to numeric_precision to
      // character_maximum_length, and finally to 2000 when none is present.
      int length = reader.GetInt("datetime_precision", reader.GetInt("numeric_precision", reader.GetInt("character_maximum_length", 2000)));
      // Code 3 is what MapSqlServerType returns for bit, so bit parameters always get length 1.
      if (dataType == 3)
      {
        length = 1;
      }
      int direction = this.ParseParameterMode(reader.GetString("parameter_mode"));
      // The full name is bracketed in four parts; for example catalog "db", schema "dbo",
      // procedure "p" and parameter "id" give "[db].[dbo].[p].[@id]".
      return new SpParameterInfo(reader.GetInt("ordinal_position"), StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", new string[]
      {
        catalog,
        schemaName,
        procedureName,
        parameterName
      }), catalog, schemaName, procedureName, parameterName, direction, dataType, length, ColumnSizing.GetColumnSize(dataType, length), reader.GetInt("numeric_scale"), false, false, RealDbDataAccess.GetTypeNameForCode(dataType), null, null);
    }


    /// <summary>
    /// A name that StringUtil.Matches accepts against "BINARY" is looked up as VARBINARY. Every
    /// other name, and all the size arguments, go to the base lookup unchanged.
    /// </summary>
    public override DataTypeInfo2 FindDataType(string typeName, int length, int precision, int scale, bool strict)
    {
      string text = typeName;
      if (StringUtil.Matches(typeName, "BINARY"))
      {
        text = "VARBINARY";
      }
      return base.FindDataType(text, length, precision, scale, strict);
    }

    /// <summary>
    /// Produces one MetaInfo per result field, reading row i of the reader's schema table for field
    /// i. The parsed statement is consulted for the source table when possible.
    /// </summary>
    protected internal override ItemList2<MetaInfo> ReadMetaInfos(IDataReader dataReader, SqlStatement sqlStatement)
    {
      DataTable schemaTable = dataReader.GetSchemaTable();
      int fieldCount = dataReader.FieldCount;
      ItemList2<MetaInfo> metaInfos = new ItemList2<MetaInfo>();
      for (int i = 0; i < fieldCount; i++)
      {
        int ordinal = i;
        string catalog = null;
        DataRow dataRow = schemaTable.Rows[ordinal];
        // BaseCatalogName is read inside a try so that a schema table without that column leaves
        // the catalog null instead of failing.
        try
        {
          catalog = (dataRow["BaseCatalogName"] as string);
        }
        catch (Exception)
        {
        }
        string schema = dataRow["BaseSchemaName"] as string;
        string tableName = null;
        string tableAlias = null;
        // The statement's resolved table is used only when its column count equals the field
        // count, so that column i of the statement lines up with field i of the reader.
        if (sqlStatement != null && sqlStatement.GetColumns() != null && sqlStatement.GetColumns().Size() == fieldCount)
        {
          SqlTable sqlTable = RealDbDataAccess.GetResolvedColumnTable(sqlStatement, i);
          if (sqlTable != null)
          {
            tableName = sqlTable.GetName();
            tableAlias = sqlTable.GetAlias();
          }
        }
        // Falls back to BaseTableName, then to TableName if reading the first column throws. The
        // alias is set equal to whatever name was found, which may be null.
        if (tableName == null)
        {
          try
          {
            tableName = (dataRow["BaseTableName"] as string);
          }
          catch
          {
            try
            {
              tableName = (dataRow["TableName"] as string);
            }
            catch
            {
            }
          }
          tableAlias = tableName;
        }
        string columnName = dataRow["ColumnName"] as string;
        bool isKey = false;
        // IsKey and the other optional schema columns are read only when present, and each has a
        // default if the column is absent or its value cannot be converted.
        isKey = ((schemaTable.Columns.IndexOf("IsKey") > -1) ? RealDbDataAccess.ToBooleanOrDefault(dataRow["IsKey"], false) : false);
        // The type code starts at 16. When DataType is DBNull, the code comes from DataTypeName
        // through MapTypeNameToCode, or stays 16 if that is also DBNull. When DataType has a
        // value, the code is parsed from the CompactDataType string, with 16 as the parse default.
        int dataType = 16;
        if (System.DBNull.Value.Equals(dataRow["DataType"]))
        {
          if (System.DBNull.Value.Equals(dataRow["DataTypeName"]))
          {
            dataType = 16;
          }
          else
          {
            dataType = this.MapTypeNameToCode((string)dataRow["DataTypeName"]);
          }
        }
        else
        {
          dataType = StringUtil.ParseInt((string)dataRow["CompactDataType"], 16);
        }
        string typeName = TypeNames.GetName(dataType);
        // Code 9 gets the name "UUID" instead of the one from TypeNames.
        if (dataType == 9)
        {
          typeName = "UUID";
        }
        // Properties are a flat list of alternating keys and values, here the single pair
        // SystemDataType and the type name.
        ItemList2<string> properties = new ItemList2<string>();
        properties.Add("SystemDataType");
        properties.Add(typeName);
        // Ordinal falls back to the loop index, and size, precision and scale fall back to 0.
        // IsNullable defaults to the opposite of isKey, so a key column with no nullability
        // information is reported as not nullable.
        metaInfos.Add(new MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > -1 ? RealDbDataAccess.ToInt32OrDefault(dataRow["Ordinal"], ordinal) : ordinal, catalog, schema, tableName, tableAlias, columnName, columnName, dataType, 0, (schemaTable.Columns.IndexOf("ColumnSize") > -1) ? RealDbDataAccess.ToInt32OrDefault(dataRow["ColumnSize"], 0) : 0, (schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? RealDbDataAccess.ToInt32OrDefault(dataRow["NumericPrecision"], 0) : 0, (schemaTable.Columns.IndexOf("NumericScale") > -1) ? RealDbDataAccess.ToInt32OrDefault(dataRow["NumericScale"], 0) : 0, false, false, false, (schemaTable.Columns.IndexOf("IsNullable") > -1) ? RealDbDataAccess.ToBooleanOrDefault(dataRow["IsNullable"], !isKey) : (!isKey), (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? RealDbDataAccess.ToBooleanOrDefault(dataRow["IsReadOnly"], false) : false, isKey, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? RealDbDataAccess.ToBooleanOrDefault(dataRow["IsAutoIncrement"], false) : false, null, null, properties));
      }
      return metaInfos;
    }

    /// <summary>
    /// Builds a ColumnInfo from one row of a system column reader. Catalog, schema and table come
    /// from the row, with the caller's values as defaults, and the flags come from the row's Is*
    /// columns.
    /// </summary>
    protected internal override ColumnInfo CreateColumnInfoFromSys(TableReader reader, string catalog, string schema, string table, ItemList2<string> keyColumns, ItemList2<string> extraColumns)
    {
      string catalogName = reader.GetString("CatalogName", catalog);
      string schemaName = reader.GetString("SchemaName", schema);
      string tableName = reader.GetString("TableName", table);
      string columnName = reader.GetString("ColumnName");
      // A missing DataType gives -99, the same code the type map uses for datetimeoffset, and a
      // missing Length gives 2000.
      int dataType = reader.GetInt("DataType", -99);
      int length = reader.GetInt("Length", 2000);
      string value = this.GetIsSearchable(reader.GetInt("DataType", -99), "");
      // Properties alternate key and value: SystemDataType, isSearchable and IsPseudoColumn first,
      // then each extra column's name followed by its value in this row.
      ItemList2<string> properties = new ItemList2<string>();
      properties.Add("SystemDataType");
      string item = reader.GetString("DataTypeName");
      properties.Add(item);
      properties.Add("isSearchable");
      properties.Add(value);
      properties.Add("IsPseudoColumn");
      properties.Add(reader.GetString("IsPseudoColumn"));
      if (extraColumns != null && extraColumns.GetCount() > 0)
      {
        for (int i = 0; i < extraColumns.GetCount(); i++)
        {
          properties.Add(extraColumns.GetAt(i));
          properties.Add(reader.GetString(extraColumns.GetAt(i)));
        }
      }
      // A column is a key if the row says so or if its name is in keyColumns. IsNullable is parsed
      // from a string with true as the default, so a missing or unparsable value counts as
      // nullable.
      return new ColumnInfo(reader.GetInt("Ordinal"), catalogName, schemaName, tableName, columnName, dataType, 0, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"), StringUtil.ParseBool(reader.GetString("IsNullable"), true), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey") || (keyColumns != null && keyColumns.Contains(columnName)), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), (string)null, properties);
    }

    protected internal override int MapTypeNameToCode(string typeName)
    {
      return this.MapSqlServerType(typeName);
    }

    /// <summary>
    /// Builds plain SQL through the dialect's builder unless the SELECT uses both limit and offset.
    /// In that case it builds a ROW_NUMBER paging query by hand, because the result is a wrapped
    /// query rather than the statement itself.
    /// </summary>
    private string BuildSql(SqlParser print, RebuildOptions buildOptions, Dialect dialect)
    {
      SqlQueryStatement select = print.GetSelect();
      SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
      builder.SetBuildOptions(buildOptions);
      // Both values must be positive. A limit without an offset, or an offset without a limit,
      // goes to the builder unchanged.
      if (select != null && select.GetLimit() > 0 && select.GetOffset() > 0)
      {
        // The ordering is needed because it becomes the ROW_NUMBER window; without it there is
        // nothing to number the rows by.
        if (select.GetOrderBy().Size() <= 0)
        {
          throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
        }
        // The original offset and limit are kept in locals before the limit expression is
        // replaced, and these locals set the row-number range below.
        int offset = select.GetOffset();
        int limit = select.GetLimit();
        select.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "" + (select.GetLimit() + offset)));
        select.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "" + limit));

        TextBuffer sql = new TextBuffer();
        SqlCollection<SqlColumn> columns = select.GetColumns();
        // The outer list reads each column alias from RowConstrainedResult. The inner list reads
        // the same aliases from InnerQueryResult, and the ORDER BY goes inside OVER, so ROW_NUMBER
        // follows the requested ordering.
        sql.Append("SELECT ").Append(this.BuildColumnList(columns, "RowConstrainedResult", buildOptions)).Append(" FROM (SELECT ROW_NUMBER() OVER (").Append(this.BuildOrderBy(select, buildOptions)).Append(") AS RowNum, ");

        sql.Append(this.BuildColumnList(columns, "InnerQueryResult", buildOptions)).Append(" FROM ");

        // A clone without ORDER BY, limit or offset becomes the innermost query, so every row
        // reaches ROW_NUMBER. The original select keeps its own clauses.
        SqlQueryStatement innerSqlStatement = (SqlQueryStatement)select.Clone();
        innerSqlStatement.SetOrderBy(null);
        innerSqlStatement.SetLimitExpr(null);
        innerSqlStatement.SetOffsetExpr(null);
        sql.Append("(").Append(builder.Build(innerSqlStatement)).Append(") AS InnerQueryResult");

        // Worked example: offset 20 and limit 10 give "RowNum >= 21 AND RowNum < 31", which
        // returns rows 21 to 30, ordered by RowNum.
        sql.Append(") AS RowConstrainedResult WHERE RowNum >= ").Append((object)(offset + 1)).Append(" AND RowNum < ").Append((System.Object)(limit + offset + 1)).Append(" ORDER BY RowNum");

        return sql.ToString();
      }
      return builder.Build(print.GetStatement());
    }

    /// <summary>
    /// Qualifies each column's alias with the given derived-table name and joins them with ", ". An
    /// empty collection gives an empty string.
    /// </summary>
    private string BuildColumnList(SqlCollection<SqlColumn> sqlCollection, string str, RebuildOptions rebuildOptions)
    {
      TextBuffer columnList = new TextBuffer();
      foreach (Object obj in sqlCollection)
      {
        SqlColumn sqlColumn = (SqlColumn)obj;
        if (columnList.GetLength() > 0)
        {
          columnList.Append(", ");
        }
        columnList.Append(rebuildOptions.QuoteIdentifierWithDot(str)).Append(".").Append(rebuildOptions.QuoteIdentifierWithDot(sqlColumn.GetAlias()));
      }
      return columnList.ToString();
    }

    /// <summary>
    /// Uses the resolved column name of each sort spec. For example, a ascending and b descending
    /// give "ORDER BY a ASC ,b DESC ", with the names quoted by the rebuild options and a trailing
    /// space.
    /// </summary>
    private string BuildOrderBy(SqlQueryStatement sqlQueryStatement, RebuildOptions rebuildOptions)
    {
      String result = "ORDER BY ";
      for (int i = 0; i < sqlQueryStatement.GetOrderBy().Size(); i++)
      {
        String concatter = ",";
        SqlOrderSpec sqlOrderSpec = sqlQueryStatement.GetOrderBy().Get(i);
        String str = rebuildOptions.QuoteIdentifierWithDot(sqlOrderSpec.GetResolvedColumnName());
        // Any order other than Asc is written as DESC.
        bool flag = sqlOrderSpec.GetOrder() == SortOrder.Asc;
        if (i == 0)
        {
          concatter = "";
        }
        result = (result + concatter + str + (flag ? " ASC " : " DESC "));
      }
      return result;
    }

    /// <summary>
    /// Reports whether sys.change_tracking_tables has a row for the table. innerCount stays -1
    /// unless a row is read, and any error also leaves it at -1, which gives false.
    /// </summary>
    private bool IsChangeTrackingEnabled(SqlTable sqlTable)
    {
      IResultSet iResultSet = null;
      IDataStatement queryStatement = null;
      int innerCount = -1;
      try
      {
        TextBuffer query = new TextBuffer("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
        string fullName = sqlTable.GetFullName();
        // Single quotes in the full name are doubled so the name stays inside the OBJECT_ID string
        // literal; for example O'Hara becomes O''Hara.
        query.Append(fullName == null ? null : fullName.Replace("'", "''")).Append("')");
        SqlPassThroughStatement sqlPassThroughStatement = new SqlPassThroughStatement(null);
        sqlPassThroughStatement.SetSqlText(query.ToString());
        SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
        sqlBuilder.SetStatement(sqlPassThroughStatement);

        // The query is executed with an empty parameter collection because the table name is
        // already in the text.
        queryStatement = this.CreateStatement(new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1));
        iResultSet = this.ExecuteQuery(queryStatement, new QueryParameterCollection(), 0);
        if (iResultSet.Next())
        {
          innerCount = (int)iResultSet.GetValue(0, 11);
        }
      }
      catch (Exception e)
      {
        // Errors are logged at level 5 and not rethrown, so the caller sees them only as a false
        // result.
        this.LogMessage(StringUtil.GetExceptionMessage(e), 5);
      }
      finally
      {
        // Each close runs in its own try so that a failing close neither hides the result nor
        // skips the other close.
        if (iResultSet != null)
        {
          try
          {
            iResultSet.Close();
          }
          catch (Exception)
          {
          }
        }
        if (queryStatement != null)
        {
          try
          {
            queryStatement.Close();
          }
          catch (Exception)
          {
          }
        }
      }
      return innerCount != -1;
    }



    /// <summary>
    /// Asks the CDC help procedure about the table and returns true if it returns at least one row.
    /// Any error is logged and gives false.
    /// </summary>
    private bool IsChangeDataCaptureEnabled(SqlTable sqlTable)
    {
      IResultSet iResultSet = null;
      IDataStatement queryStatement = null;
      try
      {
        string schema = sqlTable.GetSchema();
        string name = sqlTable.GetName();
        EvdeFen.Sql.TableInfo[] tables = this.GetTables(sqlTable.GetCatalog(), schema, name, new string[]
        {
          "table"
        });
        // The schema and name from GetTables replace the caller's only when exactly one table
        // matches. Otherwise the names from sqlTable are passed as they are.
        if (tables != null && tables.Length == 1)
        {
          schema = tables[0].GetSchemaName();
          name = tables[0].GetTableName();
        }
        SqlPassThroughStatement sqlPassThroughStatement = new SqlPassThroughStatement(null);
        // The statement text is the procedure name alone; the schema and table go in as the named
        // parameters @source_schema and @source_name.
        sqlPassThroughStatement.SetSqlText("sys.sp_cdc_help_change_data_capture");
        QueryParameterCollection queryParameters = new QueryParameterCollection();
        queryParameters.Add(new QueryParameter("@source_schema", schema));
        queryParameters.Add(new QueryParameter("@source_name", name));
        SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
        sqlBuilder.SetStatement(sqlPassThroughStatement);
        queryStatement = this.CreateStatement(new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 4));
        iResultSet = this.ExecuteQuery(queryStatement, queryParameters, 0);
        if (iResultSet.Next())
        {
          // Returning from inside the try still runs the finally block, so the reader and the
          // statement are closed on this path too.
          return true;
        }
      }
      catch (Exception e)
      {
        this.LogMessage(StringUtil.GetExceptionMessage(e), 5);
      }
      finally
      {
        if (iResultSet != null)
        {
          try
          {
            iResultSet.Close();
          }
          catch (Exception)
          {
          }
        }
        if (queryStatement != null)
        {
          try
          {
            queryStatement.Close();
          }
          catch (Exception)
          {
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Compares the name case-insensitively against fixed groups in order and returns the first
    /// match. Any name not listed, such as nvarchar, varchar or xml, falls through to 16, the code
    /// of the nvarchar entries.
    /// </summary>
    protected internal int MapSqlServerType(string typeName)
    {
      if (StringUtil.EqualsIgnoreCase(typeName, "bit"))
      {
        return 3;
      }
      // datetimeoffset, datetime2, datetime and smalldatetime all return 6, the code of the
      // timestamp entry in CreateTypeMap.
      if (StringUtil.EqualsIgnoreCase(typeName, "datetimeoffset") || StringUtil.EqualsIgnoreCase(typeName, "datetime2") || StringUtil.EqualsIgnoreCase(typeName, "datetime") || StringUtil.EqualsIgnoreCase(typeName, "smalldatetime"))
      {
        return 6;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "date"))
      {
        return 5;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "time"))
      {
        return 17;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "decimal") || StringUtil.EqualsIgnoreCase(typeName, "money") || StringUtil.EqualsIgnoreCase(typeName, "smallmoney") || StringUtil.EqualsIgnoreCase(typeName, "numeric"))
      {
        return 7;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "varbinary") || StringUtil.EqualsIgnoreCase(typeName, "image"))
      {
        return 1;
      }
      // binary, hierarchyid, geography and timestamp also return code 1, like varbinary and image,
      // so all of them are treated as binary data.
      if (StringUtil.EqualsIgnoreCase(typeName, "binary") || StringUtil.EqualsIgnoreCase(typeName, "hierarchyid") || StringUtil.EqualsIgnoreCase(typeName, "geography") || StringUtil.EqualsIgnoreCase(typeName, "timestamp"))
      {
        return 1;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "bigint"))
      {
        return 12;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "int"))
      {
        return 11;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "smallint"))
      {
        return 10;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "tinyint"))
      {
        return 2;
      }
      // real and float return 15 and 8, matching the two float entries of precision 24 and 53 in
      // CreateTypeMap.
      if (StringUtil.EqualsIgnoreCase(typeName, "real"))
      {
        return 15;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "float"))
      {
        return 8;
      }
      if (StringUtil.EqualsIgnoreCase(typeName, "uniqueidentifier"))
      {
        return 9;
      }
      // char and nchar return 23, the code of the nchar entry, while their variable-length
      // counterparts fall through to 16.
      if (StringUtil.EqualsIgnoreCase(typeName, "char") || StringUtil.EqualsIgnoreCase(typeName, "nchar"))
      {
        return 23;
      }
      return 16;
    }
  }

}
