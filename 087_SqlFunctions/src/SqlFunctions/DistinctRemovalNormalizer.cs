/*
 * Under RemoveDistinctIfColumnUnique, runs a DistinctGroupByVisitor over a valid query to drop
 * redundant DISTINCT and GROUP BY. Any exception the visit throws is recorded in the shared error
 * list.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class DistinctRemovalNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public DistinctRemovalNormalizer(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.RemoveDistinctIfColumnUnique, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			DistinctGroupByVisitor visitor = new DistinctGroupByVisitor(metadata);
			try
			{
				statement.Accept((ISqlQueryVisitor)visitor);
			}
			catch (Exception item)
			{
				errors.Add(item);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}
}
