/*
 * Runs an AliasNestedTables pass, built around a FormulaColumnAliasRewriter, over valid queries
 * under the AnonymousAlias option. Both passes share the caller's error list.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class AnonymousAliasNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public AnonymousAliasNormalizer(IDataMetadata dataMetadata, IList<Exception> errorList) : base(NormalizationOptions.AnonymousAlias, dataMetadata)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			// Both objects get the same errors list. The inner rewriter gets null as its first
			// argument.
			AliasNestedTables aliasNestedTables = new AliasNestedTables(new FormulaColumnAliasRewriter(null, errors), errors);
			aliasNestedTables.Run(statement, metadata);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement);
		}
	}
}
