/*
 * Under the EquiInnerJoin option, runs a FullJoinRewriter with the shared metadata and error list
 * over each statement that passes IsValidQuery.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class EquiJoinNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public EquiJoinNormalizer(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.EquiInnerJoin, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			FullJoinRewriter rewriter = new FullJoinRewriter(null, errors);
			rewriter.Run(statement, metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}
}
