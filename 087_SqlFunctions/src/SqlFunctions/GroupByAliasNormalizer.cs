/*
 * Runs a ClauseAliasResolver over valid queries, for a clause picked from the options this
 * normalizer was built with.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class GroupByAliasNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public GroupByAliasNormalizer(IDataMetadata dataMetadata, IList<Exception> errorList, NormalizationOptions normalizationOptions)
			: base(normalizationOptions, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// ReplaceAliasInGroupBy targets GROUPBY, and every other option value falls through to
			// ORDERBY.
			ClauseAliasResolver resolver = new ClauseAliasResolver(null, errors, (options != NormalizationOptions.ReplaceAliasInGroupBy) ? CLAUSE_TYPE.ORDERBY : CLAUSE_TYPE.GROUPBY);
			resolver.Run(statement, metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}
}
