namespace SqlFunctions
{
	internal partial class ExpansionPlan
	{
		/// <summary>Whether a column expands, into one column or into several.</summary>
		internal enum ExpansionMode
		{
			None,
			Single,
			Multi
		}
	}
}
