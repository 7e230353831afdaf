// The cache database's data types and the modifier that fits a statement to them: 087's ColumnTypeInfo, the type mappings
// of 087's RealDbDataAccessBase (CreateTypeMappings, GetTypeMappingsByName, GetTypeArguments, GetTypeCodeByTypeName) and
// 087's CatalogSchemaModifier, under the names the subclasses here call.
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's ColumnTypeInfo; n and I are set by the subclasses here beside 087's fields (no code here reads them).
	internal partial class TypeMapping
	{
		// 087's TypeName, ProviderDbType, ColumnSize, CreateFormat, CreateParameters, DataType.
		public string a;
		public int A;
		public int V;
		public string w;
		public string T;
		public string o;
		// 087's IsFixedLength, IsFixedPrecisionScale, Prefix (the largest scale), Suffix, Synonyms.
		public bool apm = true;
		public bool G = true;
		public string apn;
		public string u;
		public string[] C;
		// The code of the type an entry stands for, and a back-end's own kind (089's TypeMapping i and t).
		public int n;
		public int I;
	}

	// 087's CatalogSchemaModifier: drops the catalog and/or the schema from the tables of a statement and fits the
	// column definitions to the access's type mappings.
	internal class ConnectionOptions2 : SqlModifier
	{
		// 087's CatalogSchemaModifier.TypeResolver.
		protected internal DataAccessBase V;
		private bool keepCatalog;
		private bool keepSchema;

		public ConnectionOptions2(DataAccessBase access, bool keepCatalog, bool keepSchema)
		{
			V = access;
			this.keepCatalog = keepCatalog;
			this.keepSchema = keepSchema;
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			if (column is SqlWildcardColumn wildcard)
			{
				return new SqlWildcardColumn(AdjustTable(wildcard.GetTable()));
			}
			if (column is SqlGeneralColumn general)
			{
				return new SqlGeneralColumn(AdjustTable(general.GetTable()), general.GetColumnName(), general.HasAlias() ? general.GetAlias() : null, general.GetValueExpr());
			}
			return base.Visit(column);
		}

		protected override SqlTable Visit(SqlTable table)
		{
			return base.Visit(AdjustTable(table));
		}

		protected override SqlColumnDefinition Visit(SqlColumnDefinition definition)
		{
			if (!StringUtil2.Tk(definition.DataType))
			{
				string[] type = ResolveTypeDefinition(definition.DataType, definition.ColumnSize, definition.Scale, definition.IsKey);
				definition.DataType = type[0];
				definition.ColumnSize = type[1];
				definition.Scale = type[2];
			}
			return base.Visit(definition);
		}

		// 087's CatalogSchemaModifier.ResolveTypeDefinition: the mapping of the name that fits the size best.
		protected virtual string[] ResolveTypeDefinition(string dataType, string columnSize, string scale, bool isKey)
		{
			ItemList2 mappings = V.GetTypeMappingsByName(dataType);
			if (mappings == null || mappings.Count == 0)
			{
				throw ErrorFactory.Y("SQLServerDataAccess", "The data type {0} is not supported in DDL statement.", dataType);
			}
			int size = StringUtil2.kW(columnSize, -2);
			if (size == -1)
			{
				size = int.MaxValue;
			}
			TypeMapping best = null;
			foreach (TypeMapping candidate in mappings)
			{
				if (best == null || (size <= candidate.V && (size > best.V || candidate.V < best.V)))
				{
					best = candidate;
				}
			}
			return DataAccessBase.GetTypeArguments(best, columnSize, scale);
		}

		private SqlTable AdjustTable(SqlTable table)
		{
			if (table == null)
			{
				return table;
			}
			string catalog = keepCatalog ? table.GetCatalog() : null;
			string schema = keepSchema ? table.GetSchema() : null;
			if (catalog != table.GetCatalog() || schema != table.GetSchema())
			{
				return new SqlTable(catalog, schema, table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
			}
			return table;
		}
	}

	// The same role under the name SqliteDataAccess.ClauseRewriter and PostgreSqlProvider.IndexOfRewriter derive from.
	internal class QueryVisitor : ConnectionOptions2
	{
		public QueryVisitor(DataAccessBase access, bool keepCatalog, bool keepSchema) : base(access, keepCatalog, keepSchema) { }
	}

	internal abstract partial class DataAccessBase
	{
		// 087's RealDbDataAccessBase.typeMappings and QueryModifier.
		private ItemList2 typeMappings;
		protected internal ConnectionOptions2 amr;

		// 087's RealDbDataAccessBase.CreateQueryModifier (abstract there: each subclass gives it under one of these names).
		protected internal virtual ConnectionOptions2 CreateKeyFilter() => CreateSqlVisitor();
		protected internal virtual ConnectionOptions2 CreateSqlVisitor() => CreateSqlOptions();
		protected internal virtual ConnectionOptions2 CreateSqlOptions() => CreateRewriter();
		protected internal virtual QueryVisitor CreateRewriter() => CreateQueryVisitor();
		protected internal virtual QueryVisitor CreateQueryVisitor() => throw new NotSupportedException(GetType().Name + " makes no query modifier.");

		// 087's RealDbDataAccessBase.CreateTypeMappings, under the names its subclasses override.
		protected internal virtual ItemList2 BuildTypeRegistry() => GetTypeMappings();
		protected internal virtual ItemList2 GetTypeMappings() => BuildTypeMappings();
		protected internal virtual ItemList2 BuildTypeMappings() => BuildDataTypes();
		protected internal virtual ItemList2 BuildDataTypes()
		{
			ItemList2 mappings = new ItemList2();
			mappings.Add(new TypeMapping { a = "VARCHAR", A = 16, V = 4000, w = "VARCHAR", o = "VARCHAR" });
			mappings.Add(new TypeMapping { a = "BIT", A = 3, V = 1, w = "BIT", o = "BIT" });
			mappings.Add(new TypeMapping { a = "BINARY", A = 1, V = int.MaxValue, w = "BINARY({0})", T = "length", o = "BINARY", apm = false });
			mappings.Add(new TypeMapping { a = "BIGINT", A = 12, V = 19, w = "BIGINT", o = "BIGINT" });
			mappings.Add(new TypeMapping { a = "INTEGER", A = 11, V = 10, w = "INTEGER", o = "INTEGER" });
			mappings.Add(new TypeMapping { a = "SMALLINT", A = 10, V = 5, w = "SMALLINT", o = "SMALLINT" });
			mappings.Add(new TypeMapping { a = "FLOAT", A = 15, V = 24, w = "FLOAT", o = "FLOAT" });
			mappings.Add(new TypeMapping { a = "DOUBLE", A = 8, V = 53, w = "DOUBLE", o = "DOUBLE" });
			mappings.Add(new TypeMapping { a = "DECIMAL", A = 7, V = 38, w = "DECIMAL({0},{1})", T = "precision, scale", o = "DECIMAL", G = false, apn = "38", u = "0" });
			mappings.Add(new TypeMapping { a = "DATE", A = 5, V = 3, w = "DATE", o = "DATE" });
			mappings.Add(new TypeMapping { a = "TIME", A = 17, V = 5, w = "TIME", o = "TIME" });
			mappings.Add(new TypeMapping { a = "TIMESTAMP", A = 6, V = 8, w = "TIMESTAMP", o = "TIMESTAMP" });
			return mappings;
		}

		// 087's RealDbDataAccessBase.GetTypeMappingsByName: the mappings of a type name or synonym, else of its type code.
		protected internal ItemList2 GetTypeMappingsByName(string typeName)
		{
			ItemList2 result = new ItemList2();
			foreach (TypeMapping mapping in typeMappings)
			{
				if (mapping.C != null && Array.Exists(mapping.C, synonym => StringUtil2.kC(synonym, typeName)))
				{
					result.Add(mapping);
				}
			}
			if (result.Count == 0)
			{
				int code = GetTypeCodeByTypeName(typeName);
				foreach (TypeMapping mapping in typeMappings)
				{
					if (mapping.A == code)
					{
						result.Add(mapping);
					}
				}
			}
			return result;
		}

		// 087's RealDbDataAccessBase.GetTypeArguments: the type's name with its length or precision and scale, fitted to the mapping.
		protected internal static string[] GetTypeArguments(TypeMapping type, string precision, string scale)
		{
			string[] arguments = null;
			string parameters = type.T ?? "";
			int code = type.A;
			if (code == 11 || code == 12 || code == 10 || code == 15 || code == 8 || code == 7 || code == 2)
			{
				bool hasPrecision = parameters.Contains("precision");
				bool hasScale = hasPrecision && parameters.Contains("scale");
				int maxPrecision = type.V;
				int maxScale = StringUtil2.kW(type.apn, -1);
				int precisionValue = StringUtil2.kW(precision, -1);
				int scaleValue = StringUtil2.kW(scale, -1);
				if (type.G)
				{
					precisionValue = maxPrecision;
					scaleValue = maxScale;
				}
				else
				{
					if (precisionValue < 1)
					{
						precisionValue = maxPrecision;
					}
					else if (precisionValue > maxPrecision)
					{
						precisionValue = maxPrecision;
						scaleValue = precisionValue / 3;
					}
					scaleValue = Math.Min(Math.Min(Math.Max(scaleValue, 0), maxScale), precisionValue);
				}
				if (hasScale)
				{
					arguments = new string[] { "" + precisionValue, "" + scaleValue };
				}
				else if (hasPrecision)
				{
					arguments = new string[] { "" + precisionValue };
				}
			}
			else if (code == 17 || code == 5 || code == 6)
			{
				if (StringUtil2.Tk(precision))
				{
					arguments = new string[] { "" };
				}
				else if (parameters.Contains("precision"))
				{
					int precisionValue = StringUtil2.kW(precision, -1);
					if (type.G || precisionValue < 0 || precisionValue > type.V)
					{
						precisionValue = type.V;
					}
					arguments = new string[] { "" + precisionValue };
				}
			}
			else if (type.apm)
			{
				if (parameters.Contains("max length"))
				{
					arguments = new string[] { "max" };
				}
				else if (parameters.Contains("length"))
				{
					arguments = new string[] { "" + type.V };
				}
			}
			else if (!parameters.Contains("max length") && parameters.Contains("length"))
			{
				int length = StringUtil2.kW(precision, -1);
				arguments = new string[] { "" + (length < 1 ? type.V : length) };
			}
			if (arguments == null || arguments.Length == 0)
			{
				return new string[] { type.a, "", "" };
			}
			return new string[] { type.a, arguments[0], arguments.Length > 1 ? arguments[1] : "" };
		}

		// 087's RealDbDataAccessBase.GetTypeCodeByTypeName: a name not listed is a string (16); unsigned integers are the signed code + 1000.
		protected internal static int GetTypeCodeByTypeName(string typeName)
		{
			string[] names = { "BINARY", "BIT", "DATE", "TIMESTAMP", "TIME", "DECIMAL", "DOUBLE", "SMALLINT", "INTEGER", "BIGINT", "FLOAT", "UUID", "VARCHAR", "UNSIGNED TINYINT", "UNSIGNED SMALLINT", "UNSIGNED INTEGER", "UNSIGNED BIGINT" };
			int[] codes = { 1, 3, 5, 6, 17, 7, 8, 10, 11, 12, 15, 9, 16, 1002, 1010, 1011, 1012 };
			int index = Array.FindIndex(names, name => StringUtil2.kC(typeName, name));
			return index < 0 ? 16 : codes[index];
		}
	}
}
