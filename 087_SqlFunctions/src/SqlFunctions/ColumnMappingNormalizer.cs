/*
 * Applies a caller-supplied list of rewrite rules to a query. It descends into both sides of a
 * UNION and runs a RuleListModifier over each non-union part through a SqlParser. Any exception is
 * recorded in the shared error list rather than thrown.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class ColumnMappingNormalizer : NormalizerBase
	{
		private IList<RewriteRule> rules;

		private IList<Exception> errors;

		public ColumnMappingNormalizer(NormalizationOptions normalizationOptions, IDataMetadata dataMetadata, IList<Exception> errorList, IList<RewriteRule> ruleList) : base(normalizationOptions, dataMetadata)
		{
			errors = errorList;
			rules = ruleList;
		}

		protected internal override void Apply(SqlStatement statement)
		{
			try
			{
				// The value ApplyRules returns is not used, because it is the same query object
				// the rules changed.
				ApplyRules((SqlQueryStatement)statement, rules);
			}
			catch (Exception item)
			{
				errors.Add(item);
			}
		}

		protected internal override bool CanApply(SqlStatement statement)
		{
			return NormalizerBase.IsValidQuery(statement) || statement is SqlQueryStatement;
		}

		private static SqlQueryStatement ApplyRules(SqlQueryStatement query, IList<RewriteRule> ruleList)
		{
			// The union sides are recursed into, so nested unions are handled at every level.
			if (query is SqlSelectUnionStatement)
			{
				SqlSelectUnionStatement sqlSelectUnionStatement = (SqlSelectUnionStatement)query;
				SqlQueryStatement left = sqlSelectUnionStatement.GetLeft();
				SqlQueryStatement right = sqlSelectUnionStatement.GetRight();
				ApplyRules(left, ruleList);
				ApplyRules(right, ruleList);
				return query;
			}
			RuleListModifier modifier = new RuleListModifier(ruleList);
			SqlParser modify = new SqlParser(query);
			modifier.Modify(modify);
			return (SqlSelectStatement)query;
		}
	}
}
