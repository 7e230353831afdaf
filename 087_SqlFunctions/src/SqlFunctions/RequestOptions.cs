/*
 * Immutable bundle of one request's statement, query, parameters, behavior, name, operation and
 * input attributes. MetadataCacheManager.BuildRequest reads it, maps operations 0 to 4 to method
 * names, and writes that name into the attributes table held here. CreateForName leaves everything
 * but name and attributes empty and uses operation -1, which maps to no method.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Core.Type;

namespace SqlFunctions
{
	/// <summary>A class to manage rowset descriptor requests for a virtual database server.</summary>
	internal class RequestOptions
	{
		public RequestOptions(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameterCollection, int behavior, object target, int httpMethod, ExecuteFlags executeFlags, SynchronizedHashtable attribs)
		{
			this.statement = statement;
			this.query = query;
			parameters = parameterCollection;
			this.behavior = behavior;
			name = target;
			this.operation = httpMethod;
			this.executeFlags = executeFlags;
			this.properties = attribs;
		}

		public static RequestOptions CreateForName(string target, SynchronizedHashtable attribs)
		{
			return new RequestOptions(null, null, null, 0, target, -1, ExecuteFlags.None, attribs);
		}

		public EvdeFen.Sql.SQLQuery GetQuery()
		{
			return query;
		}

		public EvdeFen.Sql.IDataStatement GetStatement()
		{
			return statement;
		}

		public EvdeFen.Sql.QueryParameterCollection GetParameters()
		{
			return parameters;
		}

		public int GetBehavior()
		{
			return behavior;
		}

		public object GetName()
		{
			return name;
		}

		public int GetOperation()
		{
			return this.operation;
		}

		public SynchronizedHashtable GetProperties()
		{
			return this.properties;
		}

		private readonly EvdeFen.Sql.IDataStatement statement;

		private readonly EvdeFen.Sql.SQLQuery query;

		private readonly EvdeFen.Sql.QueryParameterCollection parameters;

		private readonly int behavior;

		private readonly object name;
		private readonly int operation;
		private readonly ExecuteFlags executeFlags;
		private readonly SynchronizedHashtable properties;
	}
}
