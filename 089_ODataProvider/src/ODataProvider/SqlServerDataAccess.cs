/*
 * Adapts the shared driver data access layer to SQL Server. It rewrites rename statements as
 * sp_rename calls and paged SELECTs as ROW_NUMBER() queries, and builds every other statement
 * through the SQL builder. It maps SQL Server type names to integer type codes and back, and reads
 * column and parameter metadata into the shared MetaInfo, ColumnInfo and SpParameterInfo shapes.
 * It converts values read from the server and drops tables, optionally behind an IF EXISTS guard.
 * For replication, VerifyChangeCapture probes a table and records whether Change Data Capture or
 * Change Tracking is on, and GetReplicationStrategy then builds and caches the matching strategy.
 */
using System;
using System.Data;
using System.Text;
using EvdeFen.Sql;
namespace ODataProvider
{
	internal class SqlServerDataAccess : DriverDataAccess
	{
		/// <summary>
		/// Lower bound for date values, assigned once in the static constructor and checked by
		/// ConvertOutputValue.
		/// </summary>
		private static DateTime MinDateTime;
		/// <summary>
		/// Built on the first GetReplicationStrategy call and then reused. Later calls return the
		/// same instance whatever arguments they pass.
		/// </summary>
		private CdcProviderBase replicationStrategy;
		/// <summary>
		/// Starts true, so Change Data Capture is assumed until VerifyChangeCapture finds only
		/// Change Tracking enabled on a table.
		/// </summary>
		private bool useChangeDataCapture = true;
		/// <summary>
		/// Takes the base capabilities and overrides the catalog property names, mode, and schema
		/// and catalog support. The result is stored in the inherited capabilities field as well as
		/// returned.
		/// </summary>
		public override ConnectionOptions GetCapabilities()
		{
			capabilities = base.GetCapabilities();
			capabilities.CatalogPropertyNames = new string[]
			{
				"database",
				"data source",
				"initial catalog",
				"server"
			};
			capabilities.Mode = ConnectionOptions.DefaultMode;
			capabilities.SupportsSchemas = true;
			capabilities.SupportsCatalogs = true;
			return capabilities;
		}
		public override string GetDataAccessName()
		{
			return "CDataSQLServerDataAccess";
		}
		/// <summary>
		/// The choice is made once. The first call picks CDC or tracking from useChangeDataCapture,
		/// and batched or plain from the batched flag; includeDeletes and includeUpdates reach only
		/// the batch strategies. VerifyChangeCapture must run before this first call for a
		/// tracking-only table to get a tracking strategy, because it is the only code that clears
		/// the flag.
		/// </summary>
		public override CdcProviderBase GetReplicationStrategy(bool batched, bool includeDeletes, bool includeUpdates)
		{
			// Only a cache miss builds a strategy, so a strategy chosen before VerifyChangeCapture
			// ran stays in use afterwards.
			if (replicationStrategy == null)
			{
				if (useChangeDataCapture)
				{
					if (batched)
					{
						replicationStrategy = new CdcBatchStrategy(this, includeDeletes, includeUpdates);
					}
					else
					{
						replicationStrategy = new CdcStrategy(this);
					}
				}
				else
				{
					if (batched)
					{
						replicationStrategy = new TrackingBatchStrategy(this, includeDeletes, includeUpdates);
					}
					else
					{
						replicationStrategy = new TrackingStrategy(this);
					}
				}
			}
			return replicationStrategy;
		}
		/// <summary>
		/// Two ALTER TABLE actions, table rename and column rename, are turned directly into
		/// sp_rename text. Every other statement, including a null one, is parsed, handed to
		/// sqlModifier when one is set, and rebuilt by BuildSql with the SqlDialect2 dialect.
		/// </summary>
		public override string RewriteStatement(EvdeFen.Sql.SqlStatement statement)
		{
			EvdeFen.Sql.SqlStatement sqlStatement = statement;
			if (sqlStatement != null && sqlStatement is SqlAlterTableStatement)
			{
				SqlAlterTableStatement alterTableStatement = (SqlAlterTableStatement)sqlStatement;
				// Renaming table Old to New gives EXEC sp_rename N'<qualified Old>', N'New'. The
				// new name is normalized and quote-escaped but not qualified, because sp_rename
				// takes only the bare new name.
				if (alterTableStatement.GetAlterTableAction() is ReNameTableAction)
				{
					ReNameTableAction renameTableAction = (ReNameTableAction)alterTableStatement.GetAlterTableAction();
					return StringUtil.Format("EXEC sp_rename N'{0}', N'{1}'", new string[]
					{
						EscapeSingleQuotes(GetQualifiedTableName(alterTableStatement.GetTable())),
						EscapeSingleQuotes(NormalizeIdentifier(renameTableAction.GetNameToTable().GetName()))
					});
				}
				if (alterTableStatement.GetAlterTableAction() is ReNameColumnAction)
				{
					ReNameColumnAction renameColumnAction = (ReNameColumnAction)alterTableStatement.GetAlterTableAction();
					// The source column is addressed as qualified table name, a dot, and the
					// quoted, encoded column name. The whole path is escaped once for the N'...'
					// literal, and the trailing 'COLUMN' argument tells sp_rename that the target
					// is a column.
					string columnPath = EscapeSingleQuotes(GetQualifiedTableName(alterTableStatement.GetTable()) + "." + SqlBuilderHelper.QuoteIdentifierWithDot(EncodeColumnName(renameColumnAction.GetSrcColumn().GetColumnName())));
					return StringUtil.Format("EXEC sp_rename N'{0}', N'{1}', 'COLUMN'", new string[]
					{
						columnPath,
						EscapeSingleQuotes(NormalizeIdentifier(renameColumnAction.GetNameToColumn().GetColumnName()))
					});
				}
			}
			// Reached by any statement that is not one of the two renames handled above.
			SqlParser sqlParser = new SqlParser(statement);
			if (sqlModifier != null)
			{
				sqlModifier.Modify(sqlParser);
			}
			return BuildSql(sqlParser, SqlBuilderHelper, new SqlDialect2());
		}
		/// <summary>
		/// Doubles every single quote so the text can sit inside a '...' literal: O'Brien becomes
		/// O''Brien. Null and empty input is returned unchanged.
		/// </summary>
		private string EscapeSingleQuotes(string value)
		{
			if (StringUtil.IsNullOrEmpty(value))
			{
				return value;
			}
			SqlStringBuilder builder = new SqlStringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				// The quote is appended here and again on the next line, which produces the
				// doubled quote.
				if (c == '\'')
				{
					builder.Append(c);
				}
				builder.Append(c);
			}
			return builder.ToString();
		}
		/// <summary>
		/// Encodes a column name using square brackets as the identifier delimiters. If the encoder
		/// throws, a warning is logged and the raw name is used instead, so a rename still goes
		/// ahead with the unencoded name.
		/// </summary>
		private string EncodeColumnName(string name)
		{
			try
			{
				return IdentifierEncoder.GetInstance().EncodeIdentifier(name, "[", "]");
			}
			catch (Exception e)
			{
				Log(ChangeCaptureAccess.WarningLevel, "Unable to encode identity '{0}' string. Error: {1}", new object[]
				{
					name,
					e.Message
				});
			}
			return name;
		}
		/// <summary>
		/// CDC is checked first, so a table with both features enabled uses CDC. With neither
		/// enabled a ConnectorException is thrown and the flag stays as it was. Both probes return
		/// false on any query error rather than throwing, so a failed probe also ends here.
		/// </summary>
		public override void VerifyChangeCapture(SqlTable table)
		{
			if (IsChangeDataCaptureEnabled(table))
			{
				useChangeDataCapture = true;
				Log(2, "Verified ChangeDataCapture is enabled for " + table.GetFullName(), new object[0]);
				return;
			}
			if (IsChangeTrackingEnabled(table))
			{
				useChangeDataCapture = false;
				Log(2, "Verified ChangeTracking is enabled for " + table.GetFullName(), new object[0]);
				return;
			}
			throw new ConnectorException("Replicate", "Please enable the SQL Server Change Data Capture or SQL Server Change Tracking When ReplicationType is set to ChangeDataCapture");
		}
		/// <summary>
		/// Ignores all three arguments and always returns the provider name that IsCDataSqlProvider
		/// tests for.
		/// </summary>
		protected internal override ProviderResult ParseObjectName(string name, string catalog, KeyValueMap<string, string> properties)
		{
			return ProviderResult.Create("System.Data.CData.SQL");
		}
		/// <summary>
		/// Builds the list of type mappings between the shared type codes and SQL Server column
		/// types, and adds to the list in order. The codes match those returned by ResolveTypeCode;
		/// 16, for example, is the code for any unlisted type name. Several entries share a
		/// DataType code and differ in MaxLength or IsPreferred, so the order and those two fields
		/// decide which one a lookup picks. Server major versions above 8 get the nvarchar and
		/// varbinary max forms and real date and time types; lower versions get image and datetime2
		/// entries.
		/// </summary>
		protected internal override ObjectList CreateDataTypeMap()
		{
			ObjectList typeMap = new ObjectList();
			int serverVersion = 0;
			try
			{
				// When the version query fails, serverVersion stays 0 and the method builds the
				// map for the version 8 and older branch.
				serverVersion = GetServerVersion().Major;
			}
			catch (Exception e)
			{
				Log(ChangeCaptureAccess.WarningLevel, "[Sql Server] Retrieveing server version is failed. Error:{0}", new object[]
				{
					StringUtil.GetErrorMessage(e)
				});
			}
			TypeMapping varcharType = new TypeMapping();
			varcharType.Name = "nvarchar";
			varcharType.DataType = 16;
			varcharType.MaxLength = 4000;
			varcharType.CreateFormat = "nvarchar({0})";
			varcharType.CreateParams = "length";
			varcharType.SqlTypeName = "VARCHAR";
			varcharType.IsPreferred = false;
			varcharType.IsSearchable = true;
			varcharType.DefaultPrecision = null;
			varcharType.DefaultScale = null;
			varcharType.TypeAliases = new string[]
			{
				"nvarchar",
				"varchar"
			};
			typeMap.Add(varcharType);
			TypeMapping charType = new TypeMapping();
			charType.Name = "nchar";
			charType.DataType = 23;
			charType.MaxLength = 4000;
			charType.CreateFormat = "nchar({0})";
			charType.CreateParams = "length";
			charType.SqlTypeName = "CHAR";
			charType.IsPreferred = false;
			charType.IsSearchable = true;
			charType.DefaultPrecision = null;
			charType.DefaultScale = null;
			charType.TypeAliases = new string[]
			{
				"char",
				"nchar"
			};
			typeMap.Add(charType);
			// Adds the unbounded nvarchar forms, MaxLength int.MaxValue, for both the varchar and
			// char codes. They are marked preferred, and each one accepts all four character
			// aliases.
			if (serverVersion > 8)
			{
				typeMap.Add(new TypeMapping
				{
					Name = "nvarchar",
					DataType = 16,
					MaxLength = 2147483647,
					CreateFormat = "nvarchar",
					CreateParams = "max length",
					SqlTypeName = "VARCHAR",
					IsPreferred = true,
					IsSearchable = true,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"nvarchar",
						"varchar",
						"char",
						"nchar"
					}
				});
				typeMap.Add(new TypeMapping
				{
					Name = "nvarchar",
					SourceDataType = 16,
					DataType = 23,
					MaxLength = 2147483647,
					CreateFormat = "nvarchar",
					CreateParams = "max length",
					SqlTypeName = "CHAR",
					IsPreferred = true,
					IsSearchable = true,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"nvarchar",
						"varchar",
						"char",
						"nchar"
					}
				});
			}
			typeMap.Add(new TypeMapping
			{
				Name = "bit",
				DataType = 3,
				MaxLength = 1,
				CreateFormat = "bit",
				CreateParams = null,
				SqlTypeName = "BIT",
				IsPreferred = true,
				IsSearchable = true,
				DefaultPrecision = null,
				DefaultScale = null,
				TypeAliases = new string[]
				{
					"bit"
				}
			});
			// Version above 8: fixed binary up to 8000 plus varbinary in sized and max forms.
			// Version 8 or older: only image, registered under both the BINARY and VARBINARY SQL
			// names.
			if (serverVersion > 8)
			{
				typeMap.Add(new TypeMapping
				{
					Name = "binary",
					DataType = 1,
					MaxLength = 8000,
					CreateFormat = "binary({0})",
					CreateParams = "length",
					SqlTypeName = "BINARY",
					IsPreferred = false,
					IsSearchable = true,
					DefaultPrecision = null,
					DefaultScale = null
				});
				typeMap.Add(new TypeMapping
				{
					Name = "varbinary",
					DataType = 1,
					MaxLength = 2147483647,
					CreateFormat = "varbinary",
					CreateParams = "max length",
					SqlTypeName = "BINARY",
					IsPreferred = true,
					IsSearchable = true,
					DefaultPrecision = null,
					DefaultScale = null
				});
				typeMap.Add(new TypeMapping
				{
					Name = "varbinary",
					DataType = 1,
					MaxLength = 4000,
					CreateFormat = "varbinary({0})",
					CreateParams = "length",
					SqlTypeName = "VARBINARY",
					IsPreferred = false,
					IsSearchable = true,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"image",
						"varbinary"
					}
				});
				typeMap.Add(new TypeMapping
				{
					Name = "varbinary",
					DataType = 1,
					MaxLength = 2147483647,
					CreateFormat = "varbinary",
					CreateParams = "max length",
					SqlTypeName = "VARBINARY",
					IsPreferred = true,
					IsSearchable = true,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"image",
						"varbinary"
					}
				});
			}
			else
			{
				typeMap.Add(new TypeMapping
				{
					Name = "image",
					DataType = 1,
					MaxLength = 2147483647,
					CreateFormat = "image",
					CreateParams = null,
					SqlTypeName = "BINARY",
					IsPreferred = true,
					IsSearchable = true,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"image",
						"binary"
					}
				});
				typeMap.Add(new TypeMapping
				{
					Name = "image",
					DataType = 1,
					MaxLength = 2147483647,
					CreateFormat = "image",
					CreateParams = null,
					SqlTypeName = "VARBINARY",
					IsPreferred = true,
					IsSearchable = true,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"image",
						"varbinary"
					}
				});
			}
			typeMap.Add(new TypeMapping
			{
				Name = "bigint",
				DataType = 12,
				MaxLength = 19,
				CreateFormat = "bigint",
				CreateParams = null,
				SqlTypeName = "BIGINT",
				IsPreferred = true,
				IsSearchable = true,
				DefaultPrecision = null,
				DefaultScale = null
			});
			typeMap.Add(new TypeMapping
			{
				Name = "int",
				DataType = 11,
				MaxLength = 10,
				CreateFormat = "int",
				CreateParams = null,
				SqlTypeName = "INTEGER",
				IsPreferred = true,
				IsSearchable = true,
				DefaultPrecision = null,
				DefaultScale = null
			});
			typeMap.Add(new TypeMapping
			{
				Name = "smallint",
				DataType = 10,
				MaxLength = 5,
				CreateFormat = "smallint",
				CreateParams = null,
				SqlTypeName = "SMALLINT",
				IsPreferred = true,
				IsSearchable = true,
				DefaultPrecision = null,
				DefaultScale = null
			});
			// A source code of 2, the code ResolveTypeCode gives tinyint, maps here to the
			// separate unsigned tinyint code 1002.
			typeMap.Add(new TypeMapping
			{
				Name = "tinyint",
				SourceDataType = 2,
				DataType = 1002,
				MaxLength = 5,
				CreateFormat = "tinyint",
				CreateParams = null,
				SqlTypeName = "UNSIGNED TINYINT",
				IsPreferred = true,
				IsSearchable = true,
				DefaultPrecision = null,
				DefaultScale = null
			});
			// Both float entries use float(n): precision up to 24 for the FLOAT code and up to 53
			// for the DOUBLE code.
			typeMap.Add(new TypeMapping
			{
				Name = "float",
				DataType = 15,
				MaxLength = 24,
				CreateFormat = "float({0})",
				CreateParams = "precision",
				SqlTypeName = "FLOAT",
				IsPreferred = true,
				IsSearchable = true,
				DefaultPrecision = null,
				DefaultScale = null,
				TypeAliases = new string[]
				{
					"float",
					"real"
				}
			});
			typeMap.Add(new TypeMapping
			{
				Name = "float",
				DataType = 8,
				MaxLength = 53,
				CreateFormat = "float({0})",
				CreateParams = "precision",
				SqlTypeName = "DOUBLE",
				IsPreferred = true,
				IsSearchable = true,
				DefaultPrecision = null,
				DefaultScale = null,
				TypeAliases = new string[]
				{
					"double",
					"float"
				}
			});
			// Decimal defaults to precision 38 and scale 0 when none is given, and money and
			// numeric are accepted as aliases.
			typeMap.Add(new TypeMapping
			{
				Name = "decimal",
				DataType = 7,
				MaxLength = 38,
				CreateFormat = "decimal({0},{1})",
				CreateParams = "precision, scale",
				SqlTypeName = "DECIMAL",
				IsPreferred = true,
				IsSearchable = false,
				DefaultPrecision = "38",
				DefaultScale = "0",
				TypeAliases = new string[]
				{
					"decimal",
					"money",
					"numeric"
				}
			});
			// Version above 8 maps the date and time codes to native date and time columns.
			// Version 8 or older maps both to datetime2 with a scale.
			if (serverVersion > 8)
			{
				typeMap.Add(new TypeMapping
				{
					Name = "date",
					DataType = 5,
					MaxLength = 3,
					CreateFormat = "date",
					CreateParams = null,
					SqlTypeName = "DATE",
					IsPreferred = true,
					IsSearchable = true,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"date"
					}
				});
				typeMap.Add(new TypeMapping
				{
					Name = "time",
					DataType = 17,
					MaxLength = 7,
					CreateFormat = "time({0})",
					CreateParams = "scale",
					SqlTypeName = "TIME",
					IsPreferred = true,
					IsSearchable = false,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"time"
					}
				});
			}
			else
			{
				typeMap.Add(new TypeMapping
				{
					Name = "datetime2",
					DataType = 5,
					MaxLength = 7,
					CreateFormat = "datetime2({0})",
					CreateParams = "scale",
					SqlTypeName = "DATE",
					IsPreferred = true,
					IsSearchable = false,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"date"
					}
				});
				typeMap.Add(new TypeMapping
				{
					Name = "datetime2",
					DataType = 17,
					MaxLength = 7,
					CreateFormat = "datetime2({0})",
					CreateParams = "scale",
					SqlTypeName = "TIME",
					IsPreferred = true,
					IsSearchable = false,
					DefaultPrecision = null,
					DefaultScale = null,
					TypeAliases = new string[]
					{
						"time"
					}
				});
			}
			typeMap.Add(new TypeMapping
			{
				Name = "datetime2",
				DataType = 6,
				MaxLength = 7,
				CreateFormat = "datetime2({0})",
				CreateParams = "scale",
				SqlTypeName = "TIMESTAMP",
				IsPreferred = true,
				IsSearchable = false,
				DefaultPrecision = null,
				DefaultScale = null,
				TypeAliases = new string[]
				{
					"datetime",
					"datetime2",
					"smalldatetime"
				}
			});
			// Datetimeoffset has code -99 and no SQL type name, so it is matched only by its
			// alias.
			typeMap.Add(new TypeMapping
			{
				Name = "datetimeoffset(7)",
				DataType = -99,
				MaxLength = 7,
				CreateFormat = "datetimeoffset(7)",
				CreateParams = null,
				SqlTypeName = null,
				IsPreferred = true,
				IsSearchable = true,
				DefaultPrecision = null,
				DefaultScale = null,
				TypeAliases = new string[]
				{
					"datetimeoffset"
				}
			});
			typeMap.Add(new TypeMapping
			{
				Name = "uniqueidentifier",
				DataType = 9,
				MaxLength = 16,
				CreateFormat = "uniqueidentifier",
				CreateParams = null,
				SqlTypeName = "UUID",
				IsPreferred = false,
				IsSearchable = false,
				DefaultPrecision = null,
				DefaultScale = null,
				TypeAliases = new string[]
				{
					"uniqueidentifier"
				}
			});
			return typeMap;
		}
		protected internal override SpParameterInfo CreateProcedureParameterInfo(RowReader reader, string catalog, string schema, string procedure)
		{
			string procedureName = reader.GetString("specific_name");
			if (StringUtil.IsNullOrEmpty(procedureName))
			{
				procedureName = reader.GetString("PROCEDURE_NAME");
			}
			string schemaName = reader.GetStringOrDefault("specific_schema", schema);
			string parameterName = reader.GetString("parameter_name");
			// The @ is removed here and put back only in the formatted full name, so parameterName
			// holds the bare name.
			parameterName = (parameterName.StartsWith("@") ? parameterName.Substring(1) : parameterName);
			int dataType = GetDataTypeCode(reader.GetString("data_type"));
			// Precision comes from the first column present among datetime_precision,
			// numeric_precision and character_maximum_length, and is 2000 if all three are
			// missing.
			int precision = reader.GetIntOrDefault("datetime_precision", reader.GetIntOrDefault("numeric_precision", reader.GetIntOrDefault("character_maximum_length", 2000)));
			// Code 3 is what ResolveTypeCode returns for bit, which always has precision 1.
			if (dataType == 3)
			{
				precision = 1;
			}
			int type = GetParameterDirection(reader.GetString("parameter_mode"));
			return new SpParameterInfo(reader.GetInt("ordinal_position"), StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", new string[]
			{
				catalog,
				schemaName,
				procedureName,
				parameterName
			}), catalog, schemaName, procedureName, parameterName, type, dataType, precision, TypeNameResolver.Resolve(dataType, precision), reader.GetInt("numeric_scale"), false, false, ChangeCaptureAccess.IsSearchableType(dataType), null, null);
		}
		/// <summary>
		/// A BINARY type name, matched without regard to case, is mapped as VARBINARY; every other
		/// name goes to the base mapping unchanged.
		/// </summary>
		public override TypeMapping MapColumnType(string typeName, int length, int precision, int scale, bool isFixed)
		{
			string mappedName = typeName;
			if (StringUtil.MatchesIgnoreCase(typeName, "BINARY"))
			{
				mappedName = "VARBINARY";
			}
			return base.MapColumnType(mappedName, length, precision, scale, isFixed);
		}
		/// <summary>
		/// Builds one MetaInfo per result field from the reader's schema table, which is indexed by
		/// field position. Optional schema columns are looked up with IndexOf before they are read,
		/// and a default is used when one is absent: the field position for Ordinal, 0 for sizes,
		/// and false for flags.
		/// </summary>
		protected internal override ItemList2<MetaInfo> ReadColumnMetadata(IDataReader reader, SqlStatement statement)
		{
			System.Data.DataTable schemaTable = reader.GetSchemaTable();
			int fieldCount = reader.FieldCount;
			ItemList2<MetaInfo> columns = new ItemList2<MetaInfo>();
			for (int i = 0; i < fieldCount; i++)
			{
				int ordinal = i;
				System.Data.DataRow dataRow = schemaTable.Rows[ordinal];
				string catalogName = null;
				try
				{
					// The lookup is guarded because the schema table may not have this column;
					// when it is missing, the catalog stays null.
					catalogName = (dataRow["BaseCatalogName"] as string);
				}
				catch (Exception)
				{
				}
				string schemaName = dataRow["BaseSchemaName"] as string;
				string tableName = null;
				string tableAlias = null;
				// Table name and alias come from the parsed statement only when its column count
				// equals the field count. Only then can field i be assumed to match statement
				// column i.
				if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
				{
					SqlTable sqlTable = ChangeCaptureAccess.GetColumnTable(statement, i);
					if (sqlTable != null)
					{
						tableName = sqlTable.GetName();
						tableAlias = sqlTable.GetAlias();
					}
				}
				// Without a table from the statement, the name comes from BaseTableName, then
				// TableName. The alias is set to the same name.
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
				// Key status defaults to false when the schema table has no IsKey column.
				isKey = (schemaTable.Columns.IndexOf("IsKey") > -1 && ChangeCaptureAccess.ToBoolean(dataRow["IsKey"], false));
				int dataType = 16;
				// A null DataType cell means the code is resolved from DataTypeName, or 16 when
				// that is also null. Otherwise the code is parsed from CompactDataType, with 16 as
				// the fallback.
				if (DBNull.Value.Equals(dataRow["DataType"]))
				{
					if (DBNull.Value.Equals(dataRow["DataTypeName"]))
					{
						dataType = 16;
					}
					else
					{
						dataType = GetDataTypeCode((string)dataRow["DataTypeName"]);
					}
				}
				else
				{
					dataType = StringUtil.ParseInt((string)dataRow["CompactDataType"], 16);
				}
				string typeName = EdmTypeMapper.GetTypeName(dataType);
				// Code 9 is what ResolveTypeCode returns for uniqueidentifier; it gets the type
				// name UUID instead of the mapped name.
				if (dataType == 9)
				{
					typeName = "UUID";
				}
				// Properties are a flat list of name/value pairs: a name at each even index, its
				// value after it.
				ItemList2<string> properties = new ItemList2<string>();
				properties.Add("SystemDataType");
				properties.Add(typeName);
				// When the schema table reports no nullability, a key column is treated as
				// non-nullable and any other column as nullable.
				columns.Add(new MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > -1 ? ChangeCaptureAccess.ToInt32(dataRow["Ordinal"], ordinal) : ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnName, dataType, 0, (schemaTable.Columns.IndexOf("ColumnSize") > -1) ? ChangeCaptureAccess.ToInt32(dataRow["ColumnSize"], 0) : 0, (schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? ChangeCaptureAccess.ToInt32(dataRow["NumericPrecision"], 0) : 0, (schemaTable.Columns.IndexOf("NumericScale") > -1) ? ChangeCaptureAccess.ToInt32(dataRow["NumericScale"], 0) : 0, false, false, false, (schemaTable.Columns.IndexOf("IsNullable") > -1) ? ChangeCaptureAccess.ToBoolean(dataRow["IsNullable"], !isKey) : (!isKey), (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? ChangeCaptureAccess.ToBoolean(dataRow["IsReadOnly"], false) : false, isKey, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? ChangeCaptureAccess.ToBoolean(dataRow["IsAutoIncrement"], false) : false, null, null, properties));
			}
			return columns;
		}
		/// <summary>
		/// With ifExists set and table Orders in schema dbo, this emits IF EXISTS (SELECT * FROM
		/// sys.tables WHERE name = 'Orders' AND SCHEMA_NAME(schema_id) = 'dbo') DROP TABLE
		/// &lt;qualified name&gt;. Without a schema, the existence check matches by name alone.
		/// </summary>
		public override void DropTable(SqlTable table, bool ifExists)
		{
			SqlStringBuilder sql = new SqlStringBuilder();
			if (ifExists)
			{
				sql.Append("IF EXISTS (SELECT * FROM sys.tables WHERE name = ");
				sql.Append("'").Append(EscapeSingleQuotes(table.GetName())).Append("'");
				if (!StringUtil.IsNullOrEmpty(table.GetSchema()))
				{
					sql.Append(" AND SCHEMA_NAME(schema_id) = ");
					sql.Append("'").Append(EscapeSingleQuotes(table.GetSchema())).Append("'");
				}
				sql.Append(") ");
			}
			sql.Append("DROP TABLE ").Append(GetQualifiedTableName(table));
			SQLQuery query = new SQLQuery(SqlParser.Parse(sql.ToString()), 1);
			try
			{
				// Any failure is rethrown as a ConnectorException that names the qualified table
				// and keeps the original exception as its inner exception.
				ExecuteNonQuery(query, null, 0);
			}
			catch (Exception ex)
			{
				throw new ConnectorException("[CDC Destination]", "Failed to drop table '" + GetQualifiedTableName(table) + "', error: " + StringUtil.GetErrorMessage(ex), ex);
			}
		}
		/// <summary>
		/// Values in the row override the catalog, schema and table arguments. DataType defaults to
		/// -99 and Length to 2000 when missing, and IsNullable defaults to true when it cannot be
		/// parsed. A column counts as a key if the row marks it so or if its name is in keyColumns.
		/// </summary>
		protected internal override ColumnInfo CreateColumnInfo(RowReader reader, string catalogName, string schemaName, string table, ItemList2<string> keyColumns, ItemList2<string> extraProperties)
		{
			string catalog = reader.GetStringOrDefault("CatalogName", catalogName);
			string schema = reader.GetStringOrDefault("SchemaName", schemaName);
			string tableName = reader.GetStringOrDefault("TableName", table);
			string columnName = reader.GetString("ColumnName");
			int dataType = reader.GetIntOrDefault("DataType", -99);
			int length = reader.GetIntOrDefault("Length", 2000);
			string searchable = this.GetSearchability(reader.GetIntOrDefault("DataType", -99), "");
			ItemList2<string> properties = new ItemList2<string>();
			properties.Add("SystemDataType");
			string dataTypeName = reader.GetString("DataTypeName");
			properties.Add(dataTypeName);
			properties.Add("isSearchable");
			properties.Add(searchable);
			properties.Add("IsPseudoColumn");
			properties.Add(reader.GetString("IsPseudoColumn"));
			// Each extra property name is added along with that column's value from the same row,
			// which keeps the list in name/value pairs.
			if (extraProperties != null && extraProperties.Count() > 0)
			{
				for (int i = 0; i < extraProperties.Count(); i++)
				{
					properties.Add(extraProperties.Get(i));
					properties.Add(reader.GetString(extraProperties.Get(i)));
				}
			}
			return new ColumnInfo(reader.GetInt("Ordinal"), catalog, schema, tableName, columnName, dataType, 0, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"), StringUtil.ParseBool(reader.GetString("IsNullable"), true), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey") || (keyColumns != null && keyColumns.Contains(columnName)), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), null, properties);
		}
		protected internal override int GetDataTypeCode(string typeName)
		{
			return ResolveTypeCode(typeName);
		}
		/// <summary>
		/// Returns an empty prefix whether or not the literal is Unicode.
		/// </summary>
		public override string GetLiteralPrefix(bool isUnicode)
		{
			return "";
		}
		/// <summary>
		/// Reads the Verbosity connection property. The default level is kept when the property is
		/// empty, and also when parsing throws a ConnectorException.
		/// </summary>
		protected internal override IResultMapper CreateLogger()
		{
			string verbosity = ConnectionInfo.GetConnectionProperty("Verbosity");
			int verbosityLevel = ChangeCaptureAccess.DefaultVerbosity;
			if (!StringUtil.IsNullOrEmpty(verbosity))
			{
				try
				{
					verbosityLevel = StringUtil.ParseInt(verbosity, verbosityLevel);
				}
				catch (ConnectorException)
				{
				}
			}
			return new MergeStrategyBase(this, ConnectionInfo.GetLogger(), verbosityLevel);
		}
		/// <summary>
		/// Post-processes a value read from the server according to its type code and flags.
		/// </summary>
		public override object ConvertOutputValue(object value, int dataType, int flags)
		{
			object result = value;
			// For code 1 a null becomes SqlBinary.Null, and any other value passes through without
			// the base conversion.
			if (dataType == 1)
			{
				if (value == null)
				{
					result = System.Data.SqlTypes.SqlBinary.Null;
				}
			}
			else if ((uint)(dataType - 5) <= 1u || dataType == 27)
			{
				result = base.ConvertOutputValue(value, dataType, flags);
				if (result is DateTime)
				{
					DateTime dt = (DateTime)result;
					// The bound is set in the static constructor. A value before it becomes null when
					// NullInvalidDatesFlag is set and raises an error otherwise.
					if (StringUtil.IsBefore(dt, MinDateTime))
					{
						if ((flags & ChangeCaptureAccess.NullInvalidDatesFlag) > 0)
						{
							result = null;
						}
						else
						{
							throw ErrorMessages2.CreateError("RealDbException", "Data time [{0}] does not fall within the expected range.", new object[]
							{
								value.ToString()
							});
						}
					}
				}
			}
			else
			{
				result = base.ConvertOutputValue(value, dataType, flags);
			}
			// Applies to a TimeSpan produced by any branch above. With TimeAsStringFlag set, 1
			// hour 2 minutes 3.045 seconds becomes 01:02:03.045, and whole days are dropped.
			if (result is TimeSpan)
			{
				TimeSpan timeSpan = (TimeSpan)result;
				if ((flags & ChangeCaptureAccess.TimeAsStringFlag) > 0)
				{
					result = string.Format("{0:d2}:{1:d2}:{2:d2}.{3:d3}", new object[]
					{
						timeSpan.Hours,
						timeSpan.Minutes,
						timeSpan.Seconds,
						timeSpan.Milliseconds
					});
				}
				else
				{
					// Otherwise the span becomes a date in January 1753, with Days added to the
					// 1st. A span of 2 days and 03:00 gives 1753-01-03 03:00. A Days value of 31
					// or more, or a negative span, is outside what the DateTime constructor
					// accepts and throws.
					result = new DateTime(1753, 1, timeSpan.Days + 1, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
				}
			}
			return result;
		}
		/// <summary>
		/// Only a SELECT with both a limit and an offset is rewritten; all other statements,
		/// including one with only a limit or only an offset, go to the builder unchanged.
		/// </summary>
		private string BuildSql(SqlParser parser, RebuildOptions options, Dialect dialect)
		{
			SqlQueryStatement select = parser.GetSelect();
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(dialect);
			sqlBuilder.SetBuildOptions(options);
			if (select != null && select.GetLimit() > 0 && select.GetOffset() > 0)
			{
				// ROW_NUMBER() needs an ordering, so paging without ORDER BY is rejected.
				if (select.GetOrderBy().Size() <= 0)
				{
					throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
				}
				int offset = select.GetOffset();
				int limit = select.GetLimit();
				select.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, string.Concat(new object[]
				{
					select.GetLimit() + offset
				})));
				select.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, string.Concat(new object[]
				{
					limit
				})));
				SqlStringBuilder sql = new SqlStringBuilder();
				SqlCollection<SqlColumn> columns = select.GetColumns();
				sql.Append("SELECT ").Append(BuildColumnList(columns, "RowConstrainedResult", options)).Append(" FROM (SELECT ROW_NUMBER() OVER (").Append(BuildOrderByClause(select, options)).Append(") AS RowNum, ");
				sql.Append(BuildColumnList(columns, "InnerQueryResult", options)).Append(" FROM ");
				// The inner query is a clone stripped of ordering and paging, so the clone can be
				// changed without touching the original select. Ordering comes only from
				// ROW_NUMBER(), and paging only from the RowNum filter.
				SqlQueryStatement innerQuery = (SqlQueryStatement)select.Clone();
				innerQuery.SetOrderBy(null);
				innerQuery.SetLimitExpr(null);
				innerQuery.SetOffsetExpr(null);
				sql.Append("(").Append(sqlBuilder.Build(innerQuery)).Append(") AS InnerQueryResult");
				// With offset 20 and limit 10 this filters RowNum >= 21 AND RowNum < 31, returning
				// rows 21 through 30 in RowNum order.
				sql.Append(") AS RowConstrainedResult WHERE RowNum >= ").Append(offset + 1).Append(" AND RowNum < ").Append(limit + offset + 1).Append(" ORDER BY RowNum");
				return sql.ToString();
			}
			return sqlBuilder.Build(parser.GetStatement());
		}
		/// <summary>
		/// Produces alias.column pairs separated by commas, each part quoted by the options. It
		/// uses column aliases, so every selected column is expected to have one that the inner
		/// query exposes.
		/// </summary>
		private string BuildColumnList(SqlCollection<SqlColumn> columns, string tableAlias, RebuildOptions options)
		{
			SqlStringBuilder builder = new SqlStringBuilder();
			foreach (SqlColumn column in columns)
			{
				if (builder.Length() > 0)
				{
					builder.Append(", ");
				}
				builder.Append(options.QuoteIdentifierWithDot(tableAlias)).Append(".").Append(options.QuoteIdentifierWithDot(column.GetAlias()));
			}
			return builder.ToString();
		}
		/// <summary>
		/// Two sort specs, Name ascending and Id descending, give ORDER BY Name ASC ,Id DESC with a
		/// trailing space, and each name is quoted. Only the first spec has no leading comma.
		/// </summary>
		private string BuildOrderByClause(SqlQueryStatement select, RebuildOptions options)
		{
			string clause = "ORDER BY ";
			for (int i = 0; i < select.GetOrderBy().Size(); i++)
			{
				string separator = ",";
				SqlOrderSpec orderSpec = select.GetOrderBy().Get(i);
				string name = options.QuoteIdentifierWithDot(orderSpec.GetResolvedColumnName());
				bool ascending = orderSpec.GetOrder() == SortOrder.Asc;
				if (i == 0)
				{
					separator = "";
				}
				clause = clause + separator + name + (ascending ? " ASC " : " DESC ");
			}
			return clause;
		}
		/// <summary>
		/// Looks up the table's object_id in sys.change_tracking_tables by its full name. Any query
		/// error is logged at level 5 and treated as not enabled. Result set and statement are
		/// closed in finally, and errors from closing are ignored.
		/// </summary>
		private bool IsChangeTrackingEnabled(SqlTable table)
		{
			IResultSet resultSet = null;
			IDataStatement dataStatement = null;
			// -1 stands for no row found. Only a row that was returned changes it, so the method
			// returns true only if a row was found.
			int objectId = -1;
			try
			{
				SqlStringBuilder query = new SqlStringBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
				query.Append(EscapeSingleQuotes(table.GetFullName())).Append("')");
				SqlPassThroughStatement passThroughStatement = new SqlPassThroughStatement(null);
				passThroughStatement.SetSqlText(query.ToString());
				SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
				sqlBuilder.SetStatement(passThroughStatement);
				dataStatement = CreateStatement(new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1));
				resultSet = ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);
				if (resultSet.Next())
				{
					objectId = (int)resultSet.GetValue(0, 11);
				}
			}
			catch (Exception e)
			{
				LogMessage(StringUtil.GetErrorMessage(e), 5);
			}
			finally
			{
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return objectId != -1;
		}
		/// <summary>
		/// Runs sys.sp_cdc_help_change_data_capture for the table's schema and name and returns
		/// true if the procedure returns any row. Errors are logged and give false, and the early
		/// return still passes through the finally block that closes both objects.
		/// </summary>
		private bool IsChangeDataCaptureEnabled(SqlTable table)
		{
			IResultSet resultSet = null;
			IDataStatement dataStatement = null;
			try
			{
				string schemaName = table.GetSchema();
				string tableName = table.GetName();
				TableInfo[] tables = GetTables(table.GetCatalog(), schemaName, tableName, new string[]
				{
					"table"
				});
				// When the catalog lookup returns exactly one table, its stored schema and table
				// names replace the requested ones before being passed to the procedure. Zero or
				// several matches keep the names as given.
				if (tables != null && tables.Length == 1)
				{
					schemaName = tables[0].GetSchemaName();
					tableName = tables[0].GetTableName();
				}
				SqlPassThroughStatement passThroughStatement = new SqlPassThroughStatement(null);
				passThroughStatement.SetSqlText("sys.sp_cdc_help_change_data_capture");
				QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
				queryParameterCollection.Add(new QueryParameter("@source_schema", schemaName));
				queryParameterCollection.Add(new QueryParameter("@source_name", tableName));
				SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
				sqlBuilder.SetStatement(passThroughStatement);
				dataStatement = CreateStatement(new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 4));
				resultSet = ExecuteQuery(dataStatement, queryParameterCollection, 0);
				if (resultSet.Next())
				{
					return true;
				}
			}
			catch (Exception e)
			{
				LogMessage(StringUtil.GetErrorMessage(e), 5);
			}
			finally
			{
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Compares the name against known SQL Server types, ignoring case, and returns the first
		/// match's code. For example MONEY gives 7 and nchar gives 23. Any unknown name, such as
		/// xml, falls through to 16.
		/// </summary>
		protected internal int ResolveTypeCode(string typeName)
		{
			if (StringUtil.EqualsIgnoreCase(typeName, "bit"))
			{
				return 3;
			}
			// Here datetimeoffset shares code 6 with the datetime types, although the type map
			// gives it its own code -99.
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
			if (StringUtil.EqualsIgnoreCase(typeName, "char") || StringUtil.EqualsIgnoreCase(typeName, "nchar"))
			{
				return 23;
			}
			return 16;
		}
		static SqlServerDataAccess()
		{
			// The lower bound that ConvertOutputValue enforces. No DateTime lies past the upper one,
			// 9999-12-31 23:59:59.9999999.
			MinDateTime = new DateTime(1753, 1, 1, 0, 0, 0, 0);
		}
		public SqlServerDataAccess(EvdeFen.Sql.IDataConnection connection) : base(connection)
		{
		}
		/// <summary>
		/// Returns false for null or empty input. Otherwise it compares the name to the provider
		/// name from ParseObjectName, ignoring case.
		/// </summary>
		public static bool IsCDataSqlProvider(string providerName)
		{
			return !StringUtil.IsNullOrEmpty(providerName) && StringUtil.EqualsIgnoreCase(providerName, "System.Data.CData.SQL");
		}
	}
}
