using System.IO;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The lock file shared between processes, guarded in the process by a reader/writer lock.</summary>
	public class FileReaderWriterLockTests
	{
		[Fact]
		public void AReadTimeoutLeavesTheLockFreeForAWriter()
		{
			string path = Path.Combine(Path.GetTempPath(), "frwl-" + Guid.NewGuid().ToString("N") + ".lock");
			FileReaderWriterLock fileLock = new FileReaderWriterLock(path);
			try
			{
				using (new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
				{
					Assert.Throws<ProviderException>(() => fileLock.AcquireReadLock(100));
				}
				fileLock.AcquireWriteLock(1000);
				fileLock.ReleaseWriteLock();
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
