namespace DataAccess
{
	/// <summary>
	/// A pair of numbers that RealDbDataAccess.GetServerVersion also returns as a version (major, minor): "12.4.1" gives
	/// (12, 4). The back-ends read the major version as Major, MajorVersion or P (Oracle's 128-character names from 12 on).
	/// </summary>
	internal partial class PageWindow
	{
		internal int Major { get { return Offset; } }

		internal int MajorVersion { get { return Offset; } }

		internal int P { get { return Offset; } }
	}
}
