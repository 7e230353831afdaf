/*
 * Replication data access that creates global temporary staging tables from a source table's
 * columns and merges staged rows into a target with a generated MERGE statement. It also supplies
 * a fixed list of column types and changes cached column types through ColumnAlterer. Table names
 * go through NormalizeIdentifier before use. Failures in temp-table creation and merging are
 * rethrown as provider errors that carry the table names and the underlying message. Statement
 * text comes from the parent access when there is one, and otherwise from the query modifier and a
 * custom dialect.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	internal class TeradataProvider : ReplicationDataAccess
	{

		public TeradataProvider(IDataConnection connection) : base(connection)
		{
		}

		/// <summary>
		/// Passes false for catalog and true for schema, whereas SynapseProvider passes true for
		/// both.
		/// </summary>
		protected internal override CatalogSchemaModifier CreateQueryModifier()
		{
			return new CatalogSchemaModifier(this, false, true);
		}

		/// <summary>
		/// Returns the normalized temp table. Dropping, validation and creation run in that order.
		/// </summary>
		public override SqlTable CreateTempTable(SqlTable source, SqlTable temp, bool dropExisting, ParseOptions options)
		{
			// Catalog, schema and name are each normalized, and the method returns this normalized
			// copy rather than the temp argument.
			SqlTable tempTable = new SqlTable(this.NormalizeIdentifier(temp.GetCatalog()), this.NormalizeIdentifier(temp.GetSchema()), this.NormalizeIdentifier(temp.GetName()));
			if (dropExisting)
			{
				string tempName = tempTable.GetFullName();
				// A failed drop is only logged at info level, so a table that does not exist yet
				// does not stop creation.
				SqlParser parser = new SqlParser(StringUtil2.Qc("DROP TABLE {0} ALL", tempName), null, StatementType.UNKNOWN);
				try
				{
					this.ExecuteNonQuery(new SQLQuery(parser, 1), null, 0);
				}
				catch (Exception ex)
				{
					this.LogMessage(RealDbDataAccessBase.InfoLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[]
					{
						tempName,
						StringUtil2.QA(ex)
					});
				}
			}
			try
			{
				// These checks throw inside the try block, so they surface through the same
				// provider error as creation failures.
				if (source == null || StringUtil2.ge(source.GetName()) || tempTable == null || StringUtil2.ge(tempTable.GetName()))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}
				ColumnInfo[] columns = this.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
				if (columns == null || columns.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}
				// The temp table copies the source table's columns and is created as GLOBAL
				// TEMPORARY with PRESERVE.
				TableOperations.CreateTable(this, tempTable, columns, "GLOBAL TEMPORARY", "PRESERVE", options);
			}
			catch (Exception ex)
			{
				throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
				{
					(tempTable == null) ? "" : tempTable.GetFullName(),
					StringUtil2.QA(ex)
				});
			}
			return tempTable;
		}

		/// <summary>
		/// Validates the names, loads the source columns, then hands off to MergeTemp with the
		/// normalized target. Each failure leaves as a provider error that names the source and the
		/// target where known.
		/// </summary>
		public override void MergeRows(SqlTable source, SqlTable target, ParseOptions options)
		{
			// Missing names fail early, with UNKNOWN in place of both table names.
			if (source == null || StringUtil2.ge(source.GetName()) || target == null || StringUtil2.ge(target.GetName()))
			{
				throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					"UNKNOWN",
					"UNKNOWN",
					"Both the source table name and the temp table name are required."
				});
			}
			ColumnInfo[] columns = null;
			Exception error = null;
			SqlTable targetTable = new SqlTable(this.NormalizeIdentifier(target.GetCatalog()), this.NormalizeIdentifier(target.GetSchema()), this.NormalizeIdentifier(target.GetName()));
			try
			{
				columns = this.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
			}
			catch (Exception ex)
			{
				error = ex;
			}
			finally
			{
				// Runs whether or not GetColumns threw. A caught exception becomes the error text;
				// otherwise a null or empty column list reports the fixed message. When columns
				// are present nothing is thrown and the merge goes ahead.
				if (columns == null || columns.Length == 0)
				{
					string message = "Failed to retrieve the source table schema";
					throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
					{
						source.GetFullName(),
						this.BuildTableName(targetTable),
						(error != null) ? StringUtil2.QA(error) : message
					});
				}
			}
			try
			{
				// The column list comes from the source table only, and MergeTemp uses each name
				// on both sides of the MERGE.
				this.MergeTemp(this, source, columns, targetTable, options);
			}
			catch (Exception ex)
			{
				throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					source.GetFullName(),
					this.BuildTableName(targetTable),
					StringUtil2.QA(ex)
				});
			}
		}

		/// <summary>
		/// When a parent access is set, the parent builds the text, so this provider's modifier and
		/// dialect apply only when there is no parent.
		/// </summary>
		public override string BuildStatementText(SqlStatement statement)
		{
			RealDbDataAccessBase parent = this.GetParent();
			if (parent != null)
			{
				return parent.BuildStatementText(statement);
			}
			// The modifier edits the parsed statement in place before the custom dialect renders
			// it.
			SqlParser parser = new SqlParser(statement);
			if (this.QueryModifier != null)
			{
				this.QueryModifier.Modify(parser);
			}
			return SqlBuilder.CreateBuilder(new CustomSqlDialect()).Build(parser.GetStatement());
		}

		public static bool IsTeradataProvider(string providerName)
		{
			return !StringUtil2.ge(providerName) && StringUtil2.cF(providerName, "System.Data.CData.Teradata");
		}

		/// <summary>
		/// Ignores its arguments and returns the same fixed provider every time.
		/// </summary>
		protected internal override DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties)
		{
			return DataProvider.GetProvider("System.Data.CData.Teradata");
		}

		protected internal override BulkTransfer CreateCacheHandler()
		{
			// Column type changes in the cache go through ColumnAlterer, which issues ALTER TABLE
			// statements.
			return new TeradataProvider.ColumnAlterer(this, this.DataConnection.GetLogger());
		}

		/// <summary>
		/// Each entry pairs a type name with a provider type code, a ColumnSize, a CreateFormat and
		/// CreateParameters. Synonyms hold alternate names listed for an entry, such as uuid for
		/// the first VARCHAR.
		/// </summary>
		protected internal override ObjectList CreateTypeMappings()
		{
			ObjectList mappings = new ObjectList();
			ColumnTypeInfo varcharType = new ColumnTypeInfo();
			varcharType.TypeName = "VARCHAR";
			varcharType.ProviderDbType = 16;
			varcharType.ColumnSize = 2000;
			varcharType.CreateFormat = "VARCHAR";
			varcharType.CreateParameters = "length";
			varcharType.DataType = "VARCHAR";
			varcharType.IsFixedLength = false;
			varcharType.IsFixedPrecisionScale = true;
			varcharType.Prefix = null;
			varcharType.all = null;
			varcharType.Synonyms = new string[]
			{
				"uuid"
			};
			mappings.Add(varcharType);
			ColumnTypeInfo byteIntType = new ColumnTypeInfo();
			byteIntType.TypeName = "BYTEINT";
			byteIntType.ProviderDbType = 3;
			byteIntType.ColumnSize = 1;
			byteIntType.CreateFormat = "BYTEINT";
			byteIntType.CreateParameters = null;
			byteIntType.DataType = "BYTEINT";
			byteIntType.IsFixedLength = true;
			byteIntType.IsFixedPrecisionScale = true;
			byteIntType.Prefix = null;
			byteIntType.all = null;
			mappings.Add(byteIntType);
			ColumnTypeInfo varByteType = new ColumnTypeInfo();
			varByteType.TypeName = "VARBYTE";
			varByteType.ProviderDbType = 1;
			varByteType.ColumnSize = 64000;
			varByteType.CreateFormat = "VARBYTE";
			varByteType.CreateParameters = "length";
			varByteType.DataType = "VARBYTE";
			varByteType.IsFixedLength = false;
			varByteType.IsFixedPrecisionScale = true;
			varByteType.Prefix = null;
			varByteType.all = null;
			mappings.Add(varByteType);
			ColumnTypeInfo bigIntType = new ColumnTypeInfo();
			bigIntType.TypeName = "BIGINT";
			bigIntType.ProviderDbType = 12;
			bigIntType.ColumnSize = 19;
			bigIntType.CreateFormat = "BIGINT";
			bigIntType.CreateParameters = null;
			bigIntType.DataType = "BIGINT";
			bigIntType.IsFixedLength = true;
			bigIntType.IsFixedPrecisionScale = true;
			bigIntType.Prefix = null;
			bigIntType.all = null;
			mappings.Add(bigIntType);
			ColumnTypeInfo integerType = new ColumnTypeInfo();
			integerType.TypeName = "INTEGER";
			integerType.ProviderDbType = 11;
			integerType.ColumnSize = 0;
			integerType.CreateFormat = "INTEGER";
			integerType.CreateParameters = null;
			integerType.DataType = "INTEGER";
			integerType.IsFixedLength = true;
			integerType.IsFixedPrecisionScale = true;
			integerType.Prefix = null;
			integerType.all = null;
			mappings.Add(integerType);
			ColumnTypeInfo smallIntType = new ColumnTypeInfo();
			smallIntType.TypeName = "SMALLINT";
			smallIntType.ProviderDbType = 10;
			smallIntType.ColumnSize = 5;
			smallIntType.CreateFormat = "SMALLINT";
			smallIntType.CreateParameters = null;
			smallIntType.DataType = "SMALLINT";
			smallIntType.IsFixedLength = true;
			smallIntType.IsFixedPrecisionScale = true;
			smallIntType.Prefix = null;
			smallIntType.all = null;
			mappings.Add(smallIntType);
			ColumnTypeInfo floatType = new ColumnTypeInfo();
			floatType.TypeName = "FLOAT";
			floatType.ProviderDbType = 15;
			floatType.ColumnSize = 24;
			floatType.CreateFormat = "FLOAT";
			floatType.CreateParameters = null;
			floatType.DataType = "FLOAT";
			floatType.IsFixedLength = true;
			floatType.IsFixedPrecisionScale = true;
			floatType.Prefix = null;
			floatType.all = null;
			floatType.Synonyms = new string[]
			{
				"float",
				"double",
				"real"
			};
			mappings.Add(floatType);
			ColumnTypeInfo decimalType = new ColumnTypeInfo();
			decimalType.TypeName = "DECIMAL";
			decimalType.ProviderDbType = 7;
			decimalType.ColumnSize = 38;
			// DECIMAL is the only entry whose CreateFormat has placeholders, {0} and {1}, which
			// line up with its CreateParameters precision and scale. It is also the only entry
			// with IsFixedPrecisionScale false, and it sets Prefix to "38" and all to "0".
			decimalType.CreateFormat = "DECIMAL({0},{1})";
			decimalType.CreateParameters = "precision, scale";
			decimalType.DataType = "DECIMAL";
			decimalType.IsFixedLength = true;
			decimalType.IsFixedPrecisionScale = false;
			decimalType.Prefix = "38";
			decimalType.all = "0";
			mappings.Add(decimalType);
			ColumnTypeInfo dateType = new ColumnTypeInfo();
			dateType.TypeName = "DATE";
			dateType.ProviderDbType = 5;
			dateType.ColumnSize = 3;
			dateType.CreateFormat = "DATE";
			dateType.CreateParameters = null;
			dateType.DataType = "DATE";
			dateType.IsFixedLength = true;
			dateType.IsFixedPrecisionScale = true;
			dateType.Prefix = null;
			dateType.all = null;
			mappings.Add(dateType);
			ColumnTypeInfo timeType = new ColumnTypeInfo();
			timeType.TypeName = "TIME";
			timeType.ProviderDbType = 17;
			timeType.ColumnSize = 5;
			timeType.CreateFormat = "TIME";
			timeType.CreateParameters = null;
			timeType.DataType = "TIME";
			timeType.IsFixedLength = true;
			timeType.IsFixedPrecisionScale = true;
			timeType.Prefix = null;
			timeType.all = null;
			mappings.Add(timeType);
			ColumnTypeInfo timestampType = new ColumnTypeInfo();
			timestampType.TypeName = "TIMESTAMP";
			timestampType.ProviderDbType = 6;
			timestampType.ColumnSize = 8;
			timestampType.CreateFormat = "TIMESTAMP";
			timestampType.CreateParameters = null;
			timestampType.DataType = "TIMESTAMP";
			timestampType.IsFixedLength = true;
			timestampType.IsFixedPrecisionScale = true;
			timestampType.Prefix = null;
			timestampType.all = null;
			mappings.Add(timestampType);
			// An extra VARCHAR mapping for provider type 9 with a column size of 16.
			ColumnTypeInfo extraType = new ColumnTypeInfo();
			extraType.TypeName = "VARCHAR";
			extraType.ProviderDbType = 9;
			extraType.ColumnSize = 16;
			extraType.CreateFormat = "VARCHAR";
			extraType.CreateParameters = "length";
			extraType.DataType = "VARCHAR";
			extraType.IsFixedLength = false;
			extraType.IsFixedPrecisionScale = true;
			extraType.Prefix = null;
			extraType.all = null;
			mappings.Add(extraType);
			return mappings;
		}

		/// <summary>
		/// Builds and runs a single MERGE of the source, aliased S, into the target, aliased D.
		/// Every column goes into the INSERT for unmatched rows. Key columns, as chosen by
		/// TableOperations.IsKeyColumn, form the ON condition, and non-key columns form the UPDATE
		/// SET list. For key id and non-key name, before quoting, the result is: MERGE INTO t AS D
		/// USING s AS S ON (D.id=S.id) WHEN MATCHED THEN UPDATE SET name=S.name WHEN NOT MATCHED
		/// THEN INSERT (id, name) VALUES (S.id, S.name);
		/// </summary>
		private void MergeTemp(RealDbDataAccessBase access, SqlTable source, ColumnInfo[] columns, SqlTable target, ParseOptions options)
		{
			string sourceName = access.BuildTableName(source);
			string sourceAlias = "S";
			string targetName = access.BuildTableName(target);
			string targetAlias = "D";
			TextBuilder keyCondition = new TextBuilder();
			TextBuilder valueCondition = new TextBuilder();
			TextBuilder updateSet = new TextBuilder();
			TextBuilder insertColumns = new TextBuilder();
			TextBuilder insertValues = new TextBuilder();
			foreach (ColumnInfo column in columns)
			{
				// Source and target use the same quoted name for each column.
				string sourceColumn = access.QuoteIdentifier(column.GetColumnName());
				string targetColumn;
				targetColumn = sourceColumn;
				if (TableOperations.IsKeyColumn(column, options))
				{
					if (keyCondition.P() > 0)
					{
						keyCondition.oS(" AND ");
					}
					keyCondition.oS(targetAlias).oS(".").oS(targetColumn);
					keyCondition.oS("=");
					keyCondition.oS(sourceAlias).oS(".").oS(sourceColumn);
				}
				else
				{
					if (valueCondition.P() > 0)
					{
						valueCondition.oS(" AND ");
					}
					valueCondition.oS(targetAlias).oS(".").oS(targetColumn);
					valueCondition.oS("=");
					valueCondition.oS(sourceAlias).oS(".").oS(sourceColumn);
					if (updateSet.P() > 0)
					{
						updateSet.oS(", ");
					}
					updateSet.oS(targetColumn);
					updateSet.oS("=");
					updateSet.oS(sourceAlias).oS(".").oS(sourceColumn);
				}
				if (insertColumns.P() > 0)
				{
					insertColumns.oS(", ");
				}
				insertColumns.oS(targetColumn);
				if (insertValues.P() > 0)
				{
					insertValues.oS(", ");
				}
				insertValues.oS(sourceAlias).oS(".").oS(sourceColumn);
			}
			// When access.Capabilities.Y holds and dialectSettings is set, the key condition is
			// rebuilt from the keys flagged in those settings, replacing the IsKeyColumn-based
			// one. The SET, insert and value lists stay as built above. If no setting is flagged
			// as a key, the ON clause falls back as it does for a keyless table.
			if (access.Capabilities.Y && options.dialectSettings != null)
			{
				keyCondition = new TextBuilder();
				ColumnInfoCollection settings = options.dialectSettings;
				int count = settings.a();
				for (int i = 0; i < count; i++)
				{
					string keyName = access.QuoteIdentifier(settings.GetColumnName2(i));
					string targetKeyName = keyName;
					if (settings.IsKeyAt(i))
					{
						if (keyCondition.P() > 0)
						{
							keyCondition.oS(" AND ");
						}
						keyCondition.oS(targetAlias).oS(".").oS(targetKeyName);
						keyCondition.oS("=");
						keyCondition.oS(sourceAlias).oS(".").oS(keyName);
					}
				}
			}
			TextBuilder sql = new TextBuilder();
			// With no key columns, rows are matched on all non-key values. The WHEN MATCHED clause
			// is omitted if every column is a key.
			sql.oS("MERGE INTO ").oS(targetName).oS(" AS ").oS(targetAlias).oS(" USING ").oS(" ").oS(sourceName).oS(" AS ").oS(sourceAlias).oS(" ON (").oS((keyCondition.P() > 0) ? keyCondition : valueCondition).oS(")").oS((updateSet.P() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + updateSet.ToString()) : "").oS(" WHEN NOT MATCHED THEN").oS(" INSERT (").oS(insertColumns).oS(")").oS(" VALUES (").oS(insertValues).oS(");");
			SQLQuery query = new SQLQuery(SqlParser.Parse(sql.ToString()), 1);
			IDataStatement statement = null;
			IResultSet resultSet = null;
			try
			{
				// Errors from running the MERGE propagate to MergeRows, which wraps them; only
				// errors from closing the statement and result set are swallowed.
				statement = access.CreateStatement(query);
				resultSet = access.ExecuteQuery(statement, new QueryParameterCollection(), 0);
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
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Cache writer that changes a cached column's type or size using an ALTER TABLE built from
		/// the target column info.
		/// </summary>
		private sealed class ColumnAlterer : BulkCacheWriter
		{

			public ColumnAlterer(RealDbDataAccessBase access, ILogger log) : base(access, log, 1)
			{
			}

			/// <summary>
			/// The new definition takes its type from target but keeps current's column name. For
			/// type code 16 (the VARCHAR code in CreateTypeMappings), the size is target's size
			/// times factor, so 100 with factor 3 gives "300". For code 7 (the DECIMAL code),
			/// precision and scale each take current's value when that is larger, so current (18,4)
			/// against target (10,2) gives 18 and 4.
			/// </summary>
			protected internal override void ChangeColumnType(SqlTable table, ColumnInfo current, ColumnInfo target, int factor)
			{
				if (table == null || current == null || target == null)
				{
					throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
				}
				SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
				SqlColumnDefinition definition = TableOperations2.ToColumnDefinition(target);
				definition.ColumnName = current.GetColumnName();
				if (target.GetDataType() == 16)
				{
					definition.ColumnSize = string.Concat(target.GetColumnSize() * factor);
				}
				else if (target.GetDataType() == 7)
				{
					if (current.GetPrecision() > target.GetPrecision())
					{
						definition.ColumnSize = string.Concat(current.GetPrecision());
					}
					if (current.GetScale() > target.GetScale())
					{
						definition.Scale = string.Concat(current.GetScale());
					}
				}
				definitions.Add(definition);
				// The column definition is wrapped in an AddColumnAction inside an ALTER TABLE
				// statement for the given table.
				AddColumnAction action = new AddColumnAction(definitions, false, false);
				SqlAlterTableStatement alter = new SqlAlterTableStatement(false, action);
				alter.SetTable(table);
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(alter);
				SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
				// The query is logged at level 4 before it runs, so it appears in the log even if
				// execution fails.
				this.LogQuery(this.logger, 4, query.GetQuery(), null);
				IDataStatement statement = null;
				IResultSet resultSet = null;
				try
				{
					// Execution errors propagate to the caller; only errors from closing are
					// swallowed.
					statement = this.cache.CreateStatement(query);
					resultSet = this.cache.ExecuteQuery(statement, new QueryParameterCollection(), 0);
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
					if (statement != null)
					{
						try
						{
							statement.Close();
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}
	}
}
