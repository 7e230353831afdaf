namespace SqlFunctions
{
	/// <summary>
	/// Holds no state; it only provides a default constructor.
	/// </summary>
	internal class CacheSettings
	{
		public CacheSettings()
		{
		}
	}
}
