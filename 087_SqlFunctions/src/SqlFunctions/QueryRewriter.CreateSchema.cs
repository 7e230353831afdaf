using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	// What CreateSchemaOperation.GenerateSchema calls: the table (O), its columns (i) and the schema text (t), following the
	// readable twins of the same members and arguments: 090's ProviderUtilities.FetchTables, FetchColumns and BuildSchemaScript
	// (088's ProviderHelpers.ListTableInfo, ListColumns and CreateSchemaOperation.WriteBody do the same).
	internal static partial class QueryRewriter
	{
		/// <summary>The one table of a name, among the tables, or the views too when asked; the hidden ones only when asked.</summary>
		public static TableInfo O(IDataConnection connection, string catalog, string schema, string table, bool withViews, bool withHidden)
		{
			TableInfoCollection tables = new TableInfoCollection();
			TableInfoCollection views = new TableInfoCollection();
			if (connection is ProviderConnection2)
			{
				// The provider gives its views with its tables, so views stays empty; it is asked for the hidden ones too, which
				// the filter 1001 takes out unless they are asked for.
				ProviderConnection2 provider = (ProviderConnection2)connection;
				tables = withViews ? provider.GetTablesAndViews(catalog, schema, table, true) : provider.GetTableListFiltered(catalog, schema, table, true);
				if (!withHidden)
				{
					tables.FilterByOperator(1001, "");
				}
			}
			else
			{
				try
				{
					tables = new TableInfoCollection(connection.GetTables(catalog, schema, table));
					views = withViews ? new TableInfoCollection(connection.GetViews(catalog, schema, table)) : new TableInfoCollection();
				}
				catch (Exception ex)
				{
					throw new ProviderException("ListTables", ex.Message, ex);
				}
			}
			if (!tables.ContainsName(table))
			{
				if (!(withViews && views.ContainsName(table)))
				{
					throw ErrorFactory2.CreateException("ListTables", "A table could not be found that matches {0}.", new object[] { table });
				}
			}
			if (tables.ContainsName(table) && views.ContainsName(table))
			{
				throw ErrorFactory2.CreateException("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { table });
			}
			if (tables.ContainsName(table))
			{
				return tables.GetByName(table);
			}
			return views.GetByName(table);
		}

		/// <summary>The columns of a table as an array (X gives them as a collection, refusing a table without any).</summary>
		public static ColumnInfo[] i(IDataConnection connection, string catalog, string schema, string table)
		{
			return X(connection, catalog, schema, table).ToArray();
		}

		/// <summary>
		/// The schema script of a table: its info block with one aligned attr line per column (pseudo columns as input lines
		/// after them), the attributes as api:set lines, and the GET script, with POST, MERGE, DELETE and GETDELETED for a table
		/// that is not a view; an operation without a name writes nothing. The names are escaped as the twin escapes them with
		/// or without simple names (both ways the XML escape in 090).
		/// </summary>
		public static string t(TableInfo table, ColumnInfo[] columns, DataRow2 attributes, string getOp, string postOp, string mergeOp, string deleteOp, string getDeletedOp, bool simpleNames)
		{
			string catalogName = EscapeName(table.GetCatalogName());
			string schemaName = EscapeName(table.GetSchemaName());
			string tableName = EscapeName(table.GetTableName());
			TextBuilder extra = new TextBuilder();
			foreach (string name in table.ListExtraInfoNames() ?? new string[0])
			{
				if (name.ToLower().StartsWith("other:"))
				{
					extra.Append(" " + name.ToLower() + "=\"" + StringUtil2.oo(table.GetExtraInfo(name)) + "\"");
				}
			}
			if (extra.GetLength() > 0)
			{
				extra.Append(" ");
			}
			extra.Append(" other:version=\"").Append("20").Append("\"");
			TextBuilder script = new TextBuilder(columns.Length * 200);
			script.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\r\n");
			script.Append("  <api:info title=\"" + tableName + "\" ");
			if (!StringUtil2.ge(catalogName))
			{
				script.Append("other:catalog=\"" + catalogName + "\" ");
			}
			if (!StringUtil2.ge(schemaName))
			{
				script.Append("other:schema=\"" + schemaName + "\" ");
			}
			script.Append("description=\"" + StringUtil2.oo(StringUtil2.oo(StringUtil2.cB(table.GetRemark(), "Generated schema file."))) + "\"" + extra.ToString() + ">\r\n");
			TypedHashtable<string, int> widths = new TypedHashtable<string, int>();
			ItemList<TypedHashtable<string, string>> attrs = new ItemList<TypedHashtable<string, string>>();
			ItemList<TypedHashtable<string, string>> inputs = new ItemList<TypedHashtable<string, string>>();
			foreach (ColumnInfo column in columns)
			{
				bool pseudoColumn = false;
				try
				{
					pseudoColumn = StringUtil2.cS(column.GetExtraInfo("IsPseudoColumn"), false);
				}
				catch (Exception)
				{
				}
				(pseudoColumn ? inputs : attrs).Add(ColumnAttributes(widths, column, table.GetTableType()));
			}
			ItemList<string> order = new ItemList<string>();
			foreach (string name in new string[] { "name", "xs:type", "key", "isrequired", "columnsize", "precision", "scale", "readonly", "references", "description", "isnullable" })
			{
				order.Add(name);
			}
			foreach (string name in widths.Keys)
			{
				if (!order.Contains(name))
				{
					order.Add(name);
				}
			}
			foreach (TypedHashtable<string, string> values in attrs)
			{
				script.Append(ColumnLine(3, widths, order, values, false));
			}
			if (inputs.Count > 0)
			{
				script.Append("\r\n");
				foreach (TypedHashtable<string, string> values in inputs)
				{
					script.Append(ColumnLine(3, widths, order, values, true));
				}
			}
			script.Append("  </api:info>\r\n\r\n");
			if (attributes != null)
			{
				foreach (string name in attributes.GetNames())
				{
					string value = "NULL";
					try
					{
						value = attributes.GetString(name);
					}
					catch (ProviderException)
					{
					}
					script.Append("  <api:set attr=\"").Append(EscapeName(name)).Append("\" value=\"").Append(EscapeBackslashes(value)).Append("\" />\r\n");
				}
			}
			script.Append(OperationScript("GET", getOp));
			if (!StringUtil2.co(table.GetTableType(), "VIEW"))
			{
				script.Append(OperationScript("POST", postOp));
				script.Append(OperationScript("MERGE", mergeOp));
				script.Append(OperationScript("DELETE", deleteOp));
				script.Append(OperationScript("GETDELETED", getDeletedOp));
			}
			script.Append("</api:script>");
			return script.ToString();
		}

		private static string EscapeName(string name)
		{
			return StringUtil2.ge(name) ? name : StringUtil2.oo(name);
		}

		private static TypedHashtable<string, string> ColumnAttributes(TypedHashtable<string, int> widths, ColumnInfo column, string tableType)
		{
			TypedHashtable<string, string> values = new TypedHashtable<string, string>();
			PutAttribute(widths, values, "name", StringUtil2.oo(column.GetColumnName()), true);
			PutAttribute(widths, values, "xs:type", SqlMetadataHelpers.CodeToTypeName(column.GetDataType()), true);
			PutAttribute(widths, values, "key", column.GetIsKey() ? "true" : "", false);
			PutAttribute(widths, values, "isrequired", StringUtil2.cB(column.GetExtraInfo("IsRequired"), ""), false);
			string[] sizes = ColumnSizes(column);
			PutAttribute(widths, values, "columnsize", sizes[0], false);
			PutAttribute(widths, values, "precision", sizes[1], false);
			PutAttribute(widths, values, "scale", sizes[2], false);
			// A view's columns get no readonly attribute.
			PutAttribute(widths, values, "readonly", StringUtil2.co(tableType, "VIEW") ? "" : (column.GetIsReadonly() ? "true" : "false"), false);
			PutAttribute(widths, values, "references", StringUtil2.cB(column.GetReference(), ""), false);
			PutAttribute(widths, values, "description", StringUtil2.oo(StringUtil2.cB(column.GetDescription(), "")), true);
			PutAttribute(widths, values, "isnullable", column.GetIsNullable() ? "true" : "", false);
			foreach (string name in column.ListExtraInfoNames() ?? new string[0])
			{
				string lowered = name.ToLower();
				if (lowered.StartsWith("other:"))
				{
					PutAttribute(widths, values, lowered, StringUtil2.oo(StringUtil2.oo(column.GetExtraInfo(name))), true);
				}
			}
			return values;
		}

		/// <summary>An attribute with a value (or always, when forced), and the widest "name=\"value\"" of its name.</summary>
		private static void PutAttribute(TypedHashtable<string, int> widths, TypedHashtable<string, string> values, string name, string value, bool force)
		{
			if (value.Length > 0 || force)
			{
				string text = name + "=\"" + EscapeBackslashes(value) + "\"";
				widths.Put(name, Math.Max(text.Length, widths.ContainsKey(name) ? widths.Get(name) : 0));
				values.Put(name, text);
			}
		}

		/// <summary>Column size, precision and scale as the type code has them; the others stay empty.</summary>
		private static string[] ColumnSizes(ColumnInfo column)
		{
			string[] sizes = new string[] { "", "", "" };
			switch (column.GetDataType())
			{
				case 2:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					sizes[0] = "" + column.GetColumnSize();
					sizes[1] = "" + column.GetPrecision();
					break;
				case 1:
				case 3:
				case 5:
				case 16:
					sizes[0] = "" + column.GetColumnSize();
					break;
				case 6:
				case 17:
					sizes[0] = "" + column.GetColumnSize();
					sizes[2] = "" + column.GetScale();
					break;
				default:
					sizes[0] = "" + column.GetColumnSize();
					sizes[1] = "" + column.GetPrecision();
					sizes[2] = "" + column.GetScale();
					break;
			}
			return sizes;
		}

		/// <summary>One attr (or input) line, each attribute padded to its widest width plus the offset.</summary>
		private static string ColumnLine(int offset, TypedHashtable<string, int> widths, ItemList<string> order, TypedHashtable<string, string> values, bool input)
		{
			TextBuilder line = new TextBuilder(input ? "    <input  " : "    <attr   ");
			foreach (string name in order)
			{
				if (values.ContainsKey(name))
				{
					string text = values.Get(name);
					line.Append(text).Append(new string(' ', widths.Get(name) + offset - text.Length));
				}
				else if (widths.ContainsKey(name) && widths.Get(name) > 0)
				{
					line.Append(new string(' ', widths.Get(name) + offset));
				}
			}
			line.Append("/>\r\n");
			return line.ToString();
		}

		private static string EscapeBackslashes(string text)
		{
			return StringUtil2.ge(text) ? text : text.Replace("\\", "\\\\");
		}

		private static string OperationScript(string method, string operation)
		{
			if (StringUtil2.ge(method) || StringUtil2.ge(operation))
			{
				return "";
			}
			return string.Format("\r\n  <api:script method=\"{0}\">\r\n    <api:call op=\"{1}\">\r\n      <api:push/>\r\n    </api:call>\r\n  </api:script>\r\n", method, operation);
		}
	}
}
