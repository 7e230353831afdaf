/*
 * Statement base for single-table queries that answers each select from one null-valued row over
 * the DUAL column set, evaluated by a WrapperResultSet. BindAndResolve binds and normalizes,
 * records the source table, fills ResolvedSources through the overridable LoadTableMap, and
 * expands asterisks. The DUAL columns are built once, under a static lock, and shared by all
 * instances.
 */
using System;


using System.Data.CData.OData;
using EvdeFen.Sql.SIS.Oper;
using EvdeFen.Sql.SIS.NamedArg;
using EvdeFen.Sql.SIS;
using EvdeFen.Sql.SIS.Value;
using EvdeFen.Sql;
namespace ODataProvider
{
	internal class SchemaTableSource : StatementBase
	{
		private static EvdeFen.Sql.ColumnInfo[] dualColumns;

		protected internal EvdeFen.Sql.SqlTable sourceTable;

		public SchemaTableSource()
		{
		}

		protected internal override void BindAndResolve()
		{
			base.BindAndResolve();
			NormalizeParser(Parser);
			sourceTable = this.GetSourceTable();
			// The base LoadTableMap fills an entry only when StringUtil2.f returns true for the
			// name and DUAL, and subclasses override it to supply other tables.
			ResolvedSources = LoadTableMap("", "", sourceTable.GetName(), null);
			if(
				!StringUtil.Nm(sourceTable.GetName()) &&
				Parser.GetSelect() != null
			)
			{
				ReplaceParser(AsteriskExpander.i(Parser, this));
			}
		}

		protected internal override EvdeFen.Sql.IResultSet ExecuteStatement()
		{
			EvdeFen.Sql.SqlQueryStatement select = Parser.GetSelect();
			string alias = sourceTable.HasAlias() ? sourceTable.GetAlias() : null;
			ColumnSet dual = CreateDualColumns(null, null, "dual");
			ColumnSet columns = new ColumnSet();
			// Each DUAL column is recreated with the source table's alias as its table alias when
			// one exists, and with its own table name otherwise.
			foreach(EvdeFen.Sql.ColumnInfo column in dual.N()) columns.g(EvdeFen.Sql.MetaInfo.CreateFrom(column.GetOrdinal(), column.GetTableName(), StringUtil.Nm(alias) ? column.GetTableName() : alias, column.GetColumnName(), column.GetColumnName(), column));
			ObjectList row = new ObjectList();
			row.Add(null);
			EvdeFen.Sql.IResultSet results = new ResultFactory(ParentConnection, null).f(columns.N(), row).W();
			POP context = new POP(ParentConnection, null, new EvdeFen.Sql.ColumnInfo[0]);
			// Disabling SourceResolvesFunctions keeps function evaluation in the wrapper, which
			// reads the single row.
			context.SetOption(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "Disable");
			WrapperResultSet wrapper = new WrapperResultSet(ParentConnection, select, results);
			wrapper.SetColumnResolver(new ColumnInfoBuilder(results.GetMetadata()));
			wrapper.SetRowState(context);
			wrapper.SetUseAliases(false);
			wrapper.Prepare();
			return wrapper;
		}

		protected internal virtual KeyValueMap<string, ColumnSet> LoadTableMap(string catalog, string schema, string table, ItemList2<EvdeFen.Sql.SqlJoin> joins)
		{
			KeyValueMap<string, ColumnSet> map = new KeyValueMap<string, ColumnSet>();
			if(StringUtil2.f(table, "DUAL"))
			{
				map.N(table.ToLower(), CreateDualColumns(catalog, schema, table.ToLower()));
			}

			return map;
		}

		/// <summary>
		/// The columns are built from the first caller's catalog, schema and table, and later calls
		/// reuse them whatever their arguments. ExecuteStatement passes nulls and dual, so if it
		/// runs first those values are used.
		/// </summary>
		private ColumnSet CreateDualColumns(string catalog, string schema, string table)
		{
			lock(syncRoot)
			{
				if(dualColumns == null)
				{
					dualColumns = EdmTypeMapper.S(catalog, schema, table);
				}
			}

			return new ColumnSet(dualColumns);
		}

		protected internal static object syncRoot = new object();
	}
}
