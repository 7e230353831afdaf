/*
 * Groups creation, access and write times as three long values, each starting at 0.
 */
namespace SqlFunctions
{
	internal sealed class FileTimes
	{
		public long CreationTime = 0L;

		public long AccessTime = 0L;

		public long WriteTime = 0L;
	}
}
