/*
 * Rewrites EXISTS subqueries under SemiAntiJoinEXISTS using a SubQueryJoinNormalizer,
 * WildcardExpander, QueryNormalizer and SemiJoinNormalizer, each built around the next, with null
 * given to the last. Apply runs only when a SubqueryDetectorVisitor finds an EXISTS condition.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class SemiJoinExistsRewriter : NormalizerBase
	{
		private IList<Exception> errors;

		public SemiJoinExistsRewriter(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.SemiAntiJoinEXISTS, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			SubQueryJoinNormalizer normalizer = new SubQueryJoinNormalizer(new WildcardExpander(new QueryNormalizer(new SemiJoinNormalizer(NormalizationOptions.SemiAntiJoinEXISTS, null, errors), errors), errors), errors);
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
			return detector.HasExists();
		}
	}
}
