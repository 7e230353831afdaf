using System;
using EvdeFen.Sql;

// Types of the Connect driver's runtime that no part holds, declared with what the declarations of their callers
// show (kind, base, constructors). They stay out of the build with the knot (see README); members follow from the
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
	}

	/// <summary>The receiver of the rows and events that a script feed produces.</summary>
	internal interface FeedSink
	{
	}

	/// <summary>A bulk transfer of rows into a cache or replication table.</summary>
	internal interface BulkTransfer
	{
	}

	/// <summary>The key of a bucket of grouped rows.</summary>
	internal interface KeyBucket
	{
	}

	/// <summary>The receiver of the events of a markup (XML/JSON) stream.</summary>
	internal interface XmlParserBase
	{
	}

	/// <summary>A data access that reads and writes the cache database.</summary>
	internal interface CacheAccess
	{
	}

	/// <summary>A source of rows that takes part in a join.</summary>
	internal interface JoinPredicate
	{
	}

	/// <summary>The listener of a try keyword's blocks.</summary>
	internal interface hgx
	{
	}

	/// <summary>The listener of the archive toolkit's events.</summary>
	internal interface Jot
	{
	}

	/// <summary>A resource that its owner frees when the enumeration ends.</summary>
	internal interface DisposableResource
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
	internal class CommandResult
	{
		public string Name;
		public string Description;
		public string OperationName;
		public string Methods;
		public string Properties;
		public SynchronizedHashtable OtherAttributes;
		public ObjectList Inputs = new ObjectList();
		public ObjectList Outputs = new ObjectList();

		/// <summary>The info of the script name, read from source (a script file or the kind of built-in script).</summary>
		public CommandResult(string name, string source)
		{
			this.Name = name;
		}
	}

	internal class JsonNavigator
	{
		public JsonNavigator() { }
		public JsonNavigator(IJsonParserHandler handler) { }
	}

	internal class XmlNavigator
	{
		public XmlNavigator() { }
		public XmlNavigator(object owner) { }
		public XmlNavigator(object owner, object context) { }
	}

	internal class RequestExecutor
	{
		public RequestExecutor(object client) { }
	}

	/// <summary>A lock by name around the schema files and the user views: mode 1 is shared by every process of the
	/// machine (a named mutex), mode 0 by this process only.</summary>
	internal class ReaderSession
	{
		private readonly System.Threading.Mutex mutex;

		public ReaderSession(int mode, string key)
		{
			if (mode == 1)
			{
				System.Text.StringBuilder name = new System.Text.StringBuilder("EvdeFen_");
				foreach (char c in key ?? "")
				{
					name.Append(char.IsLetterOrDigit(c) ? c : '_');
				}
				this.mutex = new System.Threading.Mutex(false, name.ToString());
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
	}

	internal class NativeRequest
	{
		public NativeRequest(ResultListener listener) { }
		public NativeRequest(object owner, object listener) { }
	}

	internal class BulkCopier
	{
	}

	internal class yVI
	{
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

	internal class HttpContext
	{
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

	internal class AppConstants
	{
		public AppConstants() { }
		public AppConstants(string name, string path, object dataSource, int mode) { }
	}

	internal class XmlPathCursor
	{
	}

	internal class ServiceResolver
	{
	}

	internal class JoF
	{
		public JoF(object owner, object listener) { }
	}

	internal class HttpClientSession
	{
		public HttpClientSession(object owner) { }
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

	internal class StringList
	{
	}

	internal class AesCipher
	{
	}

	internal class PublicKeyCipher
	{
	}

	internal abstract class ByteWriterBase
	{
		public abstract void Write(byte[] data, int offset, int count);
		public abstract int GetLength();
		public abstract byte[] ToArray();
		public abstract void Clear();
	}

	internal partial class QueryNode2
	{
		/// <summary>The details a node copies from its source.</summary>
		internal class fH
		{
		}
	}
}
