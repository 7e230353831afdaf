using System;
using EvdeFen.Sql;

// Types of the Connect driver's runtime that no part holds, declared with what the declarations of their callers
// show (kind, base, constructors); members follow from the
// bodies of their callers.
namespace SqlFunctions
{
	/// <summary>A script keyword (the script interpreter's tags): it runs in a request context (WN) and writes its code
	/// (WU). Each keyword names these two its own way and maps them in one line; callers use the other names too.</summary>
	internal interface BaseTag
	{
		void WN(RequestContext context);

		void WU(CodeBuilder builder);

		void Run(RequestContext context) { this.WN(context); }

		void Execute(RequestContext context) { this.WN(context); }

		void Emit(CodeBuilder builder) { this.WU(builder); }

		void Visit(CodeBuilder builder) { this.WU(builder); }

		void WriteCode(CodeBuilder builder) { this.WU(builder); }

		void EmitCode(CodeBuilder builder) { this.WU(builder); }
	}

	/// <summary>The receiver of the rows and events that a script feed produces: AddStatement takes an item of output (the copy that
	/// a flush keyword or an escape-cache block hands it, marked writable so that it is written, not skipped), as
	/// StatementCollector's does.</summary>
	internal interface FeedSink
	{
		void AddStatement(DataRow2 item);
	}

	/// <summary>A bulk transfer of rows into a cache or replication table: the rows of a result written to a table under
	/// the parse options, with the result of the transfer (BulkCacheWriter's Transfer; a data access is one through its
	/// ApplyColumnTypeChanges, which chooses the mode and hands the rows to its bulk writer under that name; the cache
	/// executor names it V).</summary>
	internal interface BulkTransfer
	{
		ValidationResult Transfer(IResultSet rows, SqlTable table, ParseOptions options);

		ValidationResult ApplyColumnTypeChanges(IResultSet rows, SqlTable table, ParseOptions options) { return this.Transfer(rows, table, options); }

		ValidationResult V(IResultSet rows, SqlTable table, ParseOptions options) { return this.Transfer(rows, table, options); }
	}

	/// <summary>The key of a bucket of grouped rows.</summary>
	internal interface KeyBucket
	{
		// The key values of a bucket of the keyed row buffer and its rows, as RowBucket, its implementer, holds them.
		int Count { get; }

		IComparableValue Get(int index);

		int Size();

		void Clear();

		void ResetCursor();

		IRow NextRow();

		void AddRow(IRow row);
	}

	/// <summary>The receiver of the events of a markup (XML/JSON) stream.</summary>
	internal partial interface XmlParserBase
	{
	}

	/// <summary>A data access that reads and writes the cache database.</summary>
	internal partial interface CacheAccess
	{
	}

	/// <summary>A source of rows that takes part in a join.</summary>
	internal interface JoinPredicate
	{
	}

	/// <summary>A resource that its owner frees when the enumeration ends.</summary>
	internal partial interface DisposableResource
	{
	}

	/// <summary>Builds the comparers of the terms of a row filter.</summary>
	internal abstract class RowFilterBuilder
	{
	}

	/// <summary>The finder of the types of an assembly.</summary>
	internal abstract class TypeFinderBase
	{
	}

	/// <summary>A connector type that an assembly offers, with its kind.</summary>
	internal struct ConnectorInfo
	{
		public string Name;
		public string FullName;
		public string AssemblyQualifiedName;
		public int Kind;
		public Type ConnectorType;
	}

	/// <summary>An aggregate (SUM, AVG, MIN, MAX) of the engine's function table; with a table the server computes it.</summary>
	internal abstract class AggregateFunction : SqlFunctionBase
	{
		private readonly bool serverSide;

		protected AggregateFunction(string name, int returnDataType, bool serverSide) : base(name, returnDataType, 1, 1)
		{
			this.serverSide = serverSide;
		}

		public override bool IsAggregateFunction()
		{
			return true;
		}

		public override bool IsServerSideFunction()
		{
			return this.serverSide;
		}
	}

	/// <summary>The description of a script's operation (its info element): name, description, operation name, methods,
	/// properties, other attributes, inputs and outputs.</summary>
	/// <summary>A lock by name around the schema files and the user views: mode 1 is shared by every process of the
	/// machine (a named mutex), mode 0 by this process only.</summary>
	internal class ReaderSession
	{
		private readonly System.Threading.Mutex mutex;

		private readonly string name;

		public ReaderSession(int mode, string key)
		{
			if (mode == 1)
			{
				System.Text.StringBuilder name = new System.Text.StringBuilder("EvdeFen_");
				foreach (char c in key ?? "")
				{
					name.Append(char.IsLetterOrDigit(c) ? c : '_');
				}
				this.name = name.ToString();
				this.mutex = new System.Threading.Mutex(false, this.name);
			}
			else
			{
				this.mutex = new System.Threading.Mutex(false);
			}
		}

		public System.Threading.Mutex GetConnection()
		{
			return this.mutex;
		}

		/// <summary>Takes the session (waits for the mutex), as a reader of the saved views does before reading the file.</summary>
		public void f()
		{
			this.mutex.WaitOne();
		}

		/// <summary>Gives the session back.</summary>
		public void b()
		{
			this.mutex.ReleaseMutex();
		}

		/// <summary>Waits for the lock; a lock that its holder left without releasing is taken over.</summary>
		public void OpenConnection()
		{
			try
			{
				this.mutex.WaitOne();
			}
			catch (System.Threading.AbandonedMutexException)
			{
			}
		}

		public void CloseConnection()
		{
			this.mutex.ReleaseMutex();
		}

		/// <summary>The system-wide name of a session shared between processes (mode 1), null for one of this process only:
		/// the schema generation keys a connection's session by its file lock location when the shared one is named.</summary>
		public string e()
		{
			return this.name;
		}

		/// <summary>Takes the session for writing (BeginWrite, the schema generation), as OpenConnection does.</summary>
		public void L()
		{
			this.OpenConnection();
		}

		/// <summary>Gives the session back after writing.</summary>
		public void X()
		{
			this.CloseConnection();
		}
	}

	/// <summary>A bulk copy into a table of the cache database, as the bulk and temp-table strategies use it when the data
	/// access gives one (CreateCacheResult): its target table (C; b its name in the log line), its column mappings (m), the
	/// transaction it joins (n) and the rows written (B). No data access here gives one (the base and SQL Server
	/// give null, and the strategies then insert row by row), so it stands here as the contract they call.</summary>
	internal abstract class BulkCopier
	{
		public abstract void C(EvdeFen.Sql.SqlTable table);

		public abstract string b();

		public abstract void m(EvdeFen.Sql.ColumnInfo[] columns);

		public abstract void n(System.Data.Common.DbTransaction transaction);

		public abstract void B(System.Data.DataTable rows);
	}

	/// <summary>Which metadata the metadata cache keeps (MetadataTableCache.GetCacheConfig, from the connection's cache
	/// options by CacheMetadataKind): catalogs and schemas (one switch), tables and q (one switch; GetTables reads Tables),
	/// columns, procedures, procedure parameters, indexes, foreign keys.</summary>
	internal class MetadataCacheConfig
	{
		public bool Catalogs;
		public bool Schemas;
		public bool q;
		public bool Tables;
		public bool Columns;
		public bool Procedures;
		public bool ProcedureParameters;
		public bool Indexes;
		public bool ForeignKeys;
	}

	/// <summary>The version of the cache or replication database server (major.minor); D is the callers' name for Major.</summary>
	internal class ServerVersion
	{
		public readonly int Major;
		public readonly int Minor;

		public ServerVersion(int major, int minor)
		{
			this.Major = major;
			this.Minor = minor;
		}

		public int D { get { return this.Major; } }
	}

	/// <summary>The cancellation of a running script operation, set when the iteration over its rows stops.</summary>
	internal class CancelSignal
	{
		private volatile bool cancelled;

		public void v()
		{
			this.cancelled = true;
		}
	}

	/// <summary>What an assembly of connectors says of itself (its attributes, location and file name).</summary>
	internal class AssemblyDetails
	{
		public string Version;
		public string Company;
		public string Configuration;
		public string Title;
		public string Description;
		public string Product;
		public string Copyright;
		public string Keywords;
		public string Url;
		public string Platforms;
		public string Location;
		public string FileName;
	}

	/// <summary>The XML cursor of the XML column reader (SqlOrz's XmlColumnReader), from that reader's calls, over the
	/// short names of XmlNavigator: i keeps the tree (SetBuildDom), X gives the text, b reads it; r moves to a path (refused when it
	/// reaches none), P is the current path, H the current element's own text; j, d and f are the number, the names and the
	/// values of its attributes.</summary>
	internal class XmlPathCursor
	{
		private readonly XmlNavigator navigator = new XmlNavigator();

		public void i(bool buildDom) { this.navigator.SetBuildDom(buildDom); }

		public void X(string text) { this.navigator.SetInput(text); }

		public void b() { this.navigator.Parse(); }

		public void r(string path) { this.navigator.tv(path); }

		public string P() { return this.navigator.Y(); }

		public string H() { return this.navigator.c(); }

		public int j() { return this.navigator.b(); }

		public string d(int index) { return this.navigator.k(index); }

		public string f(int index) { return this.navigator.L(index); }
	}

	internal class ServiceResolver
	{
	}


	/// <summary>Text written in an encoding to a byte writer: s adds text, Q hands the bytes gathered so far over in one block.</summary>
	internal class EncodingWriter
	{
		private readonly System.Text.Encoding encoding;
		private readonly IByteWriter sink;
		private readonly System.IO.MemoryStream bytes = new System.IO.MemoryStream();

		public EncodingWriter(string encoding, IByteWriter sink)
		{
			this.encoding = System.Text.Encoding.GetEncoding(encoding);
			this.sink = sink;
		}

		public void s(string text)
		{
			byte[] data = this.encoding.GetBytes(text ?? "");
			this.bytes.Write(data, 0, data.Length);
		}

		public void Q()
		{
			this.sink.WriteBytes(this.bytes.GetBuffer(), 0, (int)this.bytes.Length);
			this.bytes.SetLength(0);
		}
	}

	/// <summary>AES over .NET's System.Security.Cryptography.Aes for the encrypting and decrypting streams of the cache:
	/// mode (d), padding (T), key (X), IV (k), the setting IncludeIV=true (r: the IV travels in front of the data, a random one
	/// when encrypting), and chunk by chunk encryption (f) and decryption (b), the last chunk closing the padding.</summary>
	internal partial class AesCipher
	{
		private readonly System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
		private bool includeIV;
		private System.Security.Cryptography.ICryptoTransform transform;
		private byte[] pending = new byte[0];

		public void d(string mode)
		{
			this.aes.Mode = (System.Security.Cryptography.CipherMode)Enum.Parse(typeof(System.Security.Cryptography.CipherMode), mode, true);
		}

		public void T(string padding)
		{
			this.aes.Padding = (System.Security.Cryptography.PaddingMode)Enum.Parse(typeof(System.Security.Cryptography.PaddingMode), padding, true);
		}

		public void X(byte[] key)
		{
			this.aes.Key = key;
			this.transform = null;
		}

		public void k(byte[] iv)
		{
			this.aes.IV = iv;
			this.transform = null;
		}

		/// <summary>A setting name=value; IncludeIV is the one the streams set.</summary>
		public void r(string setting)
		{
			int eq = setting.IndexOf('=');
			if (eq > 0 && string.Equals(setting.Substring(0, eq).Trim(), "IncludeIV", StringComparison.OrdinalIgnoreCase))
			{
				this.includeIV = StringUtil2.ToBoolean(setting.Substring(eq + 1).Trim(), false);
			}
		}

		/// <summary>Encrypts the next chunk; the first one starts with the IV when IncludeIV is set.</summary>
		public byte[] f(byte[] data, bool isLast)
		{
			byte[] head = new byte[0];
			if (this.transform == null)
			{
				if (this.includeIV)
				{
					this.aes.GenerateIV();
					head = this.aes.IV;
				}
				this.transform = this.aes.CreateEncryptor();
			}
			byte[] body = this.Run(data, isLast);
			byte[] result = new byte[head.Length + body.Length];
			Array.Copy(head, result, head.Length);
			Array.Copy(body, 0, result, head.Length, body.Length);
			return result;
		}

		/// <summary>Decrypts the next chunk; with IncludeIV the first block of the data is the IV.</summary>
		public byte[] b(byte[] data, bool isLast)
		{
			if (this.transform == null)
			{
				if (this.includeIV)
				{
					byte[] all = Concat(this.pending, data);
					if (all.Length < 16 && !isLast)
					{
						this.pending = all;
						return new byte[0];
					}
					if (all.Length < 16)
					{
						throw new System.Security.Cryptography.CryptographicException("The input data is not a complete block.");
					}
					byte[] iv = new byte[16];
					Array.Copy(all, iv, 16);
					this.aes.IV = iv;
					data = new byte[all.Length - 16];
					Array.Copy(all, 16, data, 0, data.Length);
					this.pending = new byte[0];
				}
				this.transform = this.aes.CreateDecryptor();
			}
			return this.Run(data, isLast);
		}

		/// <summary>Whole blocks now, the rest kept for the next chunk; the last chunk goes through the final block.</summary>
		private byte[] Run(byte[] data, bool isLast)
		{
			byte[] all = Concat(this.pending, data);
			if (isLast)
			{
				this.pending = new byte[0];
				byte[] last = this.transform.TransformFinalBlock(all, 0, all.Length);
				this.transform = null;
				return last;
			}
			int whole = all.Length - all.Length % 16;
			this.pending = new byte[all.Length - whole];
			Array.Copy(all, whole, this.pending, 0, this.pending.Length);
			byte[] output = new byte[whole + 16];
			int written = whole == 0 ? 0 : this.transform.TransformBlock(all, 0, whole, output, 0);
			Array.Resize(ref output, written);
			return output;
		}

		private static byte[] Concat(byte[] a, byte[] b)
		{
			byte[] c = new byte[a.Length + b.Length];
			Array.Copy(a, c, a.Length);
			Array.Copy(b, 0, c, a.Length, b.Length);
			return c;
		}
	}

	internal partial class PublicKeyCipher
	{
	}

	internal abstract partial class ByteWriterBase
	{
		public abstract void Write(byte[] data, int offset, int count);
		public abstract int GetLength();
		public abstract byte[] ToArray();
		public abstract void Clear();
	}

	internal partial class QueryNode2
	{
		/// <summary>The details a node copies from its source.</summary>
		internal class NodeDetails
		{
		}
	}
}
