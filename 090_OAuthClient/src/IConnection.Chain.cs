// The members of IConnection that the layers of the data access chain call (src/Conn.cs, src/RsdConnection.cs,
// src/ScriptDataAccess.cs and the page readers): engine options as flags, lists or
// objects (SH, IsDbOptionEnabled, SP, GetDbOptionOrDefault), the folder of the scripts (gC, GetResourceLocation:
// Location), the column size rules (ya), the error log (bT, ReportError), upper-case identifiers (gm), the
// driver-config-only mode (gv), query passthrough, the tables and views of the chain as lists (S, Y) and the
// operations the connection allows (TQ).
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class IConnection
	{
		private ColumnSizeBase columnSizes;

		public bool SH(DbOptions option) { return this.GetDbOptionFlag(option, false); }

		public bool IsDbOptionEnabled(DbOptions option) { return this.GetDbOptionFlag(option, false); }

		public object GetDbOptionOrDefault(DbOptions option, object defaultValue) { return this.GetDbOption2(option) ?? defaultValue; }

		public string[] SP(DbOptions option) { return this.GetDbOptionList(option, new string[0]); }

		/// <summary>The size rules of the connection's column types.</summary>
		public ColumnSizeBase ya()
		{
			if (this.columnSizes == null)
			{
				this.columnSizes = new ColumnSizeRules(this);
			}
			return this.columnSizes;
		}

		/// <summary>The folder of the connection's scripts (Location).</summary>
		public string gC() { return this.gf(); }

		public string GetResourceLocation() { return this.gf() ?? ""; }

		/// <summary>Logs an error at the level.</summary>
		public void bT(Exception error, int level) { this.LogException(error, level); }

		public void ReportError(Exception error, int level) { this.LogException(error, level); }

		/// <summary>True when the identifiers are given in upper case (UpperCaseIdentifiers).</summary>
		public bool gm() { return this.GetSessionCache().GetUpperCaseIdentifiers(); }

		/// <summary>True in the driver-config-only mode: no request goes to the source.</summary>
		public bool gv() { return this.yH().Y(); }

		public bool IsPassThrough() { return this.GetSessionCache().GetQueryPassthrough(); }

		public bool ge() { return this.IsPassThrough(); }

		/// <summary>Flat procedure results: every attribute of a procedure's items is one column (087's IsSuppressed, its FlatProcedureResults setting).</summary>
		public bool D() { return this.GetBoolOption("FlatProcedureResults", false); }

		/// <summary>The parameters of a procedure, as the chain gives them.</summary>
		public ProcedureParameterList q(string catalog, string schema, string procedure) { return new ProcedureParameterList(this.GetDataAccess().GetProcedureParameters(catalog, schema, procedure)); }

		/// <summary>The tables of the chain that match, sorted when the options ask it.</summary>
		public TableInfo[] W(string catalog, string schema, string table, TableFetchOptions options)
		{
			InternalTableResolver tables = new InternalTableResolver(this.GetDataAccess().GetTables(catalog, schema, table, new string[] { "TABLE" }));
			if (options != null && options.j)
			{
				tables.Sort();
			}
			return tables.o().ToArray();
		}

		/// <summary>True when the engine option is set as a flag (the page readers' name).</summary>
		public bool HasOption(DbOptions option) { return this.GetDbOptionFlag(option, false); }

		/// <summary>The columns of the statement's tables by lower-case name (GetStatementPlan).</summary>
		public VariableDictionary<string, ColumnInfoCollection> GetStatementColumns(SqlStatement statement) { return this.GetStatementPlan(statement); }

		/// <summary>The extra columns that the driver's results carry: none (gq).</summary>
		public ColumnInfoCollection GetColumnInfoCollection() { return new ColumnInfoCollection(); }

		/// <summary>The tables of the chain that match, as a list.</summary>
		public InternalTableResolver S(string catalog, string schema, string table)
		{
			return new InternalTableResolver(this.GetDataAccess().GetTables(catalog, schema, table, new string[] { "TABLE" }));
		}

		/// <summary>The views of the chain that match, sorted when the options ask it.</summary>
		public TableInfo[] Y(string catalog, string schema, string view, TableFetchOptions options)
		{
			InternalTableResolver views = new InternalTableResolver(this.GetDataAccess().GetTables(catalog, schema, view, new string[] { "VIEW" }));
			if (options != null && options.j)
			{
				views.Sort();
			}
			return views.o().ToArray();
		}

		/// <summary>
		/// The operations that the connection allows (OperationKinds flags): the connection restricts none; what the
		/// licence allows is checked by RESTConnection.ValidateLicense before any statement runs.
		/// </summary>
		public uint TQ() { return OperationKinds.AllFlags; }
	}

	internal sealed partial class ConnectionMode
	{
		/// <summary>True in the driver-config-only mode (Y): the scripts are not read, the next access answers.</summary>
		public bool r() { return this.Y(); }
	}

	internal partial class ConnectionOptions
	{
		/// <summary>True for a driver of a real database (RealDB), whose procedures are not scripts.</summary>
		public bool c() { return this.IsRealDb(); }
	}

	/// <summary>The options of a table listing: expand the catalogs' schemas (m), hidden tables (g), tables (R), views (F), sorted (j).</summary>
	internal sealed class TableFetchOptions
	{
		public bool m;
		public bool g;
		public bool R;
		public bool F;
		public bool j;
	}

	/// <summary>A list of tables, ordered by catalog, schema and name, found by name (x) and filtered by kind (F).</summary>
	internal sealed partial class InternalTableResolver : IndexedList<TableInfo>
	{
		public InternalTableResolver() : base(new TableInfo[0])
		{
		}

		public InternalTableResolver(TableInfo[] tables) : base(tables ?? new TableInfo[0])
		{
		}

		public override int Compare(TableInfo left, TableInfo right)
		{
			int result = this.r(left.GetCatalogName(), right.GetCatalogName());
			if (result == 0)
			{
				result = this.r(left.GetSchemaName(), right.GetSchemaName());
			}
			return result != 0 ? result : this.r(left.GetTableName(), right.GetTableName());
		}

		protected internal override string GetKey(TableInfo item) { return item.GetTableName(); }

		protected internal override string GetField(TableInfo item, string field)
		{
			return field == "CatalogName" ? item.GetCatalogName() : field == "SchemaName" ? item.GetSchemaName() : null;
		}

		/// <summary>True when a table of the name is in the list.</summary>
		public bool x(string name) { return this.GetTable(name) != null; }

		/// <summary>The table of the name, case ignored; null when none.</summary>
		public TableInfo GetTable(string name)
		{
			foreach (TableInfo table in this.o())
			{
				if (string.Equals(table.GetTableName(), name, StringComparison.OrdinalIgnoreCase))
				{
					return table;
				}
			}
			return null;
		}
	}
}
