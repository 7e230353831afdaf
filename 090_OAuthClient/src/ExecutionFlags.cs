/*
 * Bit flags that choose how a query is executed, plus GetFlags, which adjusts the stored value for
 * a given connection and query. Standard survives only for SELECT or GETDELETED statements when
 * "MaxThreads" is above 1 (default 5) and the connection has no test file; otherwise it is
 * cleared. The ClientPaging bit is added when that connection option is on and the select has no
 * positive offset.
 */
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class ExecutionFlags
	{
		/// <summary>
		/// Values are powers of two so they can be combined with |.
		/// </summary>
		public static int None = 0;
		public static int Standard = 1;
		public static int Streaming = 2;
		public static int ClientPaging = 4;
		public static int Sequential = 8;

		public static ExecutionFlags StandardInstance   = new ExecutionFlags(Standard);
		public static ExecutionFlags NoneInstance = new ExecutionFlags(None);
		public static ExecutionFlags StreamingInstance   = new ExecutionFlags(Streaming);
		public static ExecutionFlags SequentialInstance   = new ExecutionFlags(Sequential);

		private int initialFlags;
		private int flags;

		public ExecutionFlags(int value)
		{
			flags = initialFlags = value;
		}

		protected internal ExecutionFlags() : this(ExecutionFlags.None)
		{
		}

		public int GetFlags(IDataConnection connection, SQLQuery query)
		{
			StatementType statementType = query.GetQuery().GetStatementType();

			int result = this.flags;
			// Only an exact Standard value is checked; any other value skips this block.
			if (this.flags == ExecutionFlags.Standard)
			{
				if (ExecutionFlags.ParseIntOrDefault(connection.GetConnectionProperty("MaxThreads"), 5) > 1 &&
					!ProviderUtilities.HasTestFile(connection))
				{
					switch (statementType)
					{
						case StatementType.SELECT:
						case StatementType.GETDELETED:
							break;
						default:
							// ANDing with None (0) clears every bit, so Standard (1) becomes 0.
							result &= ExecutionFlags.None;
							break;
					}
				}
				else
					result &= ExecutionFlags.None;
			}

			if (connection is IConnection &&
				((IConnection)connection).SH(DbOptions.ClientPagingMode))
			{
				SqlQueryStatement select = query.GetQuery().GetSelect();
				if (select != null &&
					select.GetOffset() <= 0)
					result |= ExecutionFlags.ClientPaging;
			}

			// The stored flags are reset to the constructor value before returning.
			this.flags = this.initialFlags;
			return result;
		}

		protected internal static int ParseIntOrDefault(string text, int defaultValue)
		{
			int result;
			try
			{
				result = StringUtil2.kW(text, defaultValue);
			}
			catch (Exception)
			{
				// Any exception while parsing yields the default.
				result = defaultValue;
			}
			return result;
		}
	}
}
