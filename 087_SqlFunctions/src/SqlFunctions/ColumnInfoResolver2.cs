using EvdeFen.Sql;
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>
	/// Simple ColumnResolver based exclusively on a ColumnMetadataProvider
	/// </summary>
	internal sealed class ColumnInfoResolver2 : ColumnResolver
	{
		/// <summary>
		/// the statement associated with this resolver
		/// </summary>
		private SqlStatement statement;

		/// <summary>
		/// the SqlTable for the main (non-joined) table in this resolver
		/// </summary>
		private SqlTable mainTable;

		/// <summary>
		/// the Metadata Provider associated with this resolver
		/// </summary>
		TypedHashtable<string, ColumnInfoCollection> metadataProvider;

		/// <summary>
		/// the formula builder
		/// </summary>
		private FormulaBuilder2 formulaBuilder;

		/// <summary>
		/// the FormulaEvaluationContext
		/// </summary>
		private FormulaEvaluationContext evaluationContext;

		/// <summary>
		/// whether to add all columns (for selects)
		/// </summary>
		private bool addAllColumns;

		/// <summary>
		/// initialize with a formula context and a ColumnMetadataProvider
		/// </summary>
		/// <param name="formulaContext"></param>
		/// <param name="sqlStmt"></param>
		/// <param name="metadataProvider"></param>
		/// <param name="addAllColumns"></param>
		public ColumnInfoResolver2(IDataContext formulaContext, SqlStatement sqlStmt, TypedHashtable<string, ColumnInfoCollection> metadataProvider, bool addAllColumns)
		{
			// The statement must not be null here, since its main table is read two lines below;
			// later null checks on it never see null.
			statement = sqlStmt;
			this.metadataProvider = metadataProvider;
			formulaBuilder = new FormulaBuilder2();
			mainTable = sqlStmt.GetTable();
			// The lookup is keyed on the main table, so formula and operation result types resolve
			// unqualified columns against that table's schema.
			evaluationContext = new MetadataLookup(formulaContext, sqlStmt, mainTable, metadataProvider);
			this.addAllColumns = addAllColumns;
		}

		/// <summary>
		/// resolve the metadata information for a column
		/// </summary>
		/// <param name="table">(optional) the table the column was intended for or null</param>
		/// <param name="column">the column to be resolved</param>
		public override ColumnInfo ResolveColumn(SqlTable table, SqlColumn column)
		{
			// Formulas are tested before constants and operations, and any other column kind is
			// treated as a plain table column.
			if (column is SqlFormulaColumn)
			{
				return ResolveFormula(((SqlFormulaColumn)column));
			}
			else if (column is SqlConstantColumn)
			{
				return ResolveConstant(((SqlConstantColumn)column));
			}
			else if (column is SqlOperationColumn)
			{
				return ResolveOperation(((SqlOperationColumn)column));
			}
			else
			{
				return ResolveTableColumn(table, column);
			}
		}

		/// <summary>
		/// Add the metadata info for a table constant
		/// </summary>
		/// <param name="constantColumn">the table constant column</param>
		private ColumnInfo ResolveConstant(SqlConstantColumn constantColumn)
		{
			// The constant is evaluated once so its data type drives size, precision and scale
			// alike.
			SqlValue val = constantColumn.Evaluate();

			int size = DataTypeSizing.GetColumnSize(val.GetDataType());
			// Precision is derived from the size just computed, so size must be taken first.
			int precision = DataTypeSizing.GetPrecision(val.GetDataType(), size);
			int scale = DataTypeSizing.GetScale(val.GetDataType());

			// Computed columns carry no ordinal, catalog, schema or base table name because no
			// source table column backs them.
			ColumnInfo ci = new ColumnInfo(
				-1, /* ordinal */
				"", /* no catalog name */
				"", /* no schema name */
				null, /* no column name could be assigned */
				null, /* no table name could be assigned */
				constantColumn.GetColumnName(), /* column name */
				constantColumn.GetAlias(),
				val.GetDataType(),
				0, /* length */
				size,
				precision,
				scale,
				false, /* nullable */
				false, /* read only */
				false, /* writable */
				true, /* searchable */
				true, /* auto increment */
				false, /* key column */
				false, /* unique */
				(string)null,
				(string)null,
				(System.Collections.Hashtable)null);

			return ci;
		}

		/// <summary>
		/// Add the metadata info for a column operation
		/// </summary>
		/// <param name="operationColumn">the column operation</param>
		private ColumnInfo ResolveOperation(SqlOperationColumn operationColumn)
		{
			// The builder's result is cast, so an operation column must build into an
			// ArithmeticFormula or this throws InvalidCastException.
			ArithmeticFormula opCol = (ArithmeticFormula)formulaBuilder.Build(operationColumn);
			// Result types are computed through the evaluation context, so any column references
			// inside the operation are looked up in the metadata provider.
			ResultDataType rt = opCol.GetResultDataType(evaluationContext);

			ColumnInfo ci = new ColumnInfo(
				-1, /* ordinal */
				"", /* no catalog name */
				"", /* no schema name */
				null, /* no column name could be assigned */
				null, /* no table name could be assigned */
				operationColumn.GetColumnName(), /* column name */
				operationColumn.GetAlias(),
				rt.DataType,
				0, /* length */
				rt.ColumnSize,
				rt.Precision,
				rt.Scale,
				false, /* nullable */
				false, /* read only */
				false, /* writable */
				true, /* searchable */
				true, /* auto increment */
				false, /* key column */
				false, /* unique */
				(string)null,
				(string)null,
				(System.Collections.Hashtable)null);

			return ci;
		}

		/// <summary>
		/// Add the metadata info for a formula
		/// </summary>
		/// <param name="formulaColumn">the formula to add</param>
		private ColumnInfo ResolveFormula(SqlFormulaColumn formulaColumn)
		{
			// A formula column must build into a FunctionFormula or the cast throws.
			FunctionFormula col = (FunctionFormula)formulaBuilder.Build(formulaColumn);
			ResultDataType rt = col.GetResultDataType(evaluationContext);

			ColumnInfo ci = new ColumnInfo(
				-1, /* ordinal */
				"", /* no catalog name */
				"", /* no schema name */
				null, /* no column name could be assigned */
				null, /* no table name could be assigned */
				formulaColumn.GetColumnName(), /* column name */
				formulaColumn.GetAlias(),
				rt.DataType,
				0, /* length */
				rt.ColumnSize,
				rt.Precision,
				rt.Scale,
				false, /* nullable */
				false, /* read only */
				false, /* writable */
				true, /* searchable */
				true, /* auto increment */
				false, /* key column */
				false, /* unique */
				(string)null,
				(string)null,
				(System.Collections.Hashtable)null);

			return ci;
		}

		/// <summary>
		/// Add an individual column
		/// </summary>
		/// <param name="table">(optional) the table the column was intended for or null</param>
		/// <param name="column">the column to add</param>
		private ColumnInfo ResolveTableColumn(SqlTable table, SqlColumn column)
		{
			SqlTable useTable;

			// figure out which table the column was defined on
			if (column.GetTable() != null)
			{
				// table parameter overrides the sqlstatement table
				useTable = statement.GetResolvedTable(column.GetTable().GetAlias());
			}
			else
				if (table != null)
			{
				//this is the main table so use the alias that was set...
				useTable = statement.GetResolvedTable(table.GetAlias());
			}
			else
			{
				// this is the main table so use the table alias that was set...
				useTable = mainTable;
			}

			string validTableName = useTable.GetValidName();
			// Provider keys are matched in lower case, so lookups ignore the case used in the
			// statement.
			string validTableNameLower = validTableName.ToLower();

			// see if the table exists in the schema collection
			if (metadataProvider.ContainsKey(validTableNameLower))
			{
				// set the schema from the metadata provider
				ColumnInfoCollection providerTable = metadataProvider.Get(validTableNameLower);

				string useColumnName = column.GetColumnName();

				// verify that the column the user specifies actually exists...
				if ((providerTable != null) && (providerTable.HasColumn(useColumnName)))
				{
					ColumnInfo localInfo = providerTable.GetColumnByName(useColumnName);

					// In a join a fresh copy is built with the full table identifier and cleared
					// flags, so the shared provider entry is never altered; the extra info is
					// cloned for the same reason.
					if (statement != null && statement.IsJoinQuery())
					{
						// in a join query we want to return the full table identifier that was resolved...
						return new ColumnInfo(-1, /* ordinal */
							localInfo.GetCatalogName(), /* catalog name */
							localInfo.GetSchemaName(), /* schema name */
							localInfo.GetTableName(), /* table name */
							localInfo.GetColumnName(), /* column name */
							localInfo.GetDataType(), /* data type */
							0, /* length */
							localInfo.GetColumnSize(),
							localInfo.GetPrecision(),
							localInfo.GetScale(),
							false, /* nullable */
							false, /* read only */
							false, /* writable */
							true, /* searchable */
							false, /* auto increment */
							false, /* key column */
							false, /* unique */
							localInfo.GetDescription(),
							localInfo.GetReference(),
							InfoUtilities.CloneExtraInfo(localInfo));
					}

					// otherwise return the metadata as is
					return localInfo;
				}
				else
				{
					// An unknown column in a known table gets a placeholder with size 2000 only
					// when all columns are wanted; otherwise it falls through to null.
					if (addAllColumns == true)
					{
						//we failed to validate the column - at this point, just add it as non-existant...
						return new ColumnInfo(-1, /* ordinal */
						   "", /* no catalog name */
						   "", /* no schema name */
						   validTableName, /* table name */
						   useColumnName, /* column name */
						   16, /* data type */
						   0, /* length */
						   2000,
						   0, /* precision */
						   0, /* scale */
						   false, /* nullable */
						   false, /* read only */
						   false, /* writable */
						   true, /* searchable */
						   true, /* auto increment */
						   false, /* key column */
						   false, /* unique */
						   (string)null,
						   (string)null,
						   (System.Collections.Generic.IList<string>)null);
					}
				}
			}

			// Null means the column could not be resolved: the table is absent from the provider,
			// or the column is unknown and placeholders are off.
			return null;
		}
	} /* class */
}
