using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// The HTTP side of the Connect driver, which BatchDataAccess and the OAuth steps call: the server URL of
	/// the connection, its endpoint paths and query strings, the JSON parameter lists of the query, batch and exec bodies,
	/// and the requests, whose JSON answers ({"columns":[{"name","dataType"}],"rows":[[...]],"affectedRows"}, or
	/// {"error":{"message"}}) become result sets; an error answer ends in the driver's ProviderException. Requests carry
	/// Basic authentication from the connection's User and Password and wait at most its Timeout (seconds).
	/// </summary>
	internal static partial class ConnectionHelper
	{
		private static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		public static string GetBaseUrl(IDataContext provider)
		{
			string url = provider.GetConnectionProperty("URL");
			if (StringUtil2.ge(url))
			{
				throw new ProviderException("EvdeFenCloud", "The URL connection property is required.");
			}
			return url;
		}

		public static string AppendUrlPath(string url, string path)
		{
			return url.EndsWith("/", StringComparison.Ordinal) ? url + path : url + "/" + path;
		}

		public static string AppendUrlQuery(string url, string name, string value, bool first)
		{
			return url + (first ? "?" : "&") + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value);
		}

		/// <summary>"@name": {"dataType": code, "value": value}, comma-separated: the parameters of a query body.</summary>
		public static string BuildParameterList(QueryParameterCollection parameters)
		{
			StringBuilder text = new StringBuilder();
			foreach (QueryParameter parameter in parameters)
			{
				if (text.Length != 0)
				{
					text.Append(",\n    ");
				}
				string name = parameter.GetName().StartsWith("@", StringComparison.Ordinal) ? parameter.GetName() : "@" + parameter.GetName();
				text.Append(JsonSerializer.Serialize(name)).Append(": {\"dataType\": ").Append(parameter.GetDataType())
					.Append(", \"value\": ").Append(JsonValue(parameter.GetOriginalValue())).Append('}');
			}
			return text.ToString();
		}

		/// <summary>The parameters of an exec body: as a query's, with each one's direction.</summary>
		public static string BuildDetailedParameterList(QueryParameterCollection parameters)
		{
			StringBuilder text = new StringBuilder();
			foreach (QueryParameter parameter in parameters)
			{
				if (text.Length != 0)
				{
					text.Append(",\n    ");
				}
				text.Append(JsonSerializer.Serialize(parameter.GetName())).Append(": {\"dataType\": ").Append(parameter.GetDataType())
					.Append(", \"direction\": ").Append(parameter.GetDirection()).Append(", \"value\": ").Append(JsonValue(parameter.GetOriginalValue())).Append('}');
			}
			return text.ToString();
		}

		private static string JsonValue(object value)
		{
			if (value == null || value is DBNull)
			{
				return "null";
			}
			if (value is DateTime)
			{
				return JsonSerializer.Serialize(((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture));
			}
			if (value is byte[])
			{
				return JsonSerializer.Serialize(Convert.ToBase64String((byte[])value));
			}
			if (value is bool || value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal)
			{
				return JsonSerializer.Serialize(value, value.GetType());
			}
			return JsonSerializer.Serialize(Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		/// <summary>The procedure table of an EXEC/CALL statement.</summary>
		public static SqlTable GetSqlTable(SqlParser parser)
		{
			SqlStatement statement = parser.GetStatement();
			if (statement == null || statement.GetTable() == null)
			{
				throw new ProviderException("EvdeFenCloud", "No procedure is named in the statement: " + parser.GetOriginal());
			}
			return statement.GetTable();
		}

		/// <summary>The parameters written in the statement itself: the engine's EXEC statement holds none, so none.</summary>
		public static QueryParameterCollection GetInlineParameters(SqlParser parser, SqlTable table, IDataContext connection)
		{
			return new QueryParameterCollection();
		}

		public static IResultSet ExecuteResultSet(string url, IDataContext connection)
		{
			return Send(new HttpRequestMessage(HttpMethod.Get, url), connection);
		}

		public static IResultSet ExecuteResultSetWithBody(string url, string body, IDataContext connection)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
			request.Content = new StringContent(body, Encoding.UTF8, "application/json");
			return Send(request, connection);
		}

		private static IResultSet Send(HttpRequestMessage request, IDataContext connection)
		{
			string user = connection.GetConnectionProperty("User");
			if (!StringUtil2.ge(user))
			{
				string pair = user + ":" + connection.GetConnectionProperty("Password");
				request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(pair)));
			}
			int timeout = connection.GetIntOption("timeout", 0);
			using (System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource())
			{
				if (timeout > 0)
				{
					cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
				}
				HttpResponseMessage response;
				string text;
				try
				{
					response = Client.Send(request, cancel.Token);
					text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				}
				catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException)
				{
					throw new ProviderException("EvdeFenCloud", "The request to " + request.RequestUri + " failed: " + ex.Message);
				}
				JsonElement answer;
				try
				{
					answer = System.Text.Json.JsonDocument.Parse(text).RootElement.Clone();
				}
				catch (JsonException)
				{
					throw new ProviderException("EvdeFenCloud", "HTTP " + (int)response.StatusCode + ": " + text);
				}
				if (answer.TryGetProperty("error", out JsonElement error))
				{
					string message = error.TryGetProperty("message", out JsonElement m) ? m.GetString() : error.ToString();
					throw new ProviderException("EvdeFenCloud", message);
				}
				if (!response.IsSuccessStatusCode)
				{
					throw new ProviderException("EvdeFenCloud", "HTTP " + (int)response.StatusCode + ": " + text);
				}
				return new JsonResultSet(answer);
			}
		}
	}

	/// <summary>A result set over the JSON answer of the Connect server: its columns (name and server type code) and rows.</summary>
	internal sealed class JsonResultSet : IResultSet
	{
		private readonly ColumnInfo[] columns;
		private readonly List<JsonElement> rows = new List<JsonElement>();
		private readonly int affected;
		private int position = -1;

		public JsonResultSet(JsonElement answer)
		{
			List<ColumnInfo> list = new List<ColumnInfo>();
			if (answer.TryGetProperty("columns", out JsonElement cs))
			{
				foreach (JsonElement c in cs.EnumerateArray())
				{
					int type = ResultReader.FromServerDataType(c.GetProperty("dataType").GetInt32());
					list.Add(new ColumnInfo(list.Count, null, null, null, c.GetProperty("name").GetString(), type, 0, 0, 0, 0, true, false, false, false, false, false, false, null, (string)null, (IList<string>)null));
				}
			}
			this.columns = list.ToArray();
			if (answer.TryGetProperty("rows", out JsonElement rs))
			{
				foreach (JsonElement r in rs.EnumerateArray())
				{
					this.rows.Add(r);
				}
			}
			this.affected = answer.TryGetProperty("affectedRows", out JsonElement a) ? a.GetInt32() : -1;
		}

		public bool Previous()
		{
			if (this.position <= 0)
			{
				this.position = -1;
				return false;
			}
			this.position--;
			return true;
		}

		public bool Next()
		{
			if (this.position < this.rows.Count)
			{
				this.position++;
			}
			return this.position < this.rows.Count;
		}

		public bool Absolute(int row)
		{
			if (row < -1 || row >= this.rows.Count)
			{
				return false;
			}
			this.position = row;
			return true;
		}

		public void Close()
		{
			this.position = this.rows.Count;
		}

		public ColumnInfo[] GetMetadata()
		{
			return this.columns;
		}

		public object GetValue(int colIndex)
		{
			return this.GetValue(colIndex, this.columns[colIndex].GetDataType());
		}

		/// <summary>The value of the current row in the engine's type: 16 text, 3 bool, 10 short, 11 int, 12 long,
		/// 8/15 double, 7/21 decimal, 5/6 date-time, 1 binary (base64); null stays null.</summary>
		public object GetValue(int colIndex, int dataType)
		{
			JsonElement v = this.rows[this.position][colIndex];
			if (v.ValueKind == JsonValueKind.Null || v.ValueKind == JsonValueKind.Undefined)
			{
				return null;
			}
			switch (dataType)
			{
				case 3:
					return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.String && bool.Parse(v.GetString()));
				case 2:
				case 10:
					return (short)Number(v);
				case 11:
					return (int)Number(v);
				case 12:
					return (long)Number(v);
				case 8:
				case 15:
					return (double)Number(v);
				case 7:
				case 21:
					return Number(v);
				case 5:
				case 6:
					return DateTime.Parse(v.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				case 1:
					return Convert.FromBase64String(v.GetString());
			}
			return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
		}

		private static decimal Number(JsonElement v)
		{
			return v.ValueKind == JsonValueKind.String ? decimal.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDecimal();
		}

		public int GetColumnCount()
		{
			return this.columns.Length;
		}

		public int GetRowsAffected()
		{
			return this.affected;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}
	}
}
