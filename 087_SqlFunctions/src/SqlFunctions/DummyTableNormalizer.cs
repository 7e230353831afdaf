/*
 * Runs a DummyTableAdder without metadata and hands it the shared error list. It runs over any
 * query statement, including ones with no columns or no FROM table that IsValidQuery would reject.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class DummyTableNormalizer : NormalizerBase
	{
		private IList<Exception> errors;

		public DummyTableNormalizer(IList<Exception> errorList)
			: base(NormalizationOptions.DummyTable, null)
		{
			errors = errorList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			DummyTableAdder adder = new DummyTableAdder(null, errors);
			adder.Run(statement, null);
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return statement is SqlQueryStatement;
		}
	}
}
