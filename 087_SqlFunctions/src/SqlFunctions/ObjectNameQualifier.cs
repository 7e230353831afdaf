/*
 * Runs an AliasLengthLimiter over valid queries with the metadata and the shared error list, and
 * reports ResolveObjectNames as its option.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class ObjectNameQualifier : NormalizerBase
	{
		private IList<Exception> errors;

		public ObjectNameQualifier(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.ResolveObjectNames, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			AliasLengthLimiter limiter = new AliasLengthLimiter(null, errors);
			limiter.Run(statement, metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}
}
