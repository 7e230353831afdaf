namespace SqlFunctions
{
	/// <summary>DateValue's name for its formatting by a pattern that the Connect driver's knot calls (the information
	/// tables' start, modification and run times); in the build since bringin11.</summary>
	public partial class DateValue
	{
		public string Bl(string format)
		{
			return this.Format(format);
		}
	}
}
