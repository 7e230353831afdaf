using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed partial class SelectRewriter
	{
		private readonly IList<IColumnRewriter> columnRewriters;

		// SelectRewriteRule.Convert (the caller settles it): a rewriter of a SELECT's columns by the function mappers it is given.
		public SelectRewriter(IList<IColumnRewriter> rewriters) : base((StatementOperationAnalyzer)null)
		{
			columnRewriters = rewriters;
		}

		// SelectRewriteRule.Convert: the parsed query walked as EvdeFen.Sql's SqlModifier walks it (sub-queries too), each column
		// that a mapper can rewrite put back as the mapper's expression; true when one was replaced.
		public bool Modify(SqlParser parser)
		{
			return new ColumnRewriteModifier(columnRewriters).Modify(parser);
		}

		private sealed class ColumnRewriteModifier : SqlModifier
		{
			private readonly IList<IColumnRewriter> rewriters;

			public ColumnRewriteModifier(IList<IColumnRewriter> rewriters) { this.rewriters = rewriters; }

			protected override SqlColumn Visit(SqlColumn column)
			{
				column = base.Visit(column);
				if (rewriters != null && column != null)
				{
					foreach (IColumnRewriter rewriter in rewriters)
					{
						if (rewriter.CanRewrite(column))
						{
							SqlColumn rewritten = rewriter.Rewrite(column) as SqlColumn;
							return rewritten ?? column;
						}
					}
				}
				return column;
			}
		}
	}
}
