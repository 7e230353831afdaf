using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The stage of DummyTableRule (src/DummyTableRule.cs), which no part of 088 holds: a SELECT without a FROM, and each
	/// one nested in it, reads the placeholder table "#DUMMY" (SqlUtilities.IsDummyTable); the sides of a UNION are
	/// treated alone. It follows 087's readable twin DummyTableAdder (087_SqlFunctions/src/SqlFunctions/ConcatColumnRewriter.cs)
	/// under 088's stage names (NormalizationStage, and TableAliasVisitor for the nested queries, as AnonymousAliasAssigner).
	/// </summary>
	internal sealed class DummyTableRewriter : NormalizationStage
	{
		private static readonly string DummyTableName = "#DUMMY";

		public DummyTableRewriter(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
		{
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (!(statement is SqlQueryStatement))
			{
				return;
			}
			if (statement is SqlSelectUnionStatement)
			{
				this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			statement.Accept(new TableAliasVisitor(this, this.Errors, metadata));
			SqlSelectStatement select = (SqlSelectStatement)statement;
			if (select.GetTable() == null)
			{
				select.SetTable(new SqlTable(DummyTableName));
			}
		}
	}
}
