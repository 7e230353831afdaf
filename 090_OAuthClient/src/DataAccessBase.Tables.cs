// 087's RealDbDataAccessBase (SqlFunctions/RealDbDataAccessBase.cs): the tables of the cache database (GetTables over
// the Tables schema collection, read by 087's DataRowCursor) and the quoting of an identifier; with the helpers
// ReplicationCDC names for 088's twin calls (CdcReplicatorBase: StringUtil.IG and MO, its warning level).
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class DataAccessBase
	{
		// 087's RealDbDataAccessBase.GetTables: tables then views (both when no type is given); a name keeps its first match, without case.
		public virtual TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			Us();
			Y(string.Format("Invoking getTables({0}, {1})", catalog, schema), amf);
			TableInfo[] tables = new TableInfo[0];
			TableInfo[] views = new TableInfo[0];
			foreach (string type in tableTypes ?? new string[] { "TABLE", "VIEW" })
			{
				if (string.Equals("TABLE", type, StringComparison.OrdinalIgnoreCase))
				{
					tables = GetTables(catalog, schema, true);
				}
				if (string.Equals("VIEW", type, StringComparison.OrdinalIgnoreCase))
				{
					views = GetTables(catalog, schema, false);
				}
			}
			ItemList<TableInfo> all = new ItemList<TableInfo>(tables);
			all.AddRange(views);
			if (StringUtil2.Tk(table))
			{
				return all.ToArray();
			}
			TableInfo match = all.Find(t => string.Equals(t.GetTableName(), table, StringComparison.OrdinalIgnoreCase));
			return match == null ? new TableInfo[0] : new TableInfo[] { match };
		}

		// 087's RealDbDataAccessBase.ReadTableInfos and ReadTables: the base tables or the views of the Tables collection.
		protected internal virtual TableInfo[] GetTables(string catalog, string schema, bool tables)
		{
			RecordReader reader = new RecordReader(anr.GetSchema("Tables", new string[] { catalog, schema, null, tables ? "BASE TABLE" : "VIEW" }));
			return B(reader, catalog, schema, tables);
		}

		// 087's RealDbDataAccessBase.ReadTables (SqliteDataAccess calls it B).
		protected internal TableInfo[] B(RecordReader reader, string catalog, string schema, bool tables)
		{
			Y(string.Format("Invoking getTables({0}, {1}, {2})", catalog, schema, tables), amf);
			ItemList<TableInfo> result = new ItemList<TableInfo>();
			while (reader.E())
			{
				TableInfo info = new TableInfo(GetCatalogName(reader), GetSchemaName(reader), reader.q("table_name"), tables ? "TABLE" : "VIEW", null, null, false, null);
				Y(string.Format("TableInfo Catalog:{0}, Schema:{1}, Name:{2}", info.GetCatalogName(), info.GetSchemaName(), info.GetTableName()), amf);
				result.Add(info);
			}
			Y("Success getTables. tableCount:" + result.Count, amf);
			return result.ToArray();
		}

		// 087's RealDbDataAccessBase.QuoteIdentifier (the rebuild options' quotes, a close quote inside doubled).
		protected internal string hQ(string identifier) => BuildOptions.QuoteIdentifierWithDot(SqlFunctions.QuoteHelper.FormatIdentifier(identifier, BuildOptions));

		// 087's RealDbDataAccessBase.QuoteIdentifier, under ReplicationCDC's name.
		protected internal string quoteIdentifier(string identifier) => hQ(identifier);
	}

	public static partial class StringUtil2
	{
		// 088's StringUtil.IG (ReplicationCDC): the position of a text in an array, without case; -1 when absent.
		public static int indexOf(string[] items, string item) => items == null ? -1 : Array.FindIndex(items, x => string.Equals(x, item, StringComparison.OrdinalIgnoreCase));

		// 088's StringUtil.MO (ReplicationCDC): the items of an array as a list.
		public static ItemList<string> getStartList(string[] items) => new ItemList<string>(items ?? new string[0]);
	}

	internal static partial class LogLevel
	{
		// ReplicationCDC's level of a warning (088's CdcReplicatorBase logs it at 5).
		public const int WARN = 5;
	}
}
