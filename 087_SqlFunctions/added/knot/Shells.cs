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

	internal class CommandResult
	{
		public CommandResult(string name, string type) { }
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

	internal class ReaderSession
	{
		public ReaderSession(int mode, string key) { }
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

	internal class ServerVersion
	{
		public ServerVersion(int major, int minor) { }
	}

	internal class HttpContext
	{
	}

	internal class CancelSignal
	{
	}

	internal class AssemblyDetails
	{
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

	internal class EncodingWriter
	{
		public EncodingWriter(string encoding, object owner) { }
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
