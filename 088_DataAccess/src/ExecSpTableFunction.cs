/*
 * Runs a SELECT over the ExecSP table-valued function by turning its arguments into a
 * stored-procedure CALL. The first argument names the procedure and the rest are its inputs.
 * Execute first copies the argument list and the parsed procedure table into fields, and every
 * later step reads those fields. In mode 2 it first tries to build the result set from procedure
 * parameter metadata alone. Otherwise it builds "CALL name (?, ...)" with one placeholder per
 * input, binds the evaluated inputs as parameters and runs the call through
 * StoredProcedureStatement.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess {
internal sealed class ExecSpTableFunction : ExecStatementBase
{
	/// <summary>
	/// Procedure table parsed from the first function argument. It is set by
	/// PrepareTableValueFunction and read when building parameters and the mode-2 result set.
	/// </summary>
	private SqlTable procedureTable;

	/// <summary>
	/// Full procedure name, spliced verbatim into the CALL text by BuildCallParser.
	/// </summary>
	private string procedureName;

	/// <summary>
	/// The whole argument list. Index 0 holds the procedure name, so input values start at index 1.
	/// </summary>
	private SqlCollection<SqlExpression> functionValues;

	public ExecSpTableFunction(ProviderConnection connection) : base(connection)
	{
	}

	/// <summary>
	/// PrepareTableValueFunction must run first, because every later step reads the fields it sets.
	/// </summary>
	public override IResultSet Execute(int mode)
	{
		PrepareTableValueFunction();
		// In mode 2 a non-null result from ResolveResultSet is returned without calling the
		// procedure. Null, which happens when no column info was built and
		// EnableExecSpSchemaOnlyQuery is on, falls through to a real call.
		if (mode == 2)
		{
			IResultSet resultSet = ResolveResultSet(connection, query.GetQuery(), procedureTable);
			if (resultSet != null)
			{
				return resultSet;
			}
		}
		// The CALL parser is wrapped with the original query's command type, query id and batch
		// id.
		SQLQuery sqlQuery = new SQLQuery(BuildCallParser(), query.GetCommandType(), query.GetQueryId(), query.GetBatchId());
		// Stored in the base-class field and then handed to XOP, so both see the same collection.
		base.parameters = PrepareParameters();
		StoredProcedureStatement statement = new StoredProcedureStatement();
		statement.J(connection);
		statement.XOF(sqlQuery.GetQuery());
		statement.k(1);
		statement.ZP();
		return statement.XOP(base.parameters);
	}

	/// <summary>
	/// Evaluates the expression to a string, rejects null or empty, parses it with TableNameParser
	/// and copies its catalog, schema and name into a new SqlTable.
	/// </summary>
	public static SqlTable ParseProcedureTable(SqlExpression expression)
	{
		string valueAsString = expression.Evaluate().GetValueAsString(null);
		if (StringUtil.IsNullOrEmpty(valueAsString))
		{
			throw ErrorFactory.Y("ExecSP", "The first parameter of TabelValueFunction ExecSP should be the procedure name.");
		}
		SqlTable value = TableNameParser.V(new SqlTokenizer(valueAsString));
		return new SqlTable(value.GetCatalog(), value.GetSchema(), value.GetName());
	}

	/// <summary>
	/// Builds a table result set whose columns come from the selected columns matched against
	/// procedure parameters. No procedure call is made here.
	/// </summary>
	public static IResultSet ResolveResultSet(ProviderConnection connection, SqlParser parser, SqlTable table)
	{
		SqlCollection<SqlColumn> columns = parser.GetSelect().GetColumns();
		ColumnInfoCollection columnInfos = BuildColumnInfos(connection, table, columns);
		// Nothing matched. This can happen when a wildcard meets a procedure with no type-6
		// parameters. The connection setting decides between returning null, so the caller
		// executes the call, and throwing.
		if (columnInfos.GetCount().Length == 0)
		{
			if (connection.GetBoolSetting("EnableExecSpSchemaOnlyQuery", false))
			{
				return null;
			}
			throw ErrorFactory.Y("Core", "The procedure '{0}' is dynamic and must be executed multiple times to determine its outputs. Enable the '{1}' connection property if you want to allow this.", table.GetName(), "EnableExecSpSchemaOnlyQuery");
		}
		return new ResultSetBuilder(connection, null).CreateTableResultSet(columnInfos, null, table);
	}

	/// <summary>
	/// Maps each selected column to procedure parameters whose GetParamType is 6. A wildcard
	/// appends all of them, numbered 0, 1, 2 in match order. A named column takes the first such
	/// parameter whose name equals its alias by StringUtil.Iq, and its ordinal is that parameter's
	/// index in the full list. With parameters [a (type 1), x (6), y (6)], "*" yields ordinals 0
	/// and 1, while selecting y yields ordinal 2. Repeated selections append repeated entries.
	/// </summary>
	private static ColumnInfoCollection BuildColumnInfos(ProviderConnection connection, SqlTable table, SqlCollection<SqlColumn> columns)
	{
		ProcedureParameterCollection procedureParameters = connection.ListProcedureParameters(table.GetCatalog(), table.GetSchema(), table.GetName());
		ColumnInfoCollection columnInfos = new ColumnInfoCollection();
		foreach (SqlColumn sqlColumn in columns)
		{
			if (sqlColumn is SqlWildcardColumn)
			{
				int num = 0;
				foreach (SpParameterInfo current in procedureParameters.GetParameters())
				{
					if (current.GetParamType() == 6)
					{
						columnInfos.Append(new MetaInfo(num++, current.GetCatalogName(), current.GetSchemaName(), current.GetProcedureName(), current.GetProcedureName(), current.GetParameterName(), current.GetParameterName(), current.GetDataType(), 0, current.GetColumnSize(), current.GetPrecision(), current.GetScale(), false, false, false, true, true, false, false, null, null, null));
					}
				}
			}
			else
			{
				string alias = sqlColumn.GetAlias();
				string alias2 = sqlColumn.GetAlias();
				bool flag = false;
				for (int i = 0; i < procedureParameters.Y(); i++)
				{
					SpParameterInfo spParameterInfo = procedureParameters.b(i);
					if (spParameterInfo.GetParamType() != 6 || !StringUtil.Iq(spParameterInfo.GetParameterName(), alias))
					{
						continue;
					}
					columnInfos.Append(new MetaInfo(i, spParameterInfo.GetCatalogName(), spParameterInfo.GetSchemaName(), spParameterInfo.GetProcedureName(), spParameterInfo.GetProcedureName(), alias, alias2, spParameterInfo.GetDataType(), 0, spParameterInfo.GetColumnSize(), spParameterInfo.GetPrecision(), spParameterInfo.GetScale(), false, false, false, true, true, false, false, null, null, null));
					flag = true;
					break;
				}
				// A named column with no matching type-6 parameter fails the whole query.
				if (!flag)
				{
					throw ErrorFactory.Y(string.Empty, "The column [{0}] does not exist.", alias);
				}
			}
		}
		return columnInfos;
	}

	/// <summary>
	/// Reads the value list of the FROM table's table-valued function. It requires at least one
	/// value and a non-empty first value, then fills the three fields.
	/// </summary>
	private void PrepareTableValueFunction()
	{
		SqlCollection<SqlExpression> values = query.GetQuery().GetSelect().GetTable().GetTableValueFunction()
			.GetValues();
		if (values.Size() < 1)
		{
			throw ErrorFactory.Y("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.");
		}
		if (StringUtil.IsNullOrEmpty(values.Get(0).Evaluate().GetValueAsString(null)))
		{
			throw ErrorFactory.Y("ExecSP", "The first parameter of TableValueFunction ExecSP should be the procedure name.");
		}
		// ParseProcedureTable repeats the empty-name check. It is reached only after the check
		// above has passed.
		procedureTable = ParseProcedureTable(values.Get(0));
		procedureName = procedureTable.GetFullName();
		functionValues = values;
	}

	/// <summary>
	/// Builds one "?" per argument after the name, comma-separated. Values (name, 5, 'x') give
	/// "CALL name (?, ?)", and a lone name gives "CALL name ()". The dialect comes from the
	/// connection.
	/// </summary>
	private SqlParser BuildCallParser()
	{
		TextBuffer textBuffer = new TextBuffer();
		textBuffer.Append("CALL ");
		textBuffer.Append(procedureName);
		textBuffer.Append(" (");
		for (int i = 1; i < functionValues.Size(); i++)
		{
			if (i != 1)
			{
				textBuffer.Append(", ");
			}
			textBuffer.Append("?");
		}
		textBuffer.Append(")");
		SqlTokenizer tokenizer = new SqlTokenizer(textBuffer.ToString());
		return new SqlParser(textBuffer.ToString(), new SqlCallSPStatement(tokenizer, connection.GetDialect()), StatementType.CALL);
	}

	/// <summary>
	/// Builds positional parameters named "1", "2", ... to line up with the placeholders from
	/// BuildCallParser.
	/// </summary>
	private QueryParameterCollection PrepareParameters()
	{
		ProcedureParameterCollection procedureParameters = GetProcedureParameters(procedureTable.GetCatalog(), procedureTable.GetSchema(), procedureTable.GetName());
		// More inputs than the procedure declares is an error, while fewer are accepted. Against 3
		// declared parameters, 5 values (the name plus 4 inputs) give 4 > 3 and throw. The message
		// reports 4, counting the name slot.
		if (functionValues.Size() - 1 > procedureParameters.Y())
		{
			throw ErrorFactory.Y("TableValueFunction", "Invalid parameters. The table value function {'0'} should have no more than {1} parameters.", procedureTable.GetName(), procedureParameters.Y() + 1);
		}
		QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
		for (int i = 1; i < functionValues.Size(); i++)
		{
			SqlValue sqlValue = functionValues.Get(i).Evaluate();
			// A SQL NULL value becomes a CLR null. Any other value passes its original,
			// unconverted value.
			object val = ((sqlValue.GetValueType() == SqlValueType.NULL) ? null : sqlValue.GetOriginalValue());
			QueryParameter queryParameter = new QueryParameter(i + string.Empty, val);
			// The connection's time formats are attached so date and time strings can be read by
			// the provider.
			queryParameter.SetSourceDateTimeFormats(connection.GetTimeFormats());
			queryParameterCollection.Add(queryParameter);
		}
		return queryParameterCollection;
	}

	/// <summary>
	/// Any failure listing the procedure fields is rethrown as a ProviderException tagged "ExecSP",
	/// keeping the original as inner exception.
	/// </summary>
	private ProcedureParameterCollection GetProcedureParameters(string catalog, string schema, string name)
	{
		try
		{
			return connection.ListProcedureFields(catalog, schema, name);
		}
		catch (Exception ex)
		{
			throw new ProviderException("ExecSP", ExceptionMessages.J(ex), ex);
		}
	}
}
}
