using System.IO;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The local file that a server writes received data into.</summary>
	public class LocalFileStreamTests : IDisposable
	{
		private readonly string path = Path.Combine(Path.GetTempPath(), "ga-recv-" + Guid.NewGuid().ToString("N") + ".dat");

		private void Write(bool keep, string text)
		{
			LocalFileStream stream = new LocalFileStream(path, keep);
			byte[] bytes = Text.Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
			stream.Close();
		}

		[Fact]
		public void KeepingAppendsAndNotKeepingStartsAnew()
		{
			Write(false, "abc");
			Write(true, "de");
			Assert.Equal("abcde", File.ReadAllText(path));
			Write(false, "x");
			Assert.Equal("x", File.ReadAllText(path));
		}

		[Fact]
		public void WritingAfterCloseFails()
		{
			LocalFileStream stream = new LocalFileStream(path, false);
			stream.Close();
			Assert.Throws<IOException>(() => stream.Write(new byte[] { 1 }, 0, 1));
		}

		public void Dispose()
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
	}
}
