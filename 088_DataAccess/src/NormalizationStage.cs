namespace DataAccess
{
	using System;
	using System.Collections.Generic;
	using EvdeFen.Sql;

	/// <summary>
	/// Base for a linked chain of stages: each stage runs its own work and then passes the same
	/// statement and metadata to NextStage, so the order is fixed when the chain is built.
	/// </summary>
	internal abstract class NormalizationStage : INormalizationStage
	{

		protected internal readonly NormalizationStage NextStage;

		protected internal readonly IList<Exception> Errors;

		public abstract void ExecuteStatement(SqlStatement sqlStatement, IDataMetadata metadata);

		/// <summary>
		/// Both next and errorStack may be null; a null next ends the chain and a null errorStack
		/// drops errors instead of recording them.
		/// </summary>
		protected internal NormalizationStage(NormalizationStage next, IList<Exception> errorStack)
		{
			this.NextStage = next;
			this.Errors = errorStack;
		}

		public void Run(SqlStatement sqlStatement, IDataMetadata metadata)
		{
			Exception error = null;
			try
			{
				ExecuteStatement(sqlStatement, metadata);
			}
			catch (Exception e)
			{
				error = e;
				if (Errors != null)
				{
					// A null error list is allowed; the exception is then swallowed and only the
					// chain decision below sees it.
					Errors.Add(e);
				}
				return;
			}
			finally
			{
				// The next stage is run from finally only when the error test passes; because the
				// catch returns, this is the only place a failed stage can still hand on to the
				// next one.
				if (NextStage != null && !NormalizationLog.g(error))
				{
					NextStage.Run(sqlStatement, metadata);
				}
			}
		}
	}
}
