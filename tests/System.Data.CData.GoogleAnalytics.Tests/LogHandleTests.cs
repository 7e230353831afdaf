using System.IO;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The driver's log handles (LogHandle over FileLogger and FileSink) writing a log file.</summary>
	public class LogHandleTests
	{
		[Fact]
		public void LinesAtOrBelowTheHandlesLevelReachTheFile()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ga3-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string path = Path.Combine(folder, "driver.log");
				LogHandle handle = LogHandle.Acquire(path, 2, "10 KB", 2);
				handle.Emit(1, "first line");
				handle.Emit(3, "too verbose");
				LogHandle.Release(handle.GetKey());

				string text = File.ReadAllText(path);
				Assert.Contains("first line", text);
				Assert.DoesNotContain("too verbose", text);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
