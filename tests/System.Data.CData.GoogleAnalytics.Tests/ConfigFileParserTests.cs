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

		/// <summary>
		/// Writes realms.conf and main.conf (with the given text) in a temporary folder, parses main.conf and
		/// returns the recorded calls; the folder is deleted afterwards.
		/// </summary>
		private static List<string> Parse(string mainText)
		{
			string folder = Path.Combine(Path.GetTempPath(), "ga4-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "realms.conf"), "[realms]\n EXAMPLE = kdc1\n");
				string main = Path.Combine(folder, "main.conf");
				File.WriteAllText(main, mainText);
				RecordingWriter writer = new RecordingWriter();

				new ConfigFileParser(writer).ParseFile(main);

				return writer.Calls;
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void SectionsTagsAndAnIncludedFileOfTheSameFolderAreWritten()
		{
			// A bare name in an include line is looked up in the folder of the including file.
			List<string> calls = Parse("include realms.conf\n[libdefaults]\n default_realm = EXAMPLE.COM\n");

			Assert.Equal(new[] { "section realms", "tag EXAMPLE", "value kdc1", "end",
				"section libdefaults", "tag default_realm", "value EXAMPLE.COM", "end" }, calls);
		}

		[Fact]
		public void AnIncludeAfterAnUnknownCommandIsRead()
		{
			List<string> calls = Parse("module plugin.so\ninclude realms.conf\n");

			Assert.Equal(new[] { "section realms", "tag EXAMPLE", "value kdc1", "end" }, calls);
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
