namespace OAuthClient
{
	/// <summary>The expr formatter's name (ExpressionFormatter, src/GetExpr.g.cs) of the position where an expression's syntax fails (GetPosition).</summary>
	partial class ExpressionException
	{
		public int S() { return this.GetPosition(); }
	}
}
