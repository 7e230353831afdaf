using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal partial class ConnectionSettings7
	{
		// No 087 field: the provider keys rows by the pseudo key columns of the options (DatabricksDataAccess sets it).
		public bool apq;
		// No 087 field (TableReplicator.AlterSchema): the provider adds all new columns in one statement.
		public bool apu;
		// No 087 fields: SynapseProvider clears S, DatabricksDataAccess and MySqlDataAccess set apt; no code here reads them.
		public bool S = true, apt;
	}

	internal abstract partial class DataAccessBase
	{
		private DbTransaction transaction;

		// 087's RealDbDataAccessBase.BeginTransaction, CommitTransaction, RollbackTransaction.
		public virtual void BeginTransaction()
		{
			Us();
			Y("Invoking beginTransaction. SQL: ", amf);
			transaction = anr.BeginTransaction();
		}

		public virtual void CommitTransaction()
		{
			Us();
			Y("Invoking commitTransaction. ", amf);
			if (transaction != null) { transaction.Commit(); transaction = null; }
		}

		public virtual void RollbackTransaction()
		{
			Us();
			Y("Invoking rollbackTransaction. ", amf);
			if (transaction != null) { transaction.Rollback(); transaction = null; }
		}

		// 087's GetDbConnection.
		protected internal DbConnection j() => anr;

		// 087's GetTransaction (the commands join the open transaction).
		protected internal DbTransaction GetTransaction() => transaction;

		// 087's ConfigureSettings and GetProviderName as BulkCacheWriter calls them.
		public ConnectionSettings7 LO() => GetDefaultSettings();
		public string Le() => GetProviderName();

		// 087's HasDdlCapability: 1 CREATE, 2 ALTER, 4 DROP, each in the settings' statement kinds (none listed allows all).
		public bool k(int flags)
		{
			string[] kinds = LO().n;
			if (kinds == null) return true;
			bool supported = true;
			while (supported && flags > 0)
			{
				if ((flags & 1) > 0) { supported = StringUtil2.ki(kinds, "CREATE"); flags &= -2; }
				else if ((flags & 2) > 0) { supported = StringUtil2.ki(kinds, "ALTER"); flags &= -3; }
				else if ((flags & 4) > 0) { supported = StringUtil2.ki(kinds, "DROP"); flags &= -5; }
				else supported = false;
			}
			return supported;
		}

		// 087's CreateUpdateMapping: map[i] is i when destination column i is in the source (not the delete marker of a delete), else -1.
		protected internal virtual int[] nC(ColumnInfo[] sourceColumns, ColumnInfo[] destColumns, CastContext options)
		{
			int[] mapping = new int[destColumns.Length];
			bool found = false;
			for (int i = 0; i < destColumns.Length; i++)
			{
				string name = destColumns[i].GetColumnName();
				bool include = CacheHelper.M(sourceColumns, name, options.d) != -1 && !(options.Y(4) && options.Suffix != null && StringUtil2.kC(options.Suffix, name));
				mapping[i] = include ? i : -1;
				found |= include;
			}
			if (!found) throw hL("All columns can not be found in source.");
			return mapping;
		}

		// 087's GetTypeNameByCode.
		public static string hT(int typeCode)
		{
			switch (typeCode)
			{
				case 1: return "binary";
				case 3: return "boolean";
				case 5: return "date";
				case 6: return "datetime";
				case 7: return "decimal";
				case 8: return "double";
				case 2: return "tinyint";
				case 10: return "smallint";
				case 11: return "integer";
				case 12: return "bigint";
				case 15: return "float";
				case 16: return "string";
				case 17: return "time";
				case 13: return "object";
				case 9: return "UUID";
				default: return "";
			}
		}

		// No 087 twin (TableReplicator.CompareColumn): the type mapping of a type name, the first that holds the size, else the first.
		public TypeMapping y(string typeName, int size, int precision, int scale, bool unsigned)
		{
			TypeMapping first = null;
			foreach (TypeMapping mapping in GetTypeMappingsByName(typeName))
			{
				if (first == null) first = mapping;
				if (mapping.V <= 0 || mapping.V >= size) return mapping;
			}
			return first;
		}
	}
}
