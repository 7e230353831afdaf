// The readable names that RESTBatchCommand calls, mapped in one line each to the short names that
// RESTCommand calls for the same work (its VerifyConnectionPresentAndOpen and parameter binding):
// the connection's IConnection B and statement factory D, the statement of a command Tm, the
// time-out t, the parser j, close nQU, the connection P/F, the context variables x, the flags nQG
// (4: a valid licence is needed), the date settings ips (irh: dates are sent as GMT), the open
// check H and an engine option as a flag bJ. BatchPreparable, IBatchRunner and IBatchSink are the
// interfaces that the batch managers (SqlBatchManager, BatchOperationManager.cs's BatchOperationManager) declare;
// only ResetLoadState is called through them.
using System.Data.CData.REST;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal interface BatchPreparable
	{
		void ResetLoadState();
	}

	internal interface IBatchRunner
	{
	}

	internal interface IBatchSink
	{
	}

	/// <summary>The first form of IBatchOperationMgr: the manager stages the rows of the parsed query alone.</summary>
	internal partial class SqlBatchManager
	{
		public void AddBatch(SqlParser parser) { this.AddBatch(null, parser); }

		public void AddBatch(SqlParser parser, QueryParameterCollection parameters) { this.AddBatch(null, parser, parameters); }
	}

	internal static class BatchNames
	{
		public static IConnection GetConnectionSettings(this ConnectionBase2 connection) { return connection.B(); }

		public static StatementFactory GetStatementFactory(this ConnectionBase2 connection) { return connection.D(); }

		public static AdoStatement CreateStatement(this StatementFactory factory, IConnection connection, int commandType, string text) { return factory.Tm(connection, commandType, text); }
	}

	internal abstract partial class AdoStatement
	{
		public IDataStatement StatementProperties { get { return this.statement; } }

		public void SetQueryTimeout(int timeout) { this.t(timeout); }

		public SqlParser GetStatement() { return this.j(); }

		public void Close() { this.nQU(); }

		public IConnection GetConnection() { return this.P(); }

		public void SetConnection(IConnection connection) { this.F(connection); }

		public void SetContextVariables(System.Collections.Hashtable variables) { this.x(variables); }

		public int GetInstructions() { return this.nQG(); }
	}

	internal abstract partial class IConnection
	{
		internal DateSettings Options { get { return this.ips; } }

		public bool IsConnected() { return this.H(); }

		public bool GetBoolean(DbOptions option, bool fallback) { return this.bJ(option, fallback); }

		public int GetInteger(string name, int fallback) { return this.GetIntProperty(name, fallback); }

		/// <summary>
		/// The manager of a batch of the statement (087's CreateBatchOperation): a read-only data source
		/// refuses it; in "General" batch mode the statements run one by one (BatchOperationManager), else
		/// the rows are staged in the memory tables of the connection's bulk store (SqlBatchManager).
		/// </summary>
		public IBatchOperationMgr CreateBatchOperationMgr(SqlStatement statement)
		{
			if (this.GetBoolProperty("readonly", false))
			{
				throw RestErrorMessages.CreateRestExceptionWithMessage(500, "The read-only data source supports only SELECT queries.");
			}
			if (string.Equals(System.Convert.ToString(this.LL(DbOptions.BatchOperationMode)), "General", System.StringComparison.OrdinalIgnoreCase))
			{
				return new BatchOperationManager(this);
			}
			return new SqlBatchManager(this);
		}

		internal sealed partial class DateSettings
		{
			internal bool UseLocalTime { get { return this.irh; } }
		}
	}

	public static partial class StringUtil2
	{
		/// <summary>A parameter without a name (as 088's batch command tests it: null or empty).</summary>
		public static bool IsUnnamedParameter(string name) { return string.IsNullOrEmpty(name); }
	}

	internal static partial class TimeConstants
	{
		internal static readonly long TimeZeroTicks = h;
	}
}
