// 087's RealDbDataAccessBase (SqlFunctions/RealDbDataAccessBase.cs), the members PostgreSqlProvider calls on its base under
// short names: the procedure and column readers, the interval value, the default-connection flag and the connection's
// properties and dialect.
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class DataAccessBase
	{
		// 087's RealDbDataAccessBase.DataConnection, under PostgreSqlProvider's name (its GetConnectionProperty).
		protected internal IDataConnection ConnectionProperties => amo;

		// 087's RealDbDataAccessBase.GetDialect: the connection's dialect provider (090's accesses have no parent).
		protected internal ConnectionTarget DialectProvider => anp;

		// 087's RealDbDataAccessBase.IsDefaultConnection: true when no cache settings share the connection, which 090 does not port.
		protected internal bool ane => true;

		// 087's RealDbDataAccessBase.CreateTimeSpan: an interval's time of day as a TimeSpan.
		protected internal static TimeSpan he(DateParser value) => new TimeSpan(0, value.GetHour(), value.GetMinute(), value.GetSecond(), value.GetMillisecond());

		// 087's RealDbDataAccessBase.ReadProcedures: the rows' procedures (each row's catalog), those of the given name if one is given.
		protected internal SpInfo[] f(RecordReader reader, string catalog, string schema, string procedure)
		{
			ItemList<SpInfo> procedures = new ItemList<SpInfo>();
			while (reader != null && reader.E())
			{
				string name = reader.q("specific_name");
				if (StringUtil2.Tk(name)) name = reader.q("PROCEDURE_NAME");
				SpInfo info = new SpInfo(GetDatabaseName(reader), reader.q("specific_schema", schema), name, reader.q("routine_type"), null, null);
				if (StringUtil2.Tk(procedure) || StringUtil2.kC(info.GetProcedureName(), procedure))
				{
					Y(string.Format("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", info.GetCatalogName(), info.GetSchemaName(), info.GetProcedureName()), amf);
					procedures.Add(info);
				}
			}
			Y("Success getProcedures. Count:" + procedures.Count, amf);
			return procedures.ToArray();
		}

		// 087's RealDbDataAccessBase.ReadProcedureParameters: the rows' parameters (each row's catalog).
		protected internal SpParameterInfo[] S(RecordReader reader, string catalog, string schema, string procedure)
		{
			ItemList<SpParameterInfo> parameters = new ItemList<SpParameterInfo>();
			while (reader != null && reader.E())
			{
				SpParameterInfo info = ReadProcedureParameterInfo(reader, GetDatabaseName(reader), schema, procedure);
				if (info != null)
				{
					Y(string.Format("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", info.GetProcedureName(), info.GetParameterName(), info.GetDataTypeName(), info.GetDataType()), amf);
					parameters.Add(info);
				}
			}
			Y("Success getProcedureParameters. Count:" + parameters.Count, amf);
			return parameters.ToArray();
		}

		// 087's RealDbDataAccessBase.ReadEvdeFenColumns with ReadColumnInfoFromSchema: the rows of sys_tablecolumns (087's
		// extra primary-key names come from GetPrimaryKeyNames, empty in its base and in PostgreSqlProvider).
		protected internal ColumnInfo[] x(string catalog, string schema, string table)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			try
			{
				RecordReader reader = H(SysFilter("SELECT * FROM sys_tablecolumns", parameters, "CatalogName", "catalog", catalog, "SchemaName", "schema", schema, "TableName", "table", table), parameters);
				while (reader.E())
				{
					ItemList<string> extra = new ItemList<string> { "SystemDataType", reader.q("DataTypeName"), "isSearchable", "true" };
					columns.Add(new ColumnInfo(reader.W("Ordinal"), reader.q("CatalogName", catalog), reader.q("SchemaName", schema), reader.q("TableName", table), reader.q("ColumnName"), reader.W("DataType", -99), 0, reader.W("Length", 2000), reader.W("NumericPrecision"), reader.W("NumericScale"), reader.B("IsGeneratedColumn"), true, reader.B("IsHidden"), reader.B("IsNullable", true), reader.B("IsReadOnly"), reader.B("IsKey"), reader.B("IsAutoIncrement"), reader.q("Description"), null, extra));
				}
			}
			catch (Exception ex)
			{
				throw hL(StringUtil2.wZ(ex));
			}
			Y("Success getEvdeFenColumnInfos. Count:" + columns.Count, amf);
			return columns.ToArray();
		}
	}

	internal partial class ConnectionTarget
	{
		// 087's DataProvider.GetDialect: none for a named provider (087's registered dialects are not held here).
		public virtual Dialect TT() => null;
	}

	internal sealed partial class CastContext
	{
		// 087's ParseOptions.normalizeNames (the cache's UseTempTable: a temp table is LOCAL TEMP).
		internal bool apd = true;
	}
}
