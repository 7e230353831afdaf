namespace DataAccess
{
	/// <summary>The error for one required column, as the Google Analytics reader raises it (concreteReadData).</summary>
	internal partial class RequiredWhereClauseException
	{
		public RequiredWhereClauseException(string message, string column) : this(message, new string[] { column })
		{
		}
	}
}
