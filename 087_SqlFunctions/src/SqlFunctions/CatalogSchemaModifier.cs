/*
 * Rewrites a parsed SQL statement tree for a provider. Table references lose their catalog or
 * schema unless the matching keep flag is set. Column definitions get their type, size and scale
 * from a TypeResolver mapping. All column and table visits go through AdjustTable. Column
 * definitions go through ResolveTypeDefinition, which throws a provider error for a type with no
 * mappings.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
internal class CatalogSchemaModifier : SqlModifier
{
	protected internal RealDbDataAccessBase TypeResolver;

	private bool keepCatalog;

	private bool keepSchema;

	public CatalogSchemaModifier(RealDbDataAccessBase typeResolver, bool keepCatalog, bool keepSchema)
	{
		TypeResolver = typeResolver;
		this.keepCatalog = keepCatalog;
		this.keepSchema = keepSchema;
	}

	/// <summary>
	/// Wildcard and general columns are rebuilt around the adjusted table. They keep their name and
	/// value expression, and they keep their alias only when HasAlias is true. Any other column
	/// kind goes straight to the base visitor.
	/// </summary>
	protected override SqlColumn Visit(SqlColumn column)
	{
		if (column is SqlWildcardColumn)
		{
			SqlWildcardColumn wildcardColumn = (SqlWildcardColumn)column;
			return new SqlWildcardColumn(AdjustTable(wildcardColumn.GetTable()));
		}
		if (column is SqlGeneralColumn)
		{
			SqlGeneralColumn generalColumn = (SqlGeneralColumn)column;
			if (generalColumn.HasAlias())
			{
				return new SqlGeneralColumn(AdjustTable(generalColumn.GetTable()), generalColumn.GetColumnName(), generalColumn.GetAlias(), generalColumn.GetValueExpr());
			}
			return new SqlGeneralColumn(AdjustTable(generalColumn.GetTable()), generalColumn.GetColumnName(), null, generalColumn.GetValueExpr());
		}
		return base.Visit(column);
	}

	protected override SqlTable Visit(SqlTable table)
	{
		return base.Visit(AdjustTable(table));
	}

	protected override SqlColumnDefinition Visit(SqlColumnDefinition definition)
	{
		if (!StringUtil2.ge(definition.DataType))
		{
			// Runs only when StringUtil2.ge is false for DataType. The definition is changed in
			// place from elements 0, 1 and 2 of the returned array.
			string[] array = ResolveTypeDefinition(definition.DataType, definition.ColumnSize, definition.Scale, definition.IsKey);
			definition.DataType = array[0];
			definition.ColumnSize = array[1];
			definition.Scale = array[2];
		}
		return base.Visit(definition);
	}

	protected virtual string[] ResolveTypeDefinition(string dataType, string columnSize, string scale, bool isKey)
	{
		ObjectList mappings = TypeResolver.GetTypeMappingsByName(dataType);
		if (mappings == null || mappings.GetCount() == 0)
		{
			throw ProviderMessages.CreateError("SQLServerDataAccess", "The data type {0} is not supported in DDL statement.", dataType);
		}
		int size = StringUtil2.z(columnSize, -2);
		// A size of -1 becomes int.MaxValue, so only mappings with that ColumnSize count as
		// fitting.
		if (size == -1)
		{
			size = int.MaxValue;
		}
		ColumnTypeInfo best = null;
		for (int i = 0; i < mappings.GetCount(); i++)
		{
			if (best == null)
			{
				best = (ColumnTypeInfo)mappings.Fetch(i);
				continue;
			}
			ColumnTypeInfo candidate = (ColumnTypeInfo)mappings.Fetch(i);
			// Keeps the smallest mapping that fits, starting from the first; if none fits, the
			// first stays. Example with size 100 and mappings 50, 8000, 4000: 8000 replaces 50
			// because 50 is too small. Then 4000 replaces 8000 because it is smaller and still
			// fits.
			if (size <= candidate.ColumnSize && (size > best.ColumnSize || candidate.ColumnSize < best.ColumnSize))
			{
				best = candidate;
			}
		}
		return RealDbDataAccessBase.GetTypeArguments(best, columnSize, scale);
	}

	private SqlTable AdjustTable(SqlTable table)
	{
		if (table != null)
		{
			string text = table.GetCatalog();
			string text2 = table.GetSchema();
			if (!keepCatalog)
			{
				text = null;
			}
			if (!keepSchema)
			{
				text2 = null;
			}
			// A copy carrying every other part of the table is built only when StringUtil2.ch
			// finds a changed catalog or schema. Otherwise the same instance is returned.
			if (!StringUtil2.ch(text, table.GetCatalog()) || !StringUtil2.ch(text2, table.GetSchema()))
			{
				return new SqlTable(text, text2, table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
			}
			return table;
		}
		return table;
	}
}
}
