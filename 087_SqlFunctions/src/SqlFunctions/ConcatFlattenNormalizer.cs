/*
 * Under the ConcatFlatten option, runs a ConcatColumnRewriter over each statement that passes
 * IsValidQuery, passing the shared metadata and error list.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class ConcatFlattenNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public ConcatFlattenNormalizer(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.ConcatFlatten, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			ConcatColumnRewriter rewriter = new ConcatColumnRewriter(null, errors);
			rewriter.Run((SqlQueryStatement)statement, metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}
}
