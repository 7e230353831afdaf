namespace DataAccess
{
	/// <summary>The filter's value under the name that the Google Analytics reader reads it by.</summary>
	internal partial class ColumnFilter
	{
		public string GetText() { return GetValue(); }
	}
}
