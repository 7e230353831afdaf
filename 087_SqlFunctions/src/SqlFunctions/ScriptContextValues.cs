using System;
using System.Collections;
using EvdeFen.Sql;

namespace SqlFunctions
{
	// Members as the callers named on each member call them.

	/// <summary>A named set of values that a script run sees as an item (DynamicItem, its only reader: GetName the item's name, GetValues
	/// the values of a name, SetValue a value set, GetNames the names), as 088's IAttributeStore and 090's PropertyProvider.</summary>
	internal interface IContextValue
	{
		string GetName();

		ArrayList GetValues(string name);

		string SetValue(string name, string value);

		string[] GetNames();
	}

	internal static partial class NullMarker
	{
		/// <summary>Each value set becomes an item of the run under its name, the name listed so that child runs get it too
		/// (MetadataCacheManager.BuildRequest), as 090's BusContextBase.RegisterOperations does at the same place.</summary>
		public static void a(RequestContext context, IContextValue[] values)
		{
			foreach (IContextValue value in values)
			{
				context.options.Items.Add(value.GetName());
				context.items.Put(value.GetName(), new DynamicItem(value));
			}
		}
	}

	/// <summary>The connection's properties as the "_connection" item of a run, like 090's ConnectionPropertyProvider:
	/// "_hashcode" the connection's hash code, any other name its property (with the connection's own "_defaultlocation");
	/// only a name starting with '_' (not "_hashcode") is set.</summary>
	internal sealed class ConnectionContextValue : IContextValue
	{
		private readonly ProviderConnection2 connection;

		public ConnectionContextValue(ProviderConnection2 connection) { this.connection = connection; }

		public string GetName() { return "_connection"; }

		public ArrayList GetValues(string name)
		{
			string text = name.Equals("_hashcode") ? connection.GetHashCode().ToString(System.Globalization.CultureInfo.InvariantCulture) : connection.GetConnectionProperty(name);
			return text == null ? null : new ObjectList { text };
		}

		public string SetValue(string name, string value)
		{
			if (!name.StartsWith("_") || name.Equals("_hashcode"))
			{
				return null;
			}
			connection.SetConnectionProperty(name, value);
			return value;
		}

		public string[] GetNames()
		{
			ItemList<string> names = connection.ListConnectionPropertyNames();
			string[] result = new string[names.Count];
			names.CopyTo(result, 0);
			return result;
		}
	}

	/// <summary>The parts of the parsed query as the "_query" item of a run, following 088's SqlQueryItem: Query the text as
	/// given, the others built back from the statement (ResolvedCriteria with the parameters' values in place); a key that
	/// does not fit the statement, or no statement, gives ""; values are not set.</summary>
	internal sealed class QueryContextValue : IContextValue
	{
		private static readonly string[] Keys = { "Query", "SelectColumns", "Table", "Isjoin", "Jointable", "Criteria", "Orderby", "Groupby", "Limit", "Offset", "Insertselect", "Updateselect", "Upsertselect", "Deleteselect", "Bulkoperationcolumns", "Temptablecolumns", "Nullupdates", "Isschemaonly" };

		private readonly SqlParser parser;
		private readonly int behavior;

		public QueryContextValue(SqlParser parser, QueryParameterCollection parameters, int behavior)
		{
			this.parser = parser;
			this.behavior = behavior;
		}

		public string GetName() { return "_query"; }

		public string[] GetNames() { return Keys; }

		public string SetValue(string name, string value) { return ""; }

		public ArrayList GetValues(string name)
		{
			try
			{
				string text = this.Build(name);
				return text == null ? null : new ObjectList { text };
			}
			catch (Exception e)
			{
				throw new ProviderException("ADOQueryItem", StringUtil2.GetMessage(e), e);
			}
		}

		private string Build(string key)
		{
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			SqlStatement statement = this.parser == null ? null : this.parser.GetStatement();
			if (statement == null)
			{
				return "";
			}
			SqlStatement select = statement is SqlInsertStatement ? ((SqlInsertStatement)statement).GetSelect() : statement is SqlUpdateStatement ? ((SqlUpdateStatement)statement).GetSelect() : statement is SqlUpsertStatement ? ((SqlUpsertStatement)statement).GetSelect() : statement is SqlDeleteStatement ? ((SqlDeleteStatement)statement).GetSelect() : null;
			switch (key.ToLowerInvariant())
			{
				case "query": return this.parser.GetOriginal();
				case "selectcolumns": return builder.BuildColumns(statement.GetColumns());
				case "table": return builder.BuildTable(statement.GetTable());
				case "isjoin": return statement.GetTable().HasJoin() ? "True" : "False";
				case "jointable": return statement.GetTable().HasJoin() && statement.GetTable().GetJoin() != null ? builder.BuildTable(statement.GetTable().GetJoin().GetTable()) : "";
				case "criteria": return builder.BuildCriteria(statement.GetCriteria());
				case "resolvedcriteria":
					SqlBuilder resolving = builder.Clone();
					RebuildOptions options = resolving.GetBuildOptions();
					options.SetResolveParameterValues(true);
					resolving.SetBuildOptions(options);
					return resolving.BuildCriteria(statement.GetCriteria());
				case "orderby": return statement is SqlSelectStatement ? OrderBy(builder, ((SqlSelectStatement)statement).GetOrderBy()) : "";
				case "groupby": return statement is SqlSelectStatement ? GroupBy(builder, ((SqlSelectStatement)statement).GetGroupBy()) : "";
				case "limit": return statement is SqlQueryStatement ? builder.BuildExpr(((SqlQueryStatement)statement).GetLimitExpr()) : "";
				case "offset": return statement is SqlQueryStatement ? builder.BuildExpr(((SqlQueryStatement)statement).GetOffsetExpr()) : "";
				case "insertselect": return statement is SqlInsertStatement && select != null ? builder.Build(statement) : "";
				case "updateselect": return statement is SqlUpdateStatement && select != null ? builder.Build(statement) : "";
				case "upsertselect": return statement is SqlUpsertStatement && select != null ? builder.Build(statement) : "";
				case "deleteselect": return statement is SqlDeleteStatement && select != null ? builder.Build(statement) : "";
				case "bulkoperationcolumns": return select == null ? "" : builder.BuildColumns(statement is SqlDeleteStatement ? select.GetColumns() : statement.GetColumns());
				case "temptablecolumns": return select == null ? "" : builder.BuildColumns(select.GetColumns());
				case "nullupdates": return NullUpdates(statement);
				case "isschemaonly": return this.behavior == 2 ? "True" : "False";
			}
			return "";
		}

		/// <summary>The ORDER BY list as SqlBuilder writes it in a SELECT (each expression, DESC when descending).</summary>
		private static string OrderBy(SqlBuilder builder, SqlCollection<SqlOrderSpec> specs)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			for (int i = 0; specs != null && i < specs.Count; i++)
			{
				text.Append(i > 0 ? ", " : "").Append(builder.BuildExpr(specs[i].GetExpr())).Append(specs[i].IsAscending() ? "" : " DESC");
			}
			return text.ToString();
		}

		/// <summary>The GROUP BY list as SqlBuilder writes it in a SELECT.</summary>
		private static string GroupBy(SqlBuilder builder, SqlCollection<SqlExpression> expressions)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			for (int i = 0; expressions != null && i < expressions.Count; i++)
			{
				text.Append(i > 0 ? ", " : "").Append(builder.BuildExpr(expressions[i]));
			}
			return text.ToString();
		}

		/// <summary>The update's columns set to NULL or to a parameter without a value, comma separated (088's NullUpdateColumnLister).</summary>
		private static string NullUpdates(SqlStatement statement)
		{
			System.Text.StringBuilder names = new System.Text.StringBuilder();
			if (statement is SqlUpdateStatement)
			{
				foreach (SqlColumn column in statement.GetColumns())
				{
					bool isNull = !column.IsValueParameter() && column.GetValueExpr() is SqlValueExpression && column.EvaluateValue().GetValueType() == SqlValueType.NULL;
					if (column.IsValueParameter())
					{
						SqlValueExpression value = (SqlValueExpression)column.GetValueExpr();
						isNull = value == null || value.GetParameterValue() == null;
					}
					if (isNull)
					{
						names.Append(names.Length > 0 ? "," : "").Append(column.GetColumnName());
					}
				}
			}
			return names.ToString();
		}
	}

	internal sealed partial class ElementNode
	{
		/// <summary>The loaded script the element was parsed in (IncludeTag keeps the root of a script it includes at parse time
		/// there): the event sink of its parser, the ScriptRunner that parses every script.</summary>
		public ScriptRunner GetTemplate() { return (ScriptRunner)this.Parser.Sink; }
	}

	internal sealed partial class MarkupParser2
	{
		internal IMarkupEventSink Sink { get { return this.eventSink; } }
	}

	internal sealed partial class ScriptRunner
	{
		/// <summary>The root of the script that an include of this one loaded when it was parsed (IncludeTag, resolvelocal).</summary>
		public ScriptBlock IncludeRoot;
	}

	internal partial class CommandResult
	{
		/// <summary>The input of a data script's call (.rsd/.rsc with validate="true", ScriptBlock): its inputs as r takes them,
		/// then its attributes (attr), each one value from the posted data (_postdata) else the given input; more than one
		/// given value, or a value that is not one of the eligible ones, is refused. Like 089's twin
		/// OperationDescriptor.BuildRequestParameters, which reads a data table's attributes so.</summary>
		public AttributeItem n(AttributeItem given, RequestContext context)
		{
			AttributeItem parameters = this.r(given, context);
			AttributeItem posted = context.GetItemOrNull("_postdata");
			foreach (Parameter attribute in this.dataAttributes)
			{
				if (attribute.Name == "*" || attribute.Name.Length == 0)
				{
					continue;
				}
				if (given != null && given.CountValuesIn(attribute.Name, true) > 1)
				{
					throw new ProviderException(this.Name, "The data table " + this.Name + " expects a single value for the attribute '" + attribute.Name + "'. More than one value was provided.");
				}
				string value = posted == null ? null : posted.GetFirstValue(attribute.Name, false);
				if (value == null && given != null)
				{
					value = given.GetFirstValue(attribute.Name, true);
				}
				if (value == null)
				{
					continue;
				}
				if (attribute.Values.Count > 0 && !attribute.Values.Contains(value))
				{
					throw new ProviderException(this.Name, "The data table " + this.Name + " expects one of the following as a value for the attribute '" + attribute.Name + "'. The eligible values are: " + string.Join(", ", attribute.Values));
				}
				parameters.SetAttribute(attribute.Name, value);
			}
			return parameters;
		}

		/// <summary>The description of the operation written on the run's data item (ItemCollector, for the operation named by
		/// "_opname"), as 089's OperationDescriptor.WriteMetaAttributes: info:operation with its title, description and methods;
		/// without attributes, the prefixes and their namespaces, the inputs and the outputs; else the attributes.</summary>
		public void v(AttributeItem item)
		{
			item.ReplaceAttribute("info:operation", this.OperationName);
			item.ReplaceAttribute("info:operation@title", this.Title);
			item.ReplaceAttribute("info:operation@description", this.Description);
			item.ReplaceAttribute("info:operation@methods", this.Methods);
			if (this.dataAttributes.Count > 0)
			{
				item.ReplaceAttributeValues("info:attr@name", Column(this.dataAttributes, p => p.Name));
				item.ReplaceAttributeValues("info:attr@description", Column(this.dataAttributes, p => p.Description));
				return;
			}
			item.ReplaceAttributeValues("info:prefix", new ObjectList(this.eeh));
			item.ReplaceAttributeValues("info:prefix@ns", new ObjectList(this.eei));
			item.ReplaceAttributeValues("info:input@name", Column(this.inputs, p => p.Name));
			item.ReplaceAttributeValues("info:input@description", Column(this.inputs, p => p.Description));
			item.ReplaceAttributeValues("info:input@default", Column(this.inputs, p => p.Default ?? ""));
			item.ReplaceAttributeValues("info:input@nulldefault", Column(this.inputs, p => p.Default == null ? "true" : "false"));
			item.ReplaceAttributeValues("info:input@required", Column(this.inputs, p => p.Required.ToString()));
			item.ReplaceAttributeValues("info:output", Column(this.outputs, p => p.Name));
			item.ReplaceAttributeValues("info:output@description", Column(this.outputs, p => p.Description));
		}

		private static ObjectList Column(System.Collections.Generic.List<Parameter> parameters, Func<Parameter, string> value)
		{
			ObjectList values = new ObjectList();
			foreach (Parameter parameter in parameters)
			{
				values.Add(value(parameter));
			}
			return values;
		}
	}
}
