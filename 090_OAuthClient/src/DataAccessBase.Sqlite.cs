using System;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal partial class ConnectionSettings7
	{
		// 087's ProviderOptions.IsEnabled, SupportedTypes and UseQuotedIdentifiers.
		public bool W = true;
		public string[] X;
		public bool P;
	}

	internal partial class ConnectionTarget
	{
		// 087's DataProvider.ParameterFormat.
		public virtual string nym() => "@{0}";
	}

	// 087's DataTypeNameReader: a reader that knows each column's native type name (SqliteDataAccess asks for it).
	internal interface IDataTypeNameReader
	{
		string GetDataTypeName(int ordinal);
	}

	// 087's SqliteConnectionFactory: the ADO.NET factory registered for Community.CsharpSqlite.SQLiteClient (null without one).
	internal sealed class SqliteConnectionFactory
	{
		public static readonly SqliteConnectionFactory E = new SqliteConnectionFactory();

		private static DbProviderFactory GetFactory() => DbProviderFactories.TryGetFactory("Community.CsharpSqlite.SQLiteClient", out DbProviderFactory factory) ? factory : null;

		public DbDataAdapter CreateDataAdapter() => GetFactory()?.CreateDataAdapter();
	}

	internal abstract partial class DataAccessBase
	{
		// 087's RebuildOptions and CreateRebuildOptions as SqliteDataAccess reads them.
		protected internal RebuildOptions ano { get => BuildOptions; set => BuildOptions = value; }
		protected internal RebuildOptions UQ() => GetRebuildOptions();

		// 087's StoreValueAsCaseSensitive ("storevalueascaesensitive", true by default).
		protected internal bool ams => StringUtil2.kd(hh("storevalueascaesensitive"), true);

		// 087's GetTypeNameByCode, GetTypeCodeByClrType, GetTypeCodeByTypeName and GetResolvedTable as the subclasses call them.
		protected internal static string hj(int typeCode) => hT(typeCode);
		protected internal int Jf(Type type) => GetTypeCodeByClrType(type);
		protected internal static int hA(string typeName) => GetTypeCodeByTypeName(typeName);
		protected internal static SqlTable II(SqlStatement statement, int index) => GetResolvedTable(statement, index);

		// 087's ReadTimeValue: a time as a TimeSpan, else the date-time (in UTC when asked).
		protected internal static object Iq(DateParser value, bool toUtc)
		{
			if (value.Ek() == DateParser.KindTime) return new TimeSpan(value.GetTicks());
			return toUtc ? value.EA().ToUniversalTime() : value.EA();
		}

		// 087's ReadDateTimeValue: with asUtc a DateTime is relabelled UTC (same ticks).
		protected internal object a(IDataReader reader, int index, bool asUtc)
		{
			object value = reader.GetValue(index);
			return asUtc && value is DateTime ? new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc) : value;
		}

		// 087's EscapeQuotes: single quotes doubled for a SQL string literal.
		protected internal static string EscapeQuotes(string value) => value.Replace("'", "''");

		// 087's ReadSqlitePrimaryKeys: the key columns of pragma table_info (pk is the 1-based key position).
		protected internal PrimaryKeyInfo[] hm(string tableName)
		{
			ItemList<PrimaryKeyInfo> keys = new ItemList<PrimaryKeyInfo>();
			try
			{
				RecordReader reader = H("pragma table_info('" + EscapeQuotes(tableName) + "')", new QueryParameterCollection());
				while (reader.E())
				{
					short keySeq = (short)reader.W("pk");
					if (keySeq > 0) keys.Add(new PrimaryKeyInfo(keySeq, null, GetCatalogName(reader), GetSchemaName(reader), tableName, reader.q("name"), null));
				}
			}
			catch (Exception ex)
			{
				throw hL(StringUtil2.wZ(ex));
			}
			Y("Success getSqlitePrimaryKeyInfos. Count:" + keys.Count, amf);
			return keys.ToArray();
		}

		// 087's ReadSqliteForeignKeys: kind 1 the keys of the table, else the keys of every table that refer to it.
		protected internal ForeignKeyInfo[] F(string tableName, int kind)
		{
			ItemList<ForeignKeyInfo> keys = new ItemList<ForeignKeyInfo>();
			if (kind == 1)
			{
				keys.AddRange(ReadSqliteForeignKeyList(null, tableName));
			}
			else
			{
				foreach (TableInfo table in GetTables(null, null, null, new[] { "TABLE", "VIEW" }) ?? new TableInfo[0])
				{
					keys.AddRange(ReadSqliteForeignKeyList(tableName, table.GetTableName()));
				}
			}
			Y("Success getSqliteForeignKeyInfos. Count:" + keys.Count, amf);
			return keys.ToArray();
		}

		// 087's ReadSqliteForeignKeyList: pragma foreign_key_list rows (seq made 1-based), only those to referencedTable when given.
		private ItemList<ForeignKeyInfo> ReadSqliteForeignKeyList(string referencedTable, string tableName)
		{
			ItemList<ForeignKeyInfo> keys = new ItemList<ForeignKeyInfo>();
			try
			{
				RecordReader reader = H("pragma foreign_key_list('" + EscapeQuotes(tableName) + "')", new QueryParameterCollection());
				while (reader.E())
				{
					string table = reader.q("table");
					if (referencedTable == null || StringUtil2.kC(table, referencedTable))
					{
						keys.Add(new ForeignKeyInfo((short)(reader.W("seq") + 1), GetCatalogName(reader), GetSchemaName(reader), table, reader.q("to"), GetCatalogName(reader), GetSchemaName(reader), tableName, reader.q("from"), null, null, 5, null));
					}
				}
			}
			catch (Exception ex)
			{
				if (StringUtil2.wZ(ex).IndexOf("query does not return results", StringComparison.OrdinalIgnoreCase) < 0) throw hL(StringUtil2.wZ(ex));
			}
			Y("Success getCrossReference. Count:" + keys.Count, amf);
			return keys;
		}
	}
}
