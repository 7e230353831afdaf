/*
 * Reads SQL Server metadata and shapes SQL text for that server. GetColumns builds one of two
 * catalog queries depending on the value GetServerVersion reports, and ReadColumnInfo turns each
 * result row into a ColumnInfo, mapping SQL Server type names to numeric codes. BuildStatementText
 * rewrites rename statements as sp_rename calls; other statements are rebuilt with
 * SqlServerDialect, parsed again, and, when both a limit and an offset are set, wrapped in a
 * ROW_NUMBER query. Identifiers are bracket-encoded, and text embedded in string literals has its
 * quotes doubled.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace SqlFunctions {
internal class SqlServerMetaDataProvider : OdbcDialect
{
	public SqlServerMetaDataProvider(EvdeFen.Sql.IDataConnection connection) : base(connection)
	{
	}
	public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
	{
		EnsureConnected();
		LogQuery(StringUtil2.QG("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), RealDbDataAccessBase.DebugLogLevel);
		// A catalog adds a quoted, bracket-encoded prefix that points INFORMATION_SCHEMA and the
		// sys views at that database; without one the query uses the connection's current
		// database.
		string catalogPrefix = StringUtil2.ge(catalog) ? "" : QuoteIdentifier3(catalog) + ".";
		// Parameters are positional, and each filter value is bound twice to match the "x=? or ?
		// is null" pairs in whereClause, so a null catalog, schema or table matches every row for
		// that part.
		EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
		parameters.Add(new EvdeFen.Sql.QueryParameter("", catalog));
		parameters.Add(new EvdeFen.Sql.QueryParameter("", catalog));
		parameters.Add(new EvdeFen.Sql.QueryParameter("", schema));
		parameters.Add(new EvdeFen.Sql.QueryParameter("", schema));
		parameters.Add(new EvdeFen.Sql.QueryParameter("", table));
		parameters.Add(new EvdeFen.Sql.QueryParameter("", table));
		string
		 whereClause = "where (TABLE_CATALOG=? or ? is null) and (TABLE_SCHEMA=? or ? is null) and (TABLE_NAME=? or ? is null)";
		TextBuilder sql = new TextBuilder();
		int version = GetServerVersion().D;
		// At 8 or below, key and identity flags come from sysconstraints, sysindexkeys and
		// syscolumns status bits; otherwise they come from sys.key_constraints of type PK joined
		// to sys.index_columns and sys.columns, and IS_HIDDEN is also selected. In the first query
		// IS_KEY is 1 only when status bit 1 is set and bits 2 and 4 are clear: status 1 gives 1,
		// while status 3 or 5 gives 0 and those rows are dropped by the IS_KEY = 1 filter.
		if (version <= 8)
			sql.oS("SELECT ")
				.oS("c.*, ")
				.oS("pk.IS_IDENTITY AS IS_IDENTITY, ")
				.oS("pk.IS_KEY AS IS_KEY, ")
				.oS("cc.IS_COMPUTED AS IS_COMPUTED ")
				.oS("FROM ")
				.oS(catalogPrefix + "INFORMATION_SCHEMA.COLUMNS c ")
				.oS("WITH (NOLOCK) ")
				.oS("LEFT JOIN ")
				.oS("(SELECT * FROM ")
				.oS("(SELECT c.id AS TABLE_ID, ")
				.oS("c.name AS COLUMN_NAME, ")
				.oS("CASE WHEN c.status & 128 = 128 THEN 1 ")
				.oS("ELSE null ")
				.oS("END AS IS_IDENTITY, ")
				.oS("CASE WHEN cs.status & 5 = 5 THEN 0 ")
				.oS("WHEN cs.status & 4 = 4 THEN 0 ")
				.oS("WHEN cs.status & 3 = 3 THEN 0 ")
				.oS("WHEN cs.status & 2 = 2 THEN 0 ")
				.oS("WHEN cs.status & 1 = 1 THEN 1 ")
				.oS("END AS IS_KEY ")
				.oS("FROM sysconstraints AS cs ")
				.oS("WITH (NOLOCK) ")
				.oS("INNER JOIN sysindexkeys AS ik ")
				.oS("WITH (NOLOCK) ")
				.oS("ON cs.id = ik.id ")
				.oS("INNER JOIN syscolumns AS c ")
				.oS("WITH (NOLOCK) ")
				.oS("ON ik.id = c.id ")
				.oS("AND ik.colid = c.colid) AS ccs ")
				.oS("WHERE ccs.IS_KEY = 1) AS pk ")
				.oS("ON pk.COLUMN_NAME = c.COLUMN_NAME ")
				.oS("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
				.oS("LEFT JOIN ")
				.oS("(SELECT c.id AS TABLE_ID, ")
				.oS("c.name AS COLUMN_NAME, ")
				.oS("c.iscomputed AS IS_COMPUTED ")
				.oS("FROM syscolumns AS c ")
				.oS("WITH (NOLOCK) ")
				.oS("WHERE c.iscomputed = 1) AS cc ")
				.oS("ON cc.COLUMN_NAME = c.COLUMN_NAME ")
				.oS("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
				.oS(whereClause);
		else
			sql.oS("SELECT ")
				.oS("c.*, ")
				.oS("pk.IS_IDENTITY AS IS_IDENTITY, ")
				.oS("pk.IS_KEY AS IS_KEY, ")
				.oS("cc.IS_COMPUTED AS IS_COMPUTED, ")
				.oS("cc.IS_HIDDEN AS IS_HIDDEN ")
				.oS("FROM ")
				.oS(catalogPrefix + "INFORMATION_SCHEMA.COLUMNS c ")
				.oS("WITH (NOLOCK) ")
				.oS("LEFT JOIN ")
				.oS("(SELECT ")
				.oS("c.object_id AS TABLE_ID, ")
				.oS("c.name AS COLUMN_NAME, ")
				.oS("c.is_identity AS IS_IDENTITY, ")
				.oS("1 AS IS_KEY ")
				.oS("FROM ")
				.oS(catalogPrefix + "sys.key_constraints kc ")
				.oS("WITH (NOLOCK) ")
				.oS("INNER JOIN ")
				.oS(catalogPrefix + "sys.index_columns ic ")
				.oS("WITH (NOLOCK) ")
				.oS("ON ")
				.oS("kc.parent_object_id = ic.object_id ")
				.oS("AND kc.unique_index_id = ic.index_id ")
				.oS("INNER JOIN ")
				.oS(catalogPrefix + "sys.columns AS c ")
				.oS("WITH (NOLOCK) ")
				.oS("ON ")
				.oS("ic.object_id = c.object_id ")
				.oS("AND ic.column_id = c.column_id ")
				.oS("WHERE kc.type = 'PK') AS pk ")
				.oS("ON ")
				.oS("pk.COLUMN_NAME = c.COLUMN_NAME ")
				.oS("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
				.oS("LEFT JOIN ")
				.oS("(SELECT ")
				.oS("c.object_id AS TABLE_ID, ")
				.oS("c.name AS COLUMN_NAME, ")
				.oS("c.is_computed AS IS_COMPUTED, ")
				.oS("0 AS IS_HIDDEN ")
				.oS("FROM ")
				.oS(catalogPrefix)
				.oS("sys.columns c ")
				.oS("WITH (NOLOCK) ")
				.oS("WHERE IS_COMPUTED = 1 ")
				.oS(") AS cc ")
				.oS("ON ")
				.oS("cc.COLUMN_NAME = c.COLUMN_NAME ")
				.oS("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
				.oS(whereClause);
		DataRowCursor
		 cursor = ExecuteSimpleQuery(sql.ToString(), parameters);
		// ReadColumns is expected to call ReadColumnInfo below for each row of the cursor.
		return ReadColumns(cursor, new ItemList<string>(), catalog, schema, table);
	}
	public override string BuildStatementText(EvdeFen.Sql.SqlStatement statement)
	{
		EvdeFen.Sql.SqlParser parser;
		EvdeFen.Sql.RebuildOptions options;
		string sqlText;
		// Only table and column renames are rewritten; any other ALTER TABLE action falls through
		// to the general build below.
		if (statement != null && statement is EvdeFen.Sql.SqlAlterTableStatement)
		{
			EvdeFen.Sql.SqlAlterTableStatement alterStatement = (EvdeFen.Sql.SqlAlterTableStatement)statement;
			if (alterStatement.GetAlterTableAction() is EvdeFen.Sql.ReNameTableAction)
			{
				EvdeFen.Sql.ReNameTableAction renameTable = (EvdeFen.Sql.ReNameTableAction)alterStatement.GetAlterTableAction();
				// The old name is the full built table name and the new name is only the
				// normalized bare name, both with single quotes doubled so they stay inside the
				// N'...' literals.
				return StringUtil2.QG("EXEC sp_rename N'{0}', N'{1}'", new string[] {
	EscapeQuotes(this.BuildTableName(alterStatement.GetTable())),
	EscapeQuotes(NormalizeIdentifier(renameTable.GetNameToTable().GetName()))
	});
			}
			else if (alterStatement.GetAlterTableAction() is EvdeFen.Sql.ReNameColumnAction)
			{
				EvdeFen.Sql.ReNameColumnAction renameColumn = (EvdeFen.Sql.ReNameColumnAction)alterStatement.GetAlterTableAction();
				// The column is named as table.column with the column bracket-encoded and quoted,
				// as sp_rename expects for a COLUMN rename.
				string
				 columnName = EscapeQuotes(this.BuildTableName(alterStatement.GetTable()) + "." + RebuildOptions.QuoteIdentifierWithDot(EncodeBracketIdentifier(renameColumn.GetSrcColumn().GetColumnName())));
				return StringUtil2.QG("EXEC sp_rename N'{0}', N'{1}', 'COLUMN'", new string[] {
	columnName,
	EscapeQuotes(NormalizeIdentifier(renameColumn.GetNameToColumn().GetColumnName()))
	});
			}
		}
		else if (statement != null && statement is EvdeFen.Sql.SqlSelectStatement && ((EvdeFen.Sql.SqlSelectStatement)statement).GetOffset() > 0 && GetServerVersion().D < 10)
		{
			// A SELECT with an offset is refused when the value GetServerVersion reports is below
			// 10.
			throw ((RealDbDataAccessBase)this).CreateException("The SQLServer 2005 and below does not support OFFSET keyword.");
		}
		parser = new EvdeFen.Sql.SqlParser(statement);
		// The modifier rewrites catalog and schema references in the parsed statement before it is
		// built.
		if (this.CreateQueryModifier() != null)
		{
			this.CreateQueryModifier().Modify(parser);
		}
		EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(SqlServerDialect.Instance);
		// Limit and offset are enabled on a copy only, so the shared RebuildOptions are unchanged;
		// BuildPagedQuery then reads them back from the reparsed text.
		options = RebuildOptions.Clone();
		options.SetUseLimit(true);
		options.SetUseOffset(true);
		builder.SetBuildOptions(options);
		builder.SetStatement(parser.GetStatement());
		sqlText = builder.Build();
		// The built text is parsed again so BuildPagedQuery works on a fresh statement tree and
		// builds with the connection's own options and dialect.
		return BuildPagedQuery(EvdeFen.Sql.SqlParser.Parse(sqlText), RebuildOptions, SqlDialect.GetDialect());
	}
	protected internal override CatalogSchemaModifier CreateQueryModifier()
	{
		return new CatalogSchemaModifier(this, true, true);
	}
	protected internal override EvdeFen.Sql.SpInfo ReadProcedureInfo(DataRowCursor row, string catalog, string schema)
	{
		string procedureSchema = row.GetStringOrDefault("PROCEDURE_SCHEM", schema);
		// Rows whose schema StringUtil2.ch matches against "sys" return null instead of an SpInfo.
		if (StringUtil2.ch("sys", procedureSchema))
		{
			return null;
		}
		string procedureName = row.GetString("PROCEDURE_NAME");
		string procedureType = null;
		// The type is chosen from the last character of the name alone: "MyProc;1" ends in "1" and
		// is read as PROCEDURE, any other ending as FUNCTION.
		if (StringUtil2.cF("1", procedureName.ToCharArray()[procedureName.Length - 1].ToString()))
		{
			procedureType = "PROCEDURE";
		}
		else
		{
			procedureType = "FUNCTION";
		}
		// Removes the two-character suffix, so "MyProc;1" becomes "MyProc".
		return new EvdeFen.Sql.SpInfo(catalog, procedureSchema, TrimProcedureSuffix(procedureName), procedureType, (string)null, (System.Collections.Generic.IList<string>)null);
	}
	protected internal override EvdeFen.Sql.ColumnInfo ReadColumnInfo(DataRowCursor row, ItemList<string> names, string catalog, string schema, string table)
	{
		string
		 tableCatalog = row.GetStringOrDefault("table_catalog", catalog);
		string tableSchema = row.GetStringOrDefault("table_schema", schema);
		string tableName = row.GetStringOrDefault("table_name", table);
		string columnName = row.GetString("column_name");
		string dataTypeName = row.GetString("data_type");
		// Identity columns are forced read-only below, whatever ISREADONLY says.
		bool isIdentity = row.GetIntOrDefault("is_identity", 0) > 0;
		bool isComputed = row.GetInt("IS_COMPUTED") > 0;
		bool isHidden = row.GetInt("IS_HIDDEN") > 0;
		// Prefers datetime_precision, then numeric_precision, then character_maximum_length, with
		// 2000 when all three fall back to their defaults; an nvarchar(50) column gets 50 this
		// way.
		int columnSize = row.GetIntOrDefault("datetime_precision", row.GetIntOrDefault("numeric_precision", row.GetIntOrDefault("character_maximum_length", 2000)));
		int dataType = GetDataType(dataTypeName);
		bool isKey = row.GetIntOrDefault("IS_KEY", 0) == 1;
		// 16 is what GetDataType returns for names it doesn't list, and a negative size, such as
		// the -1 INFORMATION_SCHEMA reports for max-length types, becomes int.MaxValue.
		if (dataType == 16 && columnSize < 0)
		{
			columnSize = int.MaxValue;
		}
		bool isReadOnly = row.GetBool("ISREADONLY");
		if (isIdentity)
		{
			isReadOnly = true;
		}
		string searchable = this.GetIsSearchable(-99, row.GetString("data_type"));
		// The list holds alternating names and values: SystemDataType, then the type name for the
		// code, then isSearchable and its value.
		ItemList<string>
		 properties = new ItemList<string>();
		properties.Add("SystemDataType");
		properties.Add(RealDbDataAccessBase.GetTypeNameByCode(dataType));
		properties.Add("isSearchable");
		properties.Add(searchable);
		// "bit" maps to 3 in GetDataType, so bit columns always report size 1.
		if (dataType == 3)
		{
			columnSize = 1;
		}
		return new EvdeFen.Sql.ColumnInfo(row.GetInt("ordinal_position"), tableCatalog, tableSchema, tableName, columnName, dataType, 0, columnSize,
		 DataTypeSizing.w(dataType, columnSize), row.GetInt("numeric_scale"), isComputed, true, isHidden, StringUtil2.cS(row.GetString("is_nullable"),
		 false), isReadOnly, isKey, isIdentity, (string)null, (string)null, properties);
	}
	protected internal override string GetProviderName()
	{
		return "SQLServerODBC";
	}
	protected internal override DataProvider CreateDialect(string providerName, string connectionString, TypedHashtable<string, string> properties)
	{
		return new OdbcProvider();
	}
	/// <summary>
	/// Bracket-encodes the identifier first, then quotes it and adds the trailing dot through
	/// RebuildOptions.
	/// </summary>
	protected internal string QuoteIdentifier3(string identifier)
	{
		string encoded = EncodeBracketIdentifier(identifier);
		return RebuildOptions.QuoteIdentifierWithDot(encoded);
	}
	public static bool GetParameterDirection(string providerName)
	{
		return !StringUtil2.ge(providerName) && StringUtil2.cF(providerName, "System.Data.Odbc:SQLServer");
	}
	/// <summary>
	/// Paging is rewritten only when the query has both a limit and an offset above zero; otherwise
	/// the statement is built as it is.
	/// </summary>
	private string BuildPagedQuery(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.RebuildOptions options, EvdeFen.Sql.Dialect dialect)
	{
		EvdeFen.Sql.SqlQueryStatement query = parser.GetSelect();
		EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(dialect);
		builder.SetBuildOptions(options);
		if (query != null && query.GetLimit() > 0 && query.GetOffset() > 0)
		{
			// ROW_NUMBER needs an ordering, so a paged query without ORDER BY is refused.
			if (query.GetOrderBy().Size() <= 0)
			{
				throw new System.Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
			}
			int offset = query.GetOffset();
			int limit = query.GetLimit();
			query.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER,
		 (query.GetLimit() + offset) + ""));
			query.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, limit +
		 ""));
			TextBuilder sql = new TextBuilder();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>
			 columns = query.GetColumns();
			sql.oS("SELECT ")
				.oS(JoinQualifiedColumns(columns, "RowConstrainedResult", options))
				.oS(" FROM (SELECT ROW_NUMBER() OVER (")
				.oS(BuildOrderByClause(query, options))
				.oS(") AS RowNum, ");
			// The outer and inner SELECT lists name each column by its alias, qualified by the two
			// derived-table aliases.
			sql.oS(JoinQualifiedColumns(columns, "InnerQueryResult", options))
				.oS(" FROM ");
			// The inner query is a clone stripped of ORDER BY, limit and offset, since the
			// ROW_NUMBER window does the ordering and the WHERE on RowNum does the paging.
			EvdeFen.Sql.SqlQueryStatement innerQuery = (EvdeFen.Sql.SqlQueryStatement)query.Clone();
			innerQuery.SetOrderBy(null);
			innerQuery.SetLimitExpr(null);
			innerQuery.SetOffsetExpr(null);
			sql.oS("(")
				.oS(builder.Build(innerQuery))
				.oS(") AS InnerQueryResult");
			// Keeps rows offset+1 up to offset+limit: offset 20 and limit 10 give RowNum >= 21 AND
			// RowNum < 31, which is rows 21 to 30.
			sql.oS(") AS RowConstrainedResult WHERE RowNum >= ")
				.oS(offset + 1)
				.oS(" AND RowNum < ")
				.oS(limit + offset + 1)
				.oS(" ORDER BY RowNum");
			return sql.ToString();
		}
		return builder.Build(parser.GetStatement());
	}
	/// <summary>
	/// Doubles every single quote so the text fits inside a SQL string literal: O'Brien becomes
	/// O''Brien; a value that StringUtil2.ge holds for is returned unchanged.
	/// </summary>
	private string EscapeQuotes(string text)
	{
		if (StringUtil2.ge(text))
		{
			return text;
		}
		TextBuilder result = new TextBuilder();
		for (int index = 0; index < text.Length; index++)
		{
			char ch = text[index];
			if (ch == '\'')
			{
				result.oS(ch);
			}
			result.oS(ch);
		}
		return result.ToString();
	}
	private string EncodeBracketIdentifier(string identifier)
	{
		try
		{
			// If encoding throws, the error is logged and the identifier is used as given, so
			// statement building goes on.
			return SqlDialect.GetDialect().EncodeIdentifier(identifier, "[", "]");
		}
		catch (System.Exception ex)
		{
			LogMessage(RealDbDataAccessBase.InfoLogLevel, "Unable to encode identity '{0}' string. Error: {1}", new string[] {
	identifier,
	ex.Message
	});
			return identifier;
		}
	}
	/// <summary>
	/// For columns with aliases a and b under alias X, this yields the two quoted pairs X.a, X.b
	/// separated by a comma and space.
	/// </summary>
	private string JoinQualifiedColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, string tableAlias, EvdeFen.Sql.RebuildOptions options)
	{
		TextBuilder result = new TextBuilder();
		foreach (EvdeFen.Sql.SqlColumn column in columns)
		{
			if (result.P() > 0)
			{
				result.oS(", ");
			}
			result.oS(options.QuoteIdentifier(tableAlias))
				.oS(".")
				.oS(options.QuoteIdentifier(column.GetAlias()));
		}
		return result.ToString();
	}
	private string BuildOrderByClause(EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.RebuildOptions options)
	{
		string clause = "ORDER BY ";
		for (int index = 0; index < query.GetOrderBy().Size(); index++)
		{
			string separator = ",";
			EvdeFen.Sql.SqlOrderSpec orderSpec = query.GetOrderBy().Get(index);
			string
			 columnName = options.QuoteIdentifier(orderSpec.GetResolvedColumnName());
			bool ascending = orderSpec.GetOrder() == EvdeFen.Sql.SortOrder.Asc;
			if (index == 0)
			{
				separator = "";
			}
			// Each entry is followed by " ASC " or " DESC " and entries after the first start with
			// a comma, so Name ascending then Id descending gives "ORDER BY Name ASC ,Id DESC "
			// with each name quoted.
			clause = clause + separator + columnName + (ascending ? " ASC " : " DESC ");
		}
		return clause;
	}
	/// <summary>
	/// Tests run in the order shown, and the first test that matches sets the code; "datetime" is
	/// checked before "date", and "bigint" before "int".
	/// </summary>
	private int GetDataType(string typeName)
	{
		if (StringUtil2.cF(typeName, "bit"))
		{
			return 3;
		}
		if (StringUtil2.cF(typeName, "datetimeoffset") || StringUtil2.cF(typeName, "datetime2") || StringUtil2.cF(typeName, "datetime") || StringUtil2.cF(typeName, "smalldatetime"))
		{
			return 6;
		}
		if (StringUtil2.cF(typeName, "date"))
		{
			return 5;
		}
		if (StringUtil2.cF(typeName, "time"))
		{
			return 17;
		}
		if (StringUtil2.cF(typeName, "decimal") || StringUtil2.cF(typeName, "money") || StringUtil2.cF(typeName, "smallmoney") || StringUtil2.cF(typeName, "numeric"))
		{
			return 7;
		}
		if (StringUtil2.cF(typeName, "varbinary") || StringUtil2.cF(typeName, "binary") || StringUtil2.cF(typeName, "hierarchyid") || StringUtil2.cF(typeName, "image") || StringUtil2.cF(typeName, "geography") || StringUtil2.cF(typeName, "timestamp"))
		{
			return 1;
		}
		if (StringUtil2.cF(typeName, "bigint"))
		{
			return 12;
		}
		if (StringUtil2.cF(typeName, "int"))
		{
			return 11;
		}
		if (StringUtil2.cF(typeName, "smallint"))
		{
			return 10;
		}
		if (StringUtil2.cF(typeName, "tinyint"))
		{
			return 2;
		}
		if (StringUtil2.cF(typeName, "real"))
		{
			return 15;
		}
		if (StringUtil2.cF(typeName, "float"))
		{
			return 8;
		}
		if (StringUtil2.cF(typeName, "uniqueidentifier"))
		{
			return 9;
		}
		// Any type name not matched above, including character types, gets 16.
		return 16;
	}
}}
