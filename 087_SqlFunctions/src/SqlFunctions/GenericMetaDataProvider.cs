/*
 * Wraps a generic data connection as a metadata provider. Catalog, schema, table and procedure
 * names pass through NormalizeIdentifier before the base lookups run, and catalog and schema
 * listing return empty arrays. Temporary-table creation and merging read the source table's
 * columns through this class's own GetColumns and hand them to TableOperations, turning any
 * failure into a ProviderMessages error. Connection properties set the provider name and the
 * identifier-case flags of the rebuild options, which OpenConnection then hands to SqlDialect.
 */
using System;
using System.Data;

namespace SqlFunctions {
internal class GenericMetaDataProvider : RealDbDataAccessBase
{
	public GenericMetaDataProvider(EvdeFen.Sql.IDataConnection connection) : base(connection)
	{
	}
	protected internal override void OpenConnection(bool force)
	{
		// The base class opens the connection first, so RebuildOptions is already in place when
		// SqlDialect receives it.
		base.OpenConnection(force);
		SqlDialect.SetRebuildOptions(RebuildOptions);
	}
	public override EvdeFen.Sql.CatalogInfo[] GetCatalogs()
	{
		// Connects and logs before returning, so a connection failure still surfaces here even
		// though no catalogs are ever listed.
		EnsureConnected();
		LogMessage(RealDbDataAccessBase.DebugLogLevel, "Invoking getCatalogs()", (string[])null);
		return new EvdeFen.Sql.CatalogInfo[0];
	}
	public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
	{
		EnsureConnected();
		catalog = NormalizeIdentifier(catalog);
		LogMessage(RealDbDataAccessBase.DebugLogLevel, "Invoking getSchemas({0})", new string[] { catalog });
		return new EvdeFen.Sql.SchemaInfo[0];
	}
	public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
	{
		// All three parts are normalized here, so callers such as CreateTempTable and MergeRows
		// can pass raw names from a SqlTable.
		catalog = NormalizeIdentifier(catalog);
		schema = NormalizeIdentifier(schema);
		table = NormalizeIdentifier(table);
		return base.GetColumns(catalog, schema, table);
	}
	public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table)
	{
		catalog = NormalizeIdentifier(catalog);
		schema = NormalizeIdentifier(schema);
		table = NormalizeIdentifier(table);
		return base.GetIndexes(catalog, schema, table);
	}
	public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
	{
		catalog = NormalizeIdentifier(catalog);
		schema = NormalizeIdentifier(schema);
		procedure = NormalizeIdentifier(procedure);
		return base.GetProcedureParameters(catalog, schema, procedure);
	}
	public override ValidationResult ApplyColumnTypeChanges(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, ParseOptions options)
	{
		// Works on a clone so the caller's ParseOptions keep their flags after this call.
		ParseOptions
		 cloned = options.Clone();
		if (cloned.HasParseFlag(1) && cloned.HasValidationFlag(32))
		{
			// -33 is every bit except 32 in two's complement, so only that validation bit is
			// cleared; for example flags 97 become 65 while bits 1 and 64 stay set.
			cloned.validationFlags &= -33;
			WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + this.Mt() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", (string[])null);
		}
		return base.ApplyColumnTypeChanges(resultSet, table, cloned);
	}
	public override EvdeFen.Sql.SqlTable CreateTempTable(EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlTable tempTable, bool dropExisting, ParseOptions options)
	{
		// The returned table is rebuilt from normalized parts, with parentheses in the name turned
		// into underscores, so it can differ from the tempTable argument and callers should use
		// the return value.
		EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(tempTable.GetCatalog()), NormalizeIdentifier(tempTable.GetSchema
		 ()), NormalizeIdentifier(ReplaceParentheses(tempTable.GetName())));
		// A failed drop is only logged and creation still runs, so a table left behind surfaces
		// later as a create error rather than here.
		if (dropExisting)
		{
			string tableName = this.BuildTableName(table);
			EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser(StringUtil2.Qc("DROP TABLE IF EXISTS {0}", tableName), (EvdeFen.Sql.SqlStatement)
			 null, EvdeFen.Sql.StatementType.UNKNOWN);
			try
			{
				ExecuteNonQuery(new EvdeFen.Sql.SQLQuery(parser, 1), null, 0);
			}
			catch (System.Exception ex)
			{
				LogMessage(RealDbDataAccessBase.InfoLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[] {
	tableName,
	StringUtil2.QA(ex)
	});
			}
		}
		try
		{
			// A null source or temp table, or a name rejected by StringUtil2.ge, is thrown here so
			// that the catch below wraps it in the same provider error as other failures.
			if (sourceTable == null || StringUtil2.ge(sourceTable.GetName()) || table == null || StringUtil2.ge(table.GetName()))
			{
				throw new System.Exception("Lack of the original table name or temp table name.");
			}
			// Goes through this class's GetColumns override, so the source table's name parts are
			// normalized too.
			EvdeFen.Sql.ColumnInfo[] columns = GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName
		 ());
			if (columns == null || columns.Length < 1)
			{
				throw new System.Exception("Lack of the column information.");
			}
			TableOperations.CreateTable(this, table, columns, null, null, options);
		}
		catch (System.Exception ex)
		{
			// Every failure inside the try, including the two checks thrown above, reaches the
			// caller as this one error naming the temp table's full name.
			throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].",
		 new object[] {
	table == null ? "" : table.GetFullName
	 (),
	StringUtil2.QA(ex)
	});
		}
		return table;
	}
	public override void MergeRows(EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlTable tempTable, ParseOptions options)
	{
		// With a missing table the names can't be reported, so the error carries UNKNOWN for both.
		if (sourceTable == null || StringUtil2.ge(sourceTable.GetName()) || tempTable == null || StringUtil2.ge(tempTable.GetName()))
		{
			throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
		 new object[] {
	"UNKNOWN",
	"UNKNOWN",
	"Both the source table name and the temp table name are required."
	});
		}
		EvdeFen.Sql.ColumnInfo[] columns = null;
		System.Exception error = null;
		EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(NormalizeIdentifier(tempTable.GetCatalog()), NormalizeIdentifier(tempTable.GetSchema
		 ()), NormalizeIdentifier(tempTable.GetName()));
		try
		{
			// An exception here is kept rather than thrown, so the finally block can report it in
			// the provider's error format.
			columns = GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName());
		}
		catch (System.Exception ex)
		{
			error = ex;
		}
		finally
		{
			// Runs whether or not GetColumns threw: no columns, or an empty array, stops the
			// merge, and the message uses the caught exception's text when there was one,
			// otherwise the fixed message.
			if (columns == null || columns.Length == 0)
			{
				string
				 message = "Failed to retrieve the source table schema";
				throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
			 new object[] {
	sourceTable.GetFullName (),
	 this.BuildTableName(table),
	(error != null ?
	 StringUtil2.QA(error) :
	 message)
	});
			}
		}
		try
		{
			// The merge receives the source table as given but the normalized temp table, and any
			// failure is rewrapped with both names.
			TableOperations.MergeTable(this, sourceTable, columns, table, options);
		}
		catch (System.Exception ex)
		{
			throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
		 new object[] {
	sourceTable.GetFullName(),
	this.BuildTableName(table),
	StringUtil2.QA(ex)
	});
		}
	}
	protected internal override string GetProviderName()
	{
		string providerName = GetConnectionProperty("providername");
		// The providername connection property wins unless StringUtil2.ge holds for it; otherwise
		// the fixed name SQLStandardDriver is returned.
		if (!StringUtil2.ge(providerName))
		{
			return providerName;
		}
		return "SQLStandardDriver";
	}
	protected internal override DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties)
	{
		// Only the provider name picks the dialect; the connection string and properties are not
		// used.
		return DataProvider.GetProvider(providerName);
	}
	protected internal override CatalogSchemaModifier CreateQueryModifier()
	{
		return null;
	}
	protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
	{
		return null;
	}
	protected internal override object ConvertValue(object value, int typeCode, int size)
	{
		// DateValue instances go through ReadTimeValue with the StoreGmtDateTime setting; every
		// other value keeps the base conversion.
		if (value is DateValue)
		{
			return ReadTimeValue((DateValue)value, StoreGmtDateTime);
		}
		return base.ConvertValue(value, typeCode, size);
	}
	protected internal override EvdeFen.Sql.RebuildOptions CreateRebuildOptions()
	{
		// Clones the base options so setting the case flags here doesn't alter the object the base
		// class handed out.
		EvdeFen.Sql.RebuildOptions options = base.CreateRebuildOptions().Clone();
		string lowercase = GetConnectionProperty("storeslowercaseidentifiers");
		string uppercase = GetConnectionProperty("storesuppercaseidentifiers");
		// Both flags come from connection properties, passed to StringUtil2.cS together with
		// false.
		options.SetStoresLowercaseIdentifiers(StringUtil2.cS(lowercase, false));
		options.SetStoresUpperCaseIdentifiers(StringUtil2.cS(uppercase, false));
		return options;
	}
	/// <summary>
	/// Replaces each '(' and ')' with '_' and keeps every other character, so "tmp(1)" becomes
	/// "tmp_1_"; a name that StringUtil2.ge holds for is returned unchanged.
	/// </summary>
	private string ReplaceParentheses(string name)
	{
		if (StringUtil2.ge(name))
		{
			return name;
		}
		TextBuilder result = new TextBuilder();
		for (int index = 0; index < name.Length; index++)
		{
			char ch = name[index];
			if (ch == '(' || ch == ')')
			{
				result.oS('_');
			}
			else
			{
				result.oS(ch);
			}
		}
		return result.ToString();
	}
}}
