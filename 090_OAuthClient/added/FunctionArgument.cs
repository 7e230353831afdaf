using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// A function's argument or result as the SQL engine binds it: its column (dynamic binding) and its value (static
	/// binding). SqlFunctionBase.Prepare gives its result column so; like 088's CastFunctionArg.
	/// </summary>
	internal class FunctionArgument : IFunctionArg
	{
		private readonly ColumnInfo column;
		private readonly SqlValue value;

		public FunctionArgument(ColumnInfo column, SqlValue value)
		{
			this.column = column;
			this.value = value;
		}

		public ColumnInfo GetDynamicBinding() { return column; }

		public SqlValue GetStaticBinding() { return value; }
	}

	/// <summary>The SQL functions' errors (SqlFunctionBase.Prepare): x the message with its values, Y the error of a source.</summary>
	internal static partial class ErrorFormatter
	{
		public static string x(string message, params object[] args) { return ErrorFactory.c(message, args); }

		public static System.Exception Y(string source, string message) { return new MIRORELException(source, message); }
	}
}
