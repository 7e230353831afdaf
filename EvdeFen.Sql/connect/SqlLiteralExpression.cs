namespace EvdeFen.Sql
{
	/// <summary>A bare word that a function takes as an argument, as ODBC's interval names (SQL_TSI_FRAC_SECOND, ...) of
	/// TIMESTAMPADD and TIMESTAMPDIFF: neither a column nor a string; its text is read as it stands (Connect driver, 087).</summary>
	public class SqlLiteralExpression : SqlExpression
	{
		private string literal;

		public SqlLiteralExpression(string literal)
		{
			this.literal = literal;
		}

		public string GetLiteralValue()
		{
			return this.literal;
		}

		/// <summary>A word has no value of its own: the function that takes it reads its text.</summary>
		public override bool IsEvaluatable()
		{
			return false;
		}

		public override SqlValue Evaluate()
		{
			return new SqlValue(SqlValueType.STRING, this.literal);
		}

		public override object Clone()
		{
			return new SqlLiteralExpression(this.literal);
		}

		protected override void Copy(SqlExpression obj)
		{
			this.literal = ((SqlLiteralExpression)obj).literal;
		}

		public override string ToString()
		{
			return this.literal;
		}
	}
}
