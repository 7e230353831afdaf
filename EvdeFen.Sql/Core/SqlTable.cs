using System;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// A table of a FROM clause: a named table (catalog.schema.name alias), a nested query or a
	/// nested join. The tables joined to it follow as a chain of SqlJoin.
	/// </summary>
	public partial class SqlTable : ISqlElement, ISqlCloneable
	{
		private string catalog;
		private string schema;
		private string name;
		private string alias;
		private SqlQueryStatement query;
		private SqlTable nestedJoin;
		private SqlJoin join;
		private SqlCrossApply crossApply;
		private SqlPIVOT pivot;
		private bool functionValue;

		public SqlTable(string name) : this(null, null, name, null) { }

		public SqlTable(string name, string alias) : this(null, null, name, alias) { }

		public SqlTable(string catalog, string schema, string name) : this(catalog, schema, name, null) { }

		public SqlTable(string catalog, string schema, string name, string alias)
		{
			this.catalog = catalog;
			this.schema = schema;
			this.name = name;
			this.alias = alias;
		}

		public SqlTable(SqlQueryStatement query, string alias)
		{
			this.query = query;
			this.alias = alias;
		}

		public SqlTable(SqlTable nestedJoin, string alias)
		{
			this.nestedJoin = nestedJoin;
			this.alias = alias;
		}

		public static SqlTable CreatePseudoTable(string alias)
		{
			return new SqlTable(null, null, alias, alias);
		}

		public static SqlTableBuilder CreateBuilder(string name)
		{
			return new SqlTableBuilder(null, null, name);
		}

		public static SqlTableBuilder CreateBuilder(string catalog, string schema, string name)
		{
			return new SqlTableBuilder(catalog, schema, name);
		}

		public bool HasAlias()
		{
			return !string.IsNullOrEmpty(alias);
		}

		public string GetCatalog()
		{
			return catalog;
		}

		public string GetSchema()
		{
			return schema;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string n)
		{
			name = n;
		}

		public string GetAlias()
		{
			return alias;
		}

		public void SetAlias(string a)
		{
			alias = a;
		}

		/// <summary>The name that qualifies this table's columns: its alias, else its name.</summary>
		public string GetValueName()
		{
			return alias ?? name;
		}

		public bool IsNestedQueryTable()
		{
			return query != null;
		}

		public bool IsNestedJoinTable()
		{
			return nestedJoin != null;
		}

		public bool IsFunctionValueTable()
		{
			return functionValue;
		}

		public void SetFunctionValueTable(bool b)
		{
			functionValue = b;
		}

		public SqlQueryStatement GetQuery()
		{
			return query;
		}

		public SqlTable GetNestedJoin()
		{
			return nestedJoin;
		}

		public bool HasJoin()
		{
			return join != null;
		}

		public SqlJoin GetJoin()
		{
			return join;
		}

		public void SetJoin(SqlJoin j)
		{
			join = j;
		}

		public SqlCrossApply GetCrossApply()
		{
			return crossApply;
		}

		public void SetCrossApply(SqlCrossApply c)
		{
			crossApply = c;
		}

		public SqlPIVOT GetPivot()
		{
			return pivot;
		}

		public void SetPivot(SqlPIVOT p)
		{
			pivot = p;
		}

		public string GetFullName(char quote)
		{
			return GetFullName(quote, quote);
		}

		public virtual void Accept(ISqlQueryVisitor visitor)
		{
			visitor.Visit(this);
		}

		public virtual object Clone()
		{
			SqlTable t = new SqlTable(catalog, schema, name, alias);
			t.query = query == null ? null : (SqlQueryStatement)query.Clone();
			t.nestedJoin = nestedJoin == null ? null : (SqlTable)nestedJoin.Clone();
			t.join = join == null ? null : (SqlJoin)join.Clone();
			t.crossApply = crossApply;
			t.pivot = pivot;
			t.functionValue = functionValue;
			t.tableValues = tableValues;
			return t;
		}

		public override string ToString()
		{
			return (query != null ? "(" + query + ")" : GetFullName('"')) + (alias != null ? " AS " + alias : "");
		}
	}

	/// <summary>A join to the next table of a FROM clause: its kind, the table and the ON condition.</summary>
	public partial class SqlJoin : ISqlCloneable
	{
		private readonly JoinType type;
		private readonly SqlTable table;
		private readonly SqlConditionNode condition;

		public SqlJoin(JoinType type, SqlTable table, SqlConditionNode condition)
		{
			this.type = type;
			this.table = table;
			this.condition = condition;
		}

		public JoinType GetJoinType()
		{
			return type;
		}

		public SqlTable GetTable()
		{
			return table;
		}

		public SqlConditionNode GetCondition()
		{
			return condition;
		}

		public object Clone()
		{
			return new SqlJoin(type, (SqlTable)table.Clone(), condition == null ? null : (SqlConditionNode)condition.Clone());
		}
	}

	/// <summary>CROSS APPLY of a table-valued expression: the table it yields and the next one.</summary>
	public partial class SqlCrossApply
	{
		private readonly SqlTable pseudoTable;
		private SqlCrossApply next;

		public SqlCrossApply(SqlTable pseudoTable)
		{
			this.pseudoTable = pseudoTable;
		}

		public SqlTable GetPseudoTable()
		{
			return pseudoTable;
		}

		public SqlCrossApply GetCrossApply()
		{
			return next;
		}

		public void SetCrossApply(SqlCrossApply c)
		{
			next = c;
		}
	}

	/// <summary>Builds a table reference step by step: its name, then its alias.</summary>
	public partial class SqlTableBuilder
	{
		private readonly string catalog;
		private readonly string schema;
		private readonly string name;
		private string alias;

		public SqlTableBuilder(string catalog, string schema, string name)
		{
			this.catalog = catalog;
			this.schema = schema;
			this.name = name;
		}

		public SqlTableBuilder SetAlias(string alias)
		{
			this.alias = alias;
			return this;
		}

		public SqlTable Build()
		{
			return Finish(new SqlTable(catalog, schema, name, alias));
		}
	}
}
