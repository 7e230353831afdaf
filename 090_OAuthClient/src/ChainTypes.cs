using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Why a request of the data access chain runs (like 087's ExecuteFlags): none, a read of metadata or rows, a paged
	/// query, the open and close of the connection, a write, a call of a procedure, and the authentication modes that
	/// the OAuth layer takes (Metadata and Query before a call, Schema skips the authentication, Refresh forces it,
	/// qAg refreshes the token after a wrapped error, Internal for the driver's own calls).
	/// </summary>
	internal enum AccessKind
	{
		None = 0,
		Read = 1,
		Paged = 2,
		Open = 3,
		Close = 4,
		Write = 5,
		Execute = 6,
		Metadata = 7,
		Query = 8,
		Schema = 9,
		Refresh = 10,
		qAg = 11,
		Internal = 12
	}

	/// <summary>
	/// Where a script of the driver was found (like 087's SchemaLocation): its file name, its folder, its path on disk (d,
	/// null when it was not read from disk), its text (b, when it came from the embedded scripts or the server) and the
	/// source it came from (H: MetadataSource.ith the disk, l the embedded scripts, x the server).
	/// </summary>
	internal sealed partial class OperationDefinition
	{
		public string FileName;

		public string Directory;

		public string d;

		public string b;

		public int H;
	}

	/// <summary>
	/// The arguments of one request of the chain (like 087's RequestOptions): the statement, the query and its
	/// parameters, the behaviour, the script or operation asked for, the operation (0 GET, 1 POST, 2 MERGE, 3 DELETE,
	/// 4 GETDELETED, -1 none), the access kind and the request's properties.
	/// </summary>
	internal sealed partial class MirorelCallBinder
	{
		private readonly IDataStatement statement;
		private readonly SQLQuery query;
		private readonly QueryParameterCollection parameters;
		private readonly int behavior;
		private readonly object resource;
		private readonly int operation;
		private readonly AccessKind access;
		private readonly HeaderCollection properties;

		public MirorelCallBinder(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int behavior, object resource, int operation, AccessKind access, HeaderCollection properties)
		{
			this.statement = statement;
			this.query = query;
			this.parameters = parameters;
			this.behavior = behavior;
			this.resource = resource;
			this.operation = operation;
			this.access = access;
			this.properties = properties;
		}

		public IDataStatement GetStatement() { return this.statement; }

		public SQLQuery GetQuery() { return this.query; }

		public QueryParameterCollection GetParameters() { return this.parameters; }

		public int GetBehavior() { return this.behavior; }

		/// <summary>The script (a file name) or the operation (a MIRORELOperation) that the request runs.</summary>
		public object GetResource() { return this.resource; }

		/// <summary>The script's name that the request runs.</summary>
		public string x() { return (string)this.resource; }

		public int GetOperation() { return this.operation; }

		public AccessKind GetAccess() { return this.access; }

		public HeaderCollection GetProperties() { return this.properties; }
	}
}
