using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// An evaluation context which uses the ColumnMetadataProvider to find and use columns
	/// for evaluation (Result Data Types) during metadata generation.
	/// </summary>
	internal sealed class MetadataLookup : ProviderFormulaContext
	{
		/// <summary>
		/// The metadata provider that will be used by the evaluation context
		/// </summary>
		private TypedHashtable<string, ColumnInfoCollection> metadataProvider;

		/// <summary>
		/// The table the schema information is for
		/// </summary>
		private string defaultTableName;

		/// <summary>
		/// Construct the metadata object
		/// </summary>
		/// <param name="context">The evaluation context from the connection</param>
		/// <param name="statement">The statement being evaluated</param>
		/// <param name="table">The main table of the statement</param>
		/// <param name="schema">The Column Metadata Provider</param>
		public MetadataLookup(IDataContext context, SqlStatement statement, SqlTable table, TypedHashtable<string, ColumnInfoCollection> schema) : base(context, statement, null)
		{
			// Stored in lower case to match the provider's keys; a missing main table leaves
			// unqualified columns unresolvable.
			defaultTableName = table != null ? table.GetValidName().ToLower() : null;
			metadataProvider = schema;
		}

		/// <summary>
		/// Implements EvaluationContext.GetMetadata. If the Metadata Provider holds the table
		/// of the column it is used to resolve the column, otherwise
		/// null is returned.
		/// </summary>
		/// <param name="column">The column to resolve</param>
		public override ColumnInfo GetMetadata(SqlColumn column)
		{
			string tableName = defaultTableName;

			SqlTable t = column.GetTable();
			if (t != null)
			{
				// A table qualifier on the column overrides the default table name.
				tableName = t.GetValidName().ToLower();
			}

			// Without a table name there is nothing to look up, so null is returned.
			if (!StringUtil2.IsNullOrWhitespace(tableName))
			{
				if (metadataProvider.ContainsKey(tableName))
				{
					ColumnInfoCollection schema = metadataProvider.Get(tableName);

					int ordinal = -1;

					// alias cannot be validated, only column name...
					if (column.HasAlias())
					{
						// When an alias is present it is ignored and the column name is
						// matched.
						ordinal = schema.IndexOfColumn(column.GetColumnName(), null);
					}
					else
					{
						ordinal = schema.IndexOfColumn(column.GetColumnName(), null);
					}

					// A negative ordinal means no match, which yields null rather than an
					// exception.
					if (ordinal > -1)
					{
						return schema.GetColumnInfoAt(ordinal);
					}
				}
			}

			return (null);
		}
	} /* class */
}
