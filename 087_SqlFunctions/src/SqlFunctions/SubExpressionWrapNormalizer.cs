/*
 * Under WrapSubExpr, applies a SubQueryColumnWrapper to a valid query through a SqlParser wrapper,
 * recording any thrown exception in the shared error list.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class SubExpressionWrapNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public SubExpressionWrapNormalizer(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.WrapSubExpr, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			try
			{
				new SubQueryColumnWrapper().Modify(new SqlParser(statement));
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
