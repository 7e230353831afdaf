using System;
using System.Collections;
using System.IO;
using System.Text;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 089's CsvDataAccess (ODataProvider_sjccb.cs; 087's CsvDataAccess, 088's CsvDataAccess2): one delimited file as one
	// table, or every call handed to the next data access when there is one. q = SetConnectionProperties, B = SetFilePath.
	internal class XDe : IDataAccess, IMessageSink
	{
		private static readonly object syncRoot = new object();
		private readonly IDataAccess next;
		private CG context;
		private string delimiter;
		private string filename;
		private bool outputBom;
		private TextWriter writer;
		private IDataStatement preparedStatement;
		private ArrayList rows, row;

		public XDe(IDataAccess next) { this.next = next; }

		// 089's SetConnectionProperties: the settings Connect reads.
		public void q(CG context) { this.context = context; }

		// 089's SetFilePath: the file, which wins over the filename and _connection settings.
		public void B(string filename) { this.filename = filename; }

		public IDataAccess GetNext() => next;
		public bool GetAutoCommit() => next == null || next.GetAutoCommit();
		public void SetAutoCommit(bool autoCommit) => next?.SetAutoCommit(autoCommit);
		public void BeginTransaction() => next?.BeginTransaction();
		public void CommitTransaction() => next?.CommitTransaction();
		public void RollbackTransaction() => next?.RollbackTransaction();
		public int GetIsolationLevel() => next == null ? 0 : next.GetIsolationLevel();
		public void SetIsolationLevel(int level) => next?.SetIsolationLevel(level);
		public void Reset() { }
		public void TestConnection() { }
		public void CancelQuery(IDataStatement statement) { }

		public CatalogInfo[] GetCatalogs() => next != null ? next.GetCatalogs() : new CatalogInfo[0];
		public SchemaInfo[] GetSchemas(string catalog) => next != null ? next.GetSchemas(catalog) : new SchemaInfo[0];
		public TableInfo[] GetTables(string catalog, string schema, string table, string[] types) => next != null ? next.GetTables(catalog, schema, table, types) : new TableInfo[0];
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) => GetColumns(catalog, schema, table, null);
		public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) => next != null ? next.GetPrimaryKeys(catalog, schema, table) : new PrimaryKeyInfo[0];
		public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) => next != null ? next.GetForeignKeys(catalog, schema, table, keyType) : new ForeignKeyInfo[0];
		public IndexInfo[] GetIndexes(string catalog, string schema, string table) => next != null ? next.GetIndexes(catalog, schema, table) : new IndexInfo[0];
		public SpInfo[] GetProcedures(string catalog, string schema, string procedure) => next != null ? next.GetProcedures(catalog, schema, procedure) : new SpInfo[0];
		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) => next != null ? next.GetProcedureParameters(catalog, schema, procedure) : new SpParameterInfo[0];
		public SpInfo[] GetFunctions(string catalog, string schema, string function) => next != null ? next.GetFunctions(catalog, schema, function) : new SpInfo[0];
		public SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function) => next != null ? next.GetFunctionParameters(catalog, schema, function) : new SpParameterInfo[0];

		// 089's GetColumns: without a next access, the header line of the file, every column text of up to 255 characters.
		public ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			if (next != null)
			{
				return next.GetColumns(catalog, schema, table, column);
			}
			return Header(Read(true));
		}

		public IDataStatement CreateStatement(SQLQuery query) => next?.CreateStatement(query) ?? new DataStatement(null, query);

		public PreparedResult PrepareQuery(IDataStatement statement)
		{
			if (next != null)
			{
				return next.PrepareQuery(statement);
			}
			preparedStatement = statement;
			return null;
		}

		// 089's ExecuteQuery: CREATE TABLE writes the header, a prepared INSERT a row of its parameters, a SELECT reads the
		// file, DROP deletes it; the given statement always decides the kind.
		public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
		{
			SqlParser parser = statement.GetQuery().GetQuery();
			if (parser.GetCreateTable() != null)
			{
				if (File.Exists(filename))
				{
					if (parser.GetCreateTable().GetCreateIfNotExists())
					{
						throw new MelmeTro.MIRORELException("csv", "Table already exists");
					}
				}
				else
				{
					ArrayList names = new ArrayList();
					foreach (SqlColumnDefinition definition in parser.GetCreateTable().GetColumnDefinitions())
					{
						names.Add(definition.ColumnName);
					}
					Write(names);
				}
			}
			else if (parser.GetInsert() != null)
			{
				if (preparedStatement != null)
				{
					ArrayList values = new ArrayList();
					for (int i = 0; parameters != null && i < parameters.Size(); i++)
					{
						values.Add(parameters.Get(i).GetOriginalValue());
					}
					Write(values);
				}
			}
			else if (parser.GetSelect() != null && !string.Equals(parser.GetSelect().GetTableName(), "sys_sqlinfo", StringComparison.OrdinalIgnoreCase))
			{
				ArrayList all = Read(false);
				ItemQueue<ItemList2> data = new ItemQueue<ItemList2>();
				for (int i = 1; i < all.Count; i++)
				{
					ItemList2 values = new ItemList2();
					values.AddRange((ArrayList)all[i]);
					data.Add(values);
				}
				return new ResultSetFactory(context?.Session, null).g(Header(all), data).H();
			}
			else if (parser.GetDrop() != null)
			{
				lock (syncRoot)
				{
					if (File.Exists(filename))
					{
						File.Delete(filename);
					}
				}
			}
			return new ResultSetFactory(context?.Session, null).H(1).H();
		}

		// 089's Connect: the file from SetFilePath, else filename, else _connection; OutputBom (true by default); the
		// delimiter, where tab, semicolon and comma name their characters (a comma when none is set).
		public void Connect()
		{
			if (StringUtil2.Tk(filename))
			{
				filename = context.GetConnectionProperty("filename");
			}
			if (StringUtil2.Tk(filename))
			{
				filename = context.GetConnectionProperty("_connection");
			}
			outputBom = StringUtil2.kd(context.GetConnectionProperty("OutputBom"), true);
			string d = context.GetConnectionProperty("delimiter");
			delimiter = StringUtil2.Tk(d) || string.Equals(d, "comma", StringComparison.OrdinalIgnoreCase) ? "," : string.Equals(d, "tab", StringComparison.OrdinalIgnoreCase) ? "\t" : string.Equals(d, "semicolon", StringComparison.OrdinalIgnoreCase) ? ";" : d;
		}

		public void Disconnect()
		{
			lock (syncRoot)
			{
				writer?.Close();
				writer = null;
			}
		}

		private ColumnInfo[] Header(ArrayList all)
		{
			ArrayList names = all.Count == 0 ? new ArrayList() : (ArrayList)all[0];
			ColumnInfo[] columns = new ColumnInfo[names.Count];
			for (int n = 0; n < columns.Length; n++)
			{
				columns[n] = new ColumnInfo(n, null, null, null, null, (string)names[n], (string)names[n], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
			}
			return columns;
		}

		// The file's rows (the header first) through the part's CSV parser, read in blocks of 4096 characters.
		private ArrayList Read(bool headerOnly)
		{
			rows = new ArrayList();
			row = new ArrayList();
			CsvParser parser = new CsvParser(this, delimiter, false, "\r\n");
			using (TextReader reader = new StreamReader(filename))
			{
				if (headerOnly)
				{
					parser.WriteString((reader.ReadLine() ?? "") + "\r\n");
				}
				else
				{
					char[] buffer = new char[4096];
					int length;
					while ((length = reader.Read(buffer, 0, buffer.Length)) > 0)
					{
						parser.WriteCharRange(buffer, 0, length);
					}
				}
			}
			parser.CloseText();
			return rows;
		}

		public void SinkMessage(string value) { row.Add(value); }

		public void ClearMessages()
		{
			rows.Add(row);
			row = new ArrayList();
		}

		// 089's output: one delimited line (values with the delimiter, a quote or a line break quoted), the file opened once
		// for appending, with a UTF-8 byte order mark unless OutputBom is off.
		private void Write(ArrayList values)
		{
			StringBuilder line = new StringBuilder();
			for (int i = 0; i < values.Count; i++)
			{
				string text = values[i] == null ? "" : values[i].ToString();
				if (text.Contains(delimiter) || text.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
				{
					text = "\"" + text.Replace("\"", "\"\"") + "\"";
				}
				line.Append(i == 0 ? "" : delimiter).Append(text);
			}
			lock (syncRoot)
			{
				if (writer == null)
				{
					writer = new StreamWriter(filename, true, outputBom ? Encoding.UTF8 : new UTF8Encoding(false));
				}
				writer.Write(line.Append("\r\n").ToString());
			}
		}
	}

	// 089's IDataConnection2 as its CsvDataAccess reads it: the connection properties by name (any case), and the session
	// the result sets are made over (089's ResultFactory(context, null)); CsvDataAccess passes none.
	internal sealed class CG
	{
		private readonly HeaderCollection properties;
		public readonly IDataSession Session;

		public CG(HeaderCollection properties, IDataSession session)
		{
			this.properties = properties;
			this.Session = session;
		}

		public string GetConnectionProperty(string name)
		{
			if (properties != null)
			{
				foreach (DictionaryEntry entry in properties)
				{
					if (string.Equals(entry.Key as string, name, StringComparison.OrdinalIgnoreCase))
					{
						return entry.Value as string;
					}
				}
			}
			return null;
		}
	}

	// 088's ResultSetProcessor: CsvDataAccess's replicator, the cache writer DataAccessBase.CreateColumnTypeChanger
	// makes, logging at the access's error level.
	internal sealed class ky : TableReplicator
	{
		public ky(DataAccessBase access) : base(access, access.amo.GetLogger(), DataAccessBase.ame)
		{
		}
	}

	internal static class ReplicationBaseCalls
	{
		// CsvDataAccess's call on its ReplicationBase field: TableReplicator.Replicate.
		public static ReplicationResult Replicate(this ReplicationBase replicator, IResultSet results, SqlTable table, CastContext context) => ((TableReplicator)replicator).Replicate(results, table, context);
	}
}
