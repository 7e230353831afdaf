namespace DataAccess
{
	internal sealed partial class EntryInfo
	{
		/// <summary>Whether a group of the current match took part in it (SyslogClient reads an RFC 5424 line's optional groups with f(3) ... f(5) next to their texts V(n)).</summary>
		public bool f(int group)
		{
			return matches[current].Groups[group].Success;
		}
	}
}
