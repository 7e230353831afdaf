/*
 * Runs a FormulaAliasSubstituter over valid queries, for a clause picked from the options this
 * normalizer was built with.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class GroupByAliasSubstituteNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public GroupByAliasSubstituteNormalizer(IDataMetadata dataMetadata, IList<Exception> errorList, NormalizationOptions normalizationOptions)
			: base(normalizationOptions, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// ReplaceByAliasInGroupBy targets GROUPBY, and every other option value falls through
			// to ORDERBY.
			FormulaAliasSubstituter substituter = new FormulaAliasSubstituter(null, errors, (options != NormalizationOptions.ReplaceByAliasInGroupBy) ? CLAUSE_TYPE.ORDERBY : CLAUSE_TYPE.GROUPBY);
			substituter.Run(statement, metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}
}
