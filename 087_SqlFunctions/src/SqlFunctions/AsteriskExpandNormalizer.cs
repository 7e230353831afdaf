/*
 * Under the ExpandAsterisk option, runs a SubQueryJoinNormalizer built around a WildcardExpander
 * over a valid query, with both writing into the caller's error list.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class AsteriskExpandNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public AsteriskExpandNormalizer(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.ExpandAsterisk, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			SubQueryJoinNormalizer normalizer = new SubQueryJoinNormalizer(new WildcardExpander(null, errors, true), errors);
			// The cast holds because CanApply only admits statements that pass IsValidQuery, which
			// requires a SqlQueryStatement.
			normalizer.Run((SqlQueryStatement)statement, metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}
}
