using System.IO;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The log files of the messaging components.</summary>
	public class LogFileWriterTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "ga-logs-" + Guid.NewGuid().ToString("N"));

		private sealed class Settings : IEbmsSettings
		{
			public bool QP(TextBuffer2 output, string name)
			{
				if (name == "Partner")
				{
					output.Py("acme");
					return true;
				}
				return false;
			}

			public void Qd(string key, byte[] data)
			{
			}
		}

		[Fact]
		public void LogFileIsNamedByItsPatternAndADuplicateGetsANumber()
		{
			LogFileWriter first = new LogFileWriter(new Settings());
			first.SetDirectoryPattern(folder);
			first.SetFileNamePattern("%Partner%-%Unknown%");
			first.CreateLogFile();
			string expected = Path.Combine(folder, "acme-%Unknown%");
			Assert.Equal(expected, first.GetCurrentPath());
			Assert.True(File.Exists(expected + ".log"));

			LogFileWriter second = new LogFileWriter(new Settings());
			second.SetDirectoryPattern(folder);
			second.SetFileNamePattern("%Partner%-%Unknown%");
			second.CreateLogFile();
			Assert.Equal(expected + "-2", second.GetCurrentPath());
		}

		public void Dispose()
		{
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
