using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>k: ProviderConnection2.Disconnect2 resets the first retrying layer of the access chain, as 089's twin
	/// ODataConnection2.CloseSession does at the same place with RetryingDataAccess.X (its Reset).</summary>
	internal sealed partial class RetryingDataAccess2
	{
		public void k() { Reset(); }
	}

	/// <summary>L: the errors of the rows that a batch update failed on, which BulkTransferBase puts in front of its message
	/// when a row cannot be cached, as 088's twin RowWriterBase does at the same place with RealDbDataAccess.GetErrorMessages
	/// (the same body as GetUpdateErrors, the only member without parameters that gives them).</summary>
	internal abstract partial class RealDbDataAccessBase
	{
		internal string L() { return this.GetUpdateErrors(); }
	}

	/// <summary>qt: whether ViewAwareDataAccess writes the catalog, schema and view names of its views in upper case
	/// (StringUtil2.gs), the connection's UpperCaseIdentifiers, the only one of its flags that says so.</summary>
	internal partial class ConnectionSettings
	{
		public bool qt() { return this.UpperCaseIdentifiers(); }
	}

	/// <summary>GetTypeConverter: the converter with which UnionSelectReader turns a bottom row's values into the top
	/// columns' types, as 088's twin UnionResultReader takes the query context's GetEvaluator(false) at the same place;
	/// 087's QueryContext.GetFormatter(false) gives the connection's GetNamingRules.</summary>
	internal static class DataContextShortNameCalls
	{
		public static ConnectionTypeConverter GetTypeConverter(this IDataContext context) { return context.GetNamingRules(); }

		/// <summary>QueryPlan.D: a pushed-down statement run through the plan (PushdownReader's vertically sliced query), Execute,
		/// the plan's only member with those five parameters and a result set; the session is passed as the data access it is.</summary>
		public static EvdeFen.Sql.IResultSet D(this QueryPlan plan, EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int option, EvdeFen.Sql.IDataAccess session, IDataContext context)
		{
			return plan.Execute(statement, parameters, option, (IDataSession)session, context);
		}
	}

	/// <summary>MT: the foreign keys that a column's reference names (ProviderConnection2.GetReferenceForeignKeys), following
	/// the readable twin at the same place, 088's ProviderHelpers.ParseForeignKeys (090's ProviderUtilities.GetForeignKeys is
	/// the same): comma-separated references, each an optional "name =" and a dotted [[[catalog.]schema.]table.]column read
	/// from the right; the key names by SqlMetadataHelpers' BuildPrimaryKeyName and BuildForeignKeyNameFull (the column's
	/// four names, then the referenced ones, as the twins order them); the key sequence counted per key name in counts.</summary>
	internal static partial class QueryRewriter
	{
		public static ForeignKeyInfo[] MT(ColumnInfo column, SynchronizedHashtable counts)
		{
			string reference = column.GetReference();
			if (StringUtil2.IsNullOrEmpty(reference))
			{
				return SqlMetadataHelpers.EmptyForeignKeys;
			}
			ItemList<ForeignKeyInfo> keys = new ItemList<ForeignKeyInfo>();
			SqlTokenizer tokenizer = new SqlTokenizer(reference);
			for (;;)
			{
				string keyName = null;
				SqlCollection<string> parts = new SqlCollection<string>(4);
				SqlToken token = tokenizer.NextIdentifier();
				SqlToken next = tokenizer.LookaheadToken2();
				if (next.Kind == TokenKind.Operator && next.Value.Equals("="))
				{
					keyName = token.Value;
					tokenizer.NextToken();
					token = tokenizer.NextIdentifier();
				}
				do
				{
					parts.Add(token.Value);
					token = tokenizer.LookaheadToken2();
					if (!token.Equals(SqlToken.Dot))
					{
						break;
					}
					tokenizer.NextToken();
					token = tokenizer.NextIdentifier();
				}
				while (token != null && !token.IsEmpty());
				int count = parts.Size();
				string columnName = count > 0 ? parts.Get(count - 1) : null;
				string table = count > 1 ? parts.Get(count - 2) : null;
				string schema = count > 2 ? parts.Get(count - 3) : null;
				string catalog = count > 3 ? parts.Get(count - 4) : null;
				string primaryKeyName = SqlMetadataHelpers.BuildPrimaryKeyName(catalog, schema, table, columnName);
				if (StringUtil2.IsNullOrEmpty(keyName))
				{
					keyName = SqlMetadataHelpers.BuildForeignKeyNameFull(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), catalog, schema, table, columnName);
				}
				short sequence = 1;
				if (counts.GetValue(keyName) != null)
				{
					sequence += (short)counts.GetValue(keyName);
				}
				counts.Put(keyName, sequence);
				keys.Add(new ForeignKeyInfo(sequence, catalog, schema, table, columnName, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), primaryKeyName, keyName, 7, null));
				if (token == null || !token.Value.Equals(","))
				{
					break;
				}
				tokenizer.NextToken();
			}
			return keys.ToArray();
		}
	}

	/// <summary>Configure: the step in which RealDbDataAccessBase.OpenConnection lets its cache settings hand it a connection
	/// and say who owns it (088's twin RealDbDataAccess does the same through IRecordWriter.WriteRecord, which nothing
	/// implements). CacheSettings holds no state and has no subclass, so it leaves the wrapper as given: the connection
	/// passed in, owned and default, as the path without settings has it (CacheSettings got the word partial).</summary>
	internal partial class CacheSettings
	{
		public virtual void Configure(ConnectionWrapper connection)
		{
		}
	}

	/// <summary>Reserve: the row's capacity set up front when every column of a result is read (ResultRowSet.CreateRow), as
	/// 088's twin RowSet.ReadRow does at the same place ("the row's capacity is set up front"): ItemList's SetCapacity.</summary>
	internal abstract partial class ExpressionGroup
	{
		public void Reserve(int count) { this.SetCapacity(count); }
	}
}
