/*
 * Rewrites IN (SELECT ...) subqueries under SemiAntiJoinIN using a SubQueryJoinNormalizer,
 * WildcardExpander, QueryNormalizer and SemiJoinNormalizer, each built around the next, with null
 * given to the last. Apply runs only when a SubqueryDetectorVisitor finds such a condition.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class SemiJoinInRewriter : NormalizerBase
	{
		private IList<Exception> errors;

		public SemiJoinInRewriter(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.SemiAntiJoinIN, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			SubQueryJoinNormalizer normalizer = new SubQueryJoinNormalizer(new WildcardExpander(new QueryNormalizer(new SemiJoinNormalizer(NormalizationOptions.SemiAntiJoinIN, null, errors), errors), errors), errors);
			normalizer.Run((SqlQueryStatement)statement, metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			SubqueryDetectorVisitor detector = new SubqueryDetectorVisitor();
			try
			{
				statement.Accept((ISqlQueryVisitor)detector);
			}
			catch (Exception item)
			{
				// A failed scan is recorded, and the flag still reports whatever the detector saw
				// before the failure.
				errors.Add(item);
			}
			return detector.HasInSelect();
		}
	}
}
