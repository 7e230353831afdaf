namespace SqlFunctions
{
	/// <summary>DateValue's name for its formatting by a pattern that the Connect driver (087) calls (the information
	/// tables' start, modification and run times).</summary>
	public partial class DateValue
	{
		public string Bl(string format)
		{
			return this.Format(format);
		}
	}
}
