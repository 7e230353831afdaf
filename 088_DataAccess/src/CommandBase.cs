// BatchDataAdapter casts a batched command to CommandWrapper and asks it what GoogleAnalyticsCommand overrides of
// CommandBase (GetSqlParser, GetContextVariables, DeriveParameters, its statement executor), as 087's
// BatchingDataAdapter casts to DbCommandBase, ConnectCommand's base: one type under both names.
global using CommandWrapper = DataAccess.CommandBase;

using System;
using System.Collections;
using System.Data.Common;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The base of the provider's commands (GoogleAnalyticsCommand), like 087's readable twin DbCommandBase: the reader
	/// last handed out, the parameters and parsed statements of the command text, its statement executor and context
	/// variables, and a Dispose that closes the command (Close errors swallowed, the finalizer the same).
	/// </summary>
	public abstract class CommandBase : DbCommand
	{
		internal DbDataReader DataReader;

		internal abstract QueryParameterCollection DeriveParameters();

		internal abstract SqlParser GetSqlParser(string sql);

		internal abstract QueryExecutor GetCDataStatement();

		internal abstract Hashtable GetContextVariables();

		/// <summary>The statement executor under the name BatchDataAdapter calls.</summary>
		internal QueryExecutor GetEvdeFenStatement() { return this.GetCDataStatement(); }

		~CommandBase()
		{
			try
			{
				Dispose(true);
			}
			catch
			{
			}
		}

		protected sealed override void Dispose(bool disposing)
		{
			try
			{
				this.Close();
			}
			catch
			{
			}
			base.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Close()
		{
		}
	}

	internal abstract partial class QueryExecutor
	{
		/// <summary>The prepared statement, as BatchDataAdapter hands it to the batch manager.</summary>
		internal IDataStatement Y { get { return this.Statement; } }
	}
}
