namespace EvdeFen.Sql
{
	/// <summary>A list of expressions, as in "x IN (a, b, c)" (Connect driver, 087).</summary>
	public class SqlExpressionList : SqlExpression
	{
		private SqlExpression[] items;

		public SqlExpressionList(SqlExpression[] items)
		{
			this.items = items ?? new SqlExpression[0];
		}

		public SqlExpression[] GetExprList()
		{
			return this.items;
		}

		public override bool IsEvaluatable()
		{
			foreach (SqlExpression item in this.items)
			{
				if (!item.IsEvaluatable())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>A list has no single value.</summary>
		public override SqlValue Evaluate()
		{
			throw new System.NotSupportedException("An expression list has no single value.");
		}

		public override object Clone()
		{
			SqlExpressionList copy = new SqlExpressionList(null);
			copy.Copy(this);
			return copy;
		}

		protected override void Copy(SqlExpression obj)
		{
			SqlExpression[] source = ((SqlExpressionList)obj).items;
			this.items = new SqlExpression[source.Length];
			for (int i = 0; i < source.Length; i++)
			{
				this.items[i] = (SqlExpression)source[i].Clone();
			}
		}
	}
}
