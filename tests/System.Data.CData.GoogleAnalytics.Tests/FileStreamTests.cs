using System.IO;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The driver's file streams over ContentInspector (FileWriteStream, FileReadStream).</summary>
	public class FileStreamTests
	{
		[Fact]
		public void WhatAWriteStreamWritesIsReadBackAndAppendKeepsIt()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ga3-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string path = Path.Combine(folder, "data.txt");
				Stream first = new FileWriteStream(path);
				first.Write(new byte[] { 1, 2 }, 0, 2);
				first.Close();
				Stream more = new FileWriteStream(path, true);
				more.Write(new byte[] { 3 }, 0, 1);
				more.Close();

				Stream read = new FileReadStream(new ContentInspector(path));
				byte[] buffer = new byte[8];
				int count = read.Read(buffer, 0, buffer.Length);
				read.Close();

				Assert.Equal(3, count);
				Assert.Equal(new byte[] { 1, 2, 3 }, buffer[..3]);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void OpeningAMissingFileIsAnIOException()
		{
			Assert.Throws<IOException>(() => new FileReadStream(Path.Combine(Path.GetTempPath(), "ga3-missing-" + Guid.NewGuid().ToString("N"))));
		}
	}
}
