// Stand-in for the Connect server's HTTP/JSON API (the data service that the Connect driver, 087, reaches at its URL
// setting): a small server on loopback holding the tables it is given, with the endpoints that the driver's data
// access (SqlFunctions/BatchDataAccess.cs) calls: POST query, batch and exec (JSON bodies) and GET catalogs, schemas,
// tables (of the asked tableType list; its tables are all TABLE), columns, primaryKeys, importedKeys, exportedKeys,
// procedures and ProcedureParameters. It runs the SQL through
// the engine (EvdeFen.Sql's SqlExecutor) over its tables, checks Basic authentication, and answers with
// {"columns":[{"name","dataType"}],"rows":[[...]],"affectedRows"} or, for an error, a 400/401/404 with {"error":{"message"}}.
// The column data types are the server codes that the driver's ResultReader.FromServerDataType reads.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using EvdeFen.Sql;

namespace ConnectService
{
	public sealed class ConnectServer : IDisposable
	{
		private sealed class Table
		{
			public string Catalog;
			public string Schema;
			public DataTable Data;
			public string[] PrimaryKey;
		}

		private readonly HttpListener listener = new HttpListener();
		private readonly List<Table> tables = new List<Table>();
		private readonly string user;
		private readonly string password;
		private Thread loop;

		/// <summary>The server at url (http://127.0.0.1:port/ or http://localhost:port/, loopback only); requests must carry
		/// Basic authentication with user and password.</summary>
		public ConnectServer(string url, string user, string password)
		{
			Uri uri = new Uri(url.EndsWith("/") ? url : url + "/");
			if (!uri.IsLoopback || uri.Scheme != Uri.UriSchemeHttp)
			{
				throw new ArgumentException("The Connect stand-in listens on an http loopback URL only: " + url);
			}
			this.Url = uri.ToString();
			this.user = user;
			this.password = password;
			this.listener.Prefixes.Add(this.Url);
		}

		/// <summary>The server on a free loopback port, at its root path.</summary>
		public ConnectServer(string user, string password) : this("http://127.0.0.1:" + FreePort() + "/", user, password)
		{
		}

		private static int FreePort()
		{
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public string Url { get; }

		/// <summary>Serves table under catalog and schema; primaryKey names its key columns in order.</summary>
		public void AddTable(string catalog, string schema, DataTable table, params string[] primaryKey)
		{
			lock (this.tables)
			{
				this.tables.Add(new Table { Catalog = catalog, Schema = schema, Data = table, PrimaryKey = primaryKey });
			}
		}

		public void Start()
		{
			this.listener.Start();
			this.loop = new Thread(this.Serve) { IsBackground = true };
			this.loop.Start();
		}

		public void Dispose()
		{
			if (this.listener.IsListening)
			{
				this.listener.Stop();
			}
			this.listener.Close();
		}

		private void Serve()
		{
			while (this.listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = this.listener.GetContext();
				}
				catch (HttpListenerException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => this.Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			int status = 200;
			object body;
			try
			{
				if (!this.IsAuthorized(context.Request))
				{
					context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Connect\"");
					status = 401;
					body = Error("Authentication failed: the user or the password is wrong.");
				}
				else
				{
					body = this.Dispatch(context.Request, out status);
				}
			}
			catch (Exception ex)
			{
				status = 400;
				body = Error(ex.Message);
			}
			byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private bool IsAuthorized(HttpListenerRequest request)
		{
			string header = request.Headers["Authorization"];
			if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			string pair;
			try
			{
				pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
			}
			catch (FormatException)
			{
				return false;
			}
			int colon = pair.IndexOf(':');
			return colon >= 0 && pair.Substring(0, colon) == this.user && pair.Substring(colon + 1) == this.password;
		}

		private object Dispatch(HttpListenerRequest request, out int status)
		{
			status = 200;
			string path = request.Url.AbsolutePath.Substring(new Uri(this.Url).AbsolutePath.Length).Trim('/');
			string catalog = request.QueryString["catalogName"];
			string schema = request.QueryString["schemaName"];
			string table = request.QueryString["tableName"];
			string tableTypes = request.QueryString["tableType"];
			switch (path.ToLowerInvariant())
			{
				case "query":
					return this.Query(ReadBody(request));
				case "batch":
					return this.Batch(ReadBody(request));
				case "exec":
					status = 404;
					return Error("Procedure not found: " + ReadBody(request).GetProperty("procedure").GetString());
				case "catalogs":
					return Rows(new[] { "CatalogName" }, new[] { 5 }, this.Select(null, null, null, t => new object[] { t.Catalog }, true));
				case "schemas":
					return Rows(new[] { "CatalogName", "SchemaName" }, new[] { 5, 5 }, this.Select(catalog, null, null, t => new object[] { t.Catalog, t.Schema }, true));
				case "tables":
					return Rows(new[] { "CatalogName", "SchemaName", "TableName", "TableType", "Description" }, new[] { 5, 5, 5, 5, 5 },
						tableTypes == null || Array.IndexOf(tableTypes.Split(','), "TABLE") >= 0 ? this.Select(catalog, schema, table, t => new object[] { t.Catalog, t.Schema, t.Data.TableName, "TABLE", null }, false) : new List<object[]>());
				case "columns":
					return this.Columns(catalog, schema, table);
				case "primarykeys":
					return this.PrimaryKeys(catalog, schema, table);
				case "importedkeys":
				case "exportedkeys":
					return Rows(new[] { "FkCatalogName", "FkSchemaName", "FkTableName", "FkColumnName", "FkName", "PkCatalogName", "PkSchemaName", "PkTableName", "PkColumnName", "PkName", "KeySeq" },
						new[] { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 8 }, new List<object[]>());
				case "procedures":
					return Rows(new[] { "CatalogName", "SchemaName", "ProcedureName", "Overload", "Description" }, new[] { 5, 5, 5, 5, 5 }, new List<object[]>());
				case "procedureparameters":
					return Rows(new[] { "CatalogName", "SchemaName", "ProcedureName", "ParameterName", "Direction", "DataType", "TypeName", "Length", "Precision", "Scale", "Description", "IsNullable" },
						new[] { 5, 5, 5, 5, 8, 8, 5, 8, 8, 8, 5, 14 }, new List<object[]>());
			}
			status = 404;
			return Error("Unknown endpoint: " + path);
		}

		private static JsonElement ReadBody(HttpListenerRequest request)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				return JsonDocument.Parse(reader.ReadToEnd()).RootElement.Clone();
			}
		}

		private List<object[]> Select(string catalog, string schema, string name, Func<Table, object[]> row, bool distinct)
		{
			List<object[]> rows = new List<object[]>();
			HashSet<string> seen = new HashSet<string>();
			lock (this.tables)
			{
				foreach (Table t in this.tables)
				{
					if (Matches(catalog, t.Catalog) && Matches(schema, t.Schema) && Matches(name, t.Data.TableName))
					{
						object[] r = row(t);
						if (!distinct || seen.Add(string.Join("\u0001", r)))
						{
							rows.Add(r);
						}
					}
				}
			}
			return rows;
		}

		private static bool Matches(string filter, string value)
		{
			return string.IsNullOrEmpty(filter) || string.Equals(filter, value, StringComparison.OrdinalIgnoreCase);
		}

		private object Columns(string catalog, string schema, string name)
		{
			List<object[]> rows = new List<object[]>();
			foreach (object[] t in this.Select(catalog, schema, name, t => new object[] { t }, false))
			{
				Table table = (Table)t[0];
				foreach (DataColumn c in table.Data.Columns)
				{
					bool key = Array.IndexOf(table.PrimaryKey, c.ColumnName) >= 0;
					rows.Add(new object[] { table.Catalog, table.Schema, table.Data.TableName, c.ColumnName, ServerType(c.DataType), c.DataType.Name,
						c.MaxLength > 0 ? c.MaxLength : (int?)null, null, null, null, null, c.AutoIncrement, false, key, c.AllowDBNull && !key });
				}
			}
			return Rows(new[] { "CatalogName", "SchemaName", "TableName", "ColumnName", "DataType", "DataTypeName", "Length", "NumericPrecision", "NumericScale",
				"Description", "Ordinal", "IsAutoIncrement", "IsFixedLength", "IsKey", "IsNullable" }, new[] { 5, 5, 5, 5, 8, 5, 8, 8, 8, 5, 8, 14, 14, 14, 14 }, rows);
		}

		private object PrimaryKeys(string catalog, string schema, string name)
		{
			List<object[]> rows = new List<object[]>();
			foreach (object[] t in this.Select(catalog, schema, name, t => new object[] { t }, false))
			{
				Table table = (Table)t[0];
				for (int i = 0; i < table.PrimaryKey.Length; i++)
				{
					rows.Add(new object[] { table.Catalog, table.Schema, table.Data.TableName, table.PrimaryKey[i], null, (short)(i + 1) });
				}
			}
			return Rows(new[] { "CatalogName", "SchemaName", "TableName", "ColumnName", "KeyName", "KeySeq" }, new[] { 5, 5, 5, 5, 5, 7 }, rows);
		}

		/// <summary>The server code of a column type (as ResultReader.FromServerDataType reads it).</summary>
		private static int ServerType(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Byte: return 6;
				case TypeCode.Int16: return 7;
				case TypeCode.Int32: return 8;
				case TypeCode.Int64: return 9;
				case TypeCode.Single: return 10;
				case TypeCode.Double: return 11;
				case TypeCode.Decimal: return 12;
				case TypeCode.Boolean: return 14;
				case TypeCode.DateTime: return 17;
			}
			if (type == typeof(TimeSpan)) return 16;
			if (type == typeof(Guid)) return 18;
			if (type == typeof(byte[])) return 1;
			return 5;
		}

		private object Query(JsonElement body)
		{
			string sql = body.GetProperty("query").GetString();
			string catalog = Text(body, "defaultCatalog");
			string schema = Text(body, "defaultSchema");
			SqlParser parser = new SqlParser(sql);
			if (parser.GetStatement() == null)
			{
				throw new InvalidOperationException("Syntax error in the query: " + sql);
			}
			SqlExecutor executor = new SqlExecutor(t => this.Find(t, catalog, schema), Parameters(body));
			if (!(parser.GetStatement() is SqlQueryStatement))
			{
				return new Dictionary<string, object> { { "columns", new object[0] }, { "rows", new object[0] }, { "affectedRows", executor.ExecuteUpdate(parser) } };
			}
			DataTable result = executor.ExecuteQuery(parser);
			bool schemaOnly = body.TryGetProperty("schemaOnly", out JsonElement s) && s.ValueKind == JsonValueKind.True;
			List<object[]> rows = new List<object[]>();
			if (!schemaOnly)
			{
				foreach (DataRow r in result.Rows)
				{
					object[] values = r.ItemArray;
					for (int i = 0; i < values.Length; i++)
					{
						values[i] = values[i] == DBNull.Value ? null : values[i];
					}
					rows.Add(values);
				}
			}
			string[] names = new string[result.Columns.Count];
			int[] types = new int[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = result.Columns[i].ColumnName;
				types[i] = ServerType(result.Columns[i].DataType);
			}
			return Rows(names, types, rows);
		}

		/// <summary>One statement run once per parameter set; affectedRows counts the rows that all of them touched.</summary>
		private object Batch(JsonElement body)
		{
			string sql = body.GetProperty("query").GetString();
			string catalog = Text(body, "defaultCatalog");
			string schema = Text(body, "defaultSchema");
			int affected = 0;
			foreach (JsonElement set in body.GetProperty("parameters").EnumerateArray())
			{
				SqlParser parser = new SqlParser(sql);
				if (parser.GetStatement() == null)
				{
					throw new InvalidOperationException("Syntax error in the query: " + sql);
				}
				affected += new SqlExecutor(t => this.Find(t, catalog, schema), Parameters(set)).ExecuteUpdate(parser);
			}
			return new Dictionary<string, object> { { "columns", new object[0] }, { "rows", new object[0] }, { "affectedRows", affected } };
		}

		private DataTable Find(SqlTable t, string catalog, string schema)
		{
			string c = t.GetCatalog() ?? catalog;
			string s = t.GetSchema() ?? schema;
			List<object[]> found = this.Select(c, s, t.GetName(), x => new object[] { x }, false);
			if (found.Count == 0)
			{
				throw new InvalidOperationException("Table not found: " + t.GetName());
			}
			return ((Table)found[0][0]).Data;
		}

		private static string Text(JsonElement body, string name)
		{
			return body.TryGetProperty(name, out JsonElement e) && e.ValueKind == JsonValueKind.String && e.GetString().Length != 0 ? e.GetString() : null;
		}

		/// <summary>The parameters of a body, {"@name": {"value": v}} or {"@name": v}, as the engine takes them.</summary>
		private static QueryParameterCollection Parameters(JsonElement body)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			JsonElement list = body;
			if (body.ValueKind == JsonValueKind.Object && body.TryGetProperty("parameters", out JsonElement p))
			{
				list = p;
			}
			if (list.ValueKind != JsonValueKind.Object)
			{
				return parameters;
			}
			foreach (JsonProperty property in list.EnumerateObject())
			{
				JsonElement v = property.Value.ValueKind == JsonValueKind.Object && property.Value.TryGetProperty("value", out JsonElement inner) ? inner : property.Value;
				string name = property.Name.StartsWith("@") ? property.Name : "@" + property.Name;
				parameters.Add(new QueryParameter(name, Value(v)));
			}
			return parameters;
		}

		private static object Value(JsonElement v)
		{
			switch (v.ValueKind)
			{
				case JsonValueKind.String: return v.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number: return v.TryGetInt64(out long l) ? l : (object)v.GetDouble();
			}
			return null;
		}

		private static object Rows(string[] names, int[] types, List<object[]> rows)
		{
			object[] columns = new object[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				columns[i] = new Dictionary<string, object> { { "name", names[i] }, { "dataType", types[i] } };
			}
			return new Dictionary<string, object> { { "columns", columns }, { "rows", rows }, { "affectedRows", -1 } };
		}

		private static object Error(string message)
		{
			return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", message } } } };
		}
	}
}
