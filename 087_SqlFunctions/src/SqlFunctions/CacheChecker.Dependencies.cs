using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	// What CacheChecker.cs and CheckCacheStatement.cs (CHECKCACHE) call and no part holds.
	internal static partial class QueryRewriter
	{
		/// <summary>
		/// The candidate time-check columns of a table, in order (CacheChecker takes the first the table has), following the
		/// readable twins at the same place, 088's ProviderHelpers.GetReplicationTimeCheckColumns and 090's
		/// ProviderUtilities.GetReplicationCheckColumns: the connection's ReplicateTimeCheckColumns, then the
		/// ReplicationTimeCheckColumns option (the connection's, else the process's), each a list of entries separated by ','
		/// ("column" for every table, "[table]=col1;col2" for that table, looked up as catalog.schema.table, then schema.table,
		/// then table; a list with an entry for the table gives only that entry's columns). A list that cannot be read is
		/// logged as a warning and gives none.
		/// </summary>
		public static string[] v(IDataConnection connection, SqlTable table, ILogger logger)
		{
			string configured = StringUtil2.cB(connection.GetConnectionProperty("ReplicateTimeCheckColumns"), "");
			string[] defaultList = connection is ProviderConnection2 ? ((ProviderConnection2)connection).GetStringArrayOption(DbOptions.ReplicationTimeCheckColumns, new string[] { "" }) : ConfigHost.b.GetConfigAsStringArray(DbOptions.ReplicationTimeCheckColumns, new string[] { "" });
			string defaults = string.Join(",", defaultList ?? new string[0]);
			string catalog = table.GetCatalog() ?? connection.GetCatalogName();
			string schema = table.GetSchema() ?? connection.GetSchemaName();
			List<string> result = new List<string>();
			try
			{
				result.AddRange(TimeCheckColumns(configured, catalog, schema, table.GetName()));
				result.AddRange(TimeCheckColumns(defaults, catalog, schema, table.GetName()));
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.Log(2, "[ |Q-Id]\t[META|Schema] Engine ", LocalizedMessages2.Format("Warning: {0}", new object[] { StringUtil2.QA(ex) }), "META", "Schema");
				}
			}
			return result.ToArray();
		}

		private static List<string> TimeCheckColumns(string value, string catalog, string schema, string table)
		{
			List<string> plain = new List<string>();
			Dictionary<string, string> byTable = new Dictionary<string, string>();
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			foreach (string item in ListEntries(value ?? ""))
			{
				int eq = item.IndexOf('=');
				string key = (eq < 0 ? item : item.Substring(0, eq)).Trim();
				string entry = eq < 0 ? null : item.Substring(eq + 1).Trim();
				if (key.Length > 1 && key[0] == '"' && key[key.Length - 1] == '"')
				{
					key = key.Substring(1, key.Length - 2);
				}
				if (key.Length == 0)
				{
					continue;
				}
				if (entry == null)
				{
					plain.Add(key);
				}
				else
				{
					SqlTable parsed = AliasHelper.ParseTable(new SqlTokenizer(key));
					byTable[builder.BuildTable(new SqlTable(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName())).ToLowerInvariant()] = entry;
				}
			}
			string[] keys = {
				builder.BuildTable(new SqlTable(catalog, schema, table)).ToLowerInvariant(),
				builder.BuildTable(new SqlTable((string)null, schema, table)).ToLowerInvariant(),
				builder.BuildTable(new SqlTable(table)).ToLowerInvariant() };
			foreach (string lookup in keys)
			{
				string columns;
				if (byTable.TryGetValue(lookup, out columns))
				{
					return new List<string>(columns.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
				}
			}
			return plain;
		}

		/// <summary>The entries of a list separated by ',', a quoted or bracketed name holding commas of its own.</summary>
		private static List<string> ListEntries(string value)
		{
			List<string> entries = new List<string>();
			System.Text.StringBuilder current = new System.Text.StringBuilder();
			char close = '\0';
			foreach (char c in value)
			{
				if (close != '\0')
				{
					if (c == close)
					{
						close = '\0';
					}
				}
				else if (c == '"')
				{
					close = '"';
				}
				else if (c == '[')
				{
					close = ']';
				}
				else if (c == ',')
				{
					entries.Add(current.ToString());
					current.Clear();
					continue;
				}
				current.Append(c);
			}
			entries.Add(current.ToString());
			return entries;
		}
	}

	internal static class SqlParserCheckCacheNames
	{
		/// <summary>The CHECKCACHE statement of a parser, null for another kind, as SqlParser gives GetCache, GetReplicate and the
		/// other statement kinds (088's twin CacheTableStatement.cs calls Parser.GetCheckCache() at the same place).</summary>
		public static SqlCheckCacheStatement GetCheckCache(this SqlParser parser) { return parser.GetStatement() as SqlCheckCacheStatement; }
	}

	internal partial class ParseOptions
	{
		/// <summary>The temporary table's suffix (label, CacheStatementExecutor's TempTableSuffix, which TempTableBulkTransfer
		/// reads with its default "evdefen_d_temp"), under CacheChecker's name: its "evdefen_cc_temp" is 088's TempTableName
		/// at the same place.</summary>
		public string dwh { get { return this.label; } set { this.label = value; } }
	}
}
