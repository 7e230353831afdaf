/*
 * Under StrExprOrderBy, applies a StringOrderSpecFilter to a valid query through a SqlParser
 * wrapper. Any exception is caught into the shared error list instead of propagating.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class OrderByExpressionNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public OrderByExpressionNormalizer(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.StrExprOrderBy, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			try
			{
				new StringOrderSpecFilter().Modify(new SqlParser(statement));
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
