using System.Collections.Generic;
using System.IO;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The driver's configuration file parser (sections, tags and values, included files).</summary>
	public class ConfigFileParserTests
	{
		private sealed class RecordingWriter : IPathWriter
		{
			public readonly List<string> Calls = new List<string>();
			public void WritePath(string path) { Calls.Add("section " + path); }
			public void ClearPath() { Calls.Add("end"); }
			public void AppendPath(string path) { Calls.Add("tag " + path); }
			public void TrimPath(string path) { Calls.Add("value " + path); }
		}

		[Fact]
		public void SectionsTagsAndAnIncludedFileOfTheSameFolderAreWritten()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ga4-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				// A bare name in an include line is looked up in the folder of the including file.
				File.WriteAllText(Path.Combine(folder, "realms.conf"), "[realms]\n EXAMPLE = kdc1\n");
				string main = Path.Combine(folder, "main.conf");
				File.WriteAllText(main, "include realms.conf\n[libdefaults]\n default_realm = EXAMPLE.COM\n");
				RecordingWriter writer = new RecordingWriter();

				new ConfigFileParser(writer).ParseFile(main);

				Assert.Equal(new[] { "section realms", "tag EXAMPLE", "value kdc1", "end",
					"section libdefaults", "tag default_realm", "value EXAMPLE.COM", "end" }, writer.Calls);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AnIncludeAfterAnUnknownCommandIsRead()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ga4-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "realms.conf"), "[realms]\n EXAMPLE = kdc1\n");
				string main = Path.Combine(folder, "main.conf");
				File.WriteAllText(main, "module plugin.so\ninclude realms.conf\n");
				RecordingWriter writer = new RecordingWriter();

				new ConfigFileParser(writer).ParseFile(main);

				Assert.Equal(new[] { "section realms", "tag EXAMPLE", "value kdc1", "end" }, writer.Calls);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AMissingFileCannotBeOpened()
		{
			string path = Path.Combine(Path.GetTempPath(), "ga4-" + Guid.NewGuid().ToString("N") + ".conf");
			Exception error = Assert.ThrowsAny<Exception>(() => new ConfigFileParser(new RecordingWriter()).ParseFile(path));
			Assert.Contains("Unable to open the file", error.Message);
		}
	}
}
