/*
 * Runs a TableInfoResolver with metadata and the shared error list under ResolveObjectNames. It
 * covers valid queries and also the insert, update and delete statements that IsValidModification
 * accepts.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class ObjectNameResolver : NormalizerBase
	{
		private IList<Exception> errors;

		public ObjectNameResolver(IDataMetadata dataMetadata, IList<Exception> errorList)
			: base(NormalizationOptions.ResolveObjectNames, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			TableInfoResolver resolver = new TableInfoResolver(null, errors);
			resolver.Run(statement, metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			if (!NormalizerBase.IsValidQuery(statement))
			{
				return NormalizerBase.IsValidModification(statement);
			}
			return true;
		}
	}
}
