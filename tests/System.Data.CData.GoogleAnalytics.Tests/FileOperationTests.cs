using System.Collections.Generic;
using System.IO;
using System.Text;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The script file operations over the local file service (FileCreateOperation, WriteFileAction, ReadFileAction).</summary>
	public class FileOperationTests
	{
		/// <summary>An operation's context with its inputs, its outputs and the local file service.</summary>
		private sealed class OperationContext : CacheContext
		{
			private readonly Dictionary<string, string> inputs = new Dictionary<string, string>();
			public readonly Dictionary<string, string> Outputs = new Dictionary<string, string>();
			private readonly Dictionary<string, object> objects = new Dictionary<string, object> { { "file.service", new FileSystemOpener(null) } };

			public OperationContext With(string name, string value) { inputs[name] = value; return this; }

			public string GetInput(string name) { string value; return inputs.TryGetValue(name, out value) ? value : null; }
			public int GetInputCount(string name) { return inputs.ContainsKey(name) ? 1 : 0; }
			public string GetInputAt(string name, int index) { return GetInput(name); }
			public ConnectionProperties2 GetInputItem() { return null; }
			public ConnectionProperties2 GetDefaultItem() { return null; }
			public ConnectionProperties2 GetOutputItem() { return null; }
			public ConnectionProperties2 CreateRow() { return null; }
			public void SetOutput(string name, string value) { Outputs[name] = value; }
			public void PutFlag(string name, string value) { }
			public void PushRow() { }
			public object GetObject(string name) { object value; return objects.TryGetValue(name, out value) ? value : null; }
			public void SetObject(string name, object value) { objects[name] = value; }
			public void Invoke(CacheHandlerBase handler, ConnectionProperties2 input) { }
			public void InvokeWithPaging(CacheHandlerBase handler, ConnectionProperties2 input, IPageHandler receiver) { }
			public readonly List<string> Logs = new List<string>();
			public void WriteLog(string name, string message) { Logs.Add(name); }
			public string ResolvePath(string path) { return path; }
			public void Save() { }
			public void FlushResults() { }
		}

		private static string NewFolder()
		{
			return Path.Combine(Path.GetTempPath(), "ga5-" + Guid.NewGuid().ToString("N"));
		}

		[Fact]
		public void WrittenDataIsReadBackAsTextAndAsBase64()
		{
			string folder = NewFolder();
			try
			{
				string path = Path.Combine(folder, "sub", "data.txt");
				OperationContext write = new OperationContext().With("file", path).With("data", "héllo").With("mode", "truncate").With("force", "true").With("encoding", "utf-8");
				new WriteFileAction().Execute(write);

				OperationContext text = new OperationContext().With("file", path).With("encoding", "utf-8");
				new ReadFileAction().Execute(text);
				OperationContext base64 = new OperationContext().With("file", path).With("encoding", "BASE64");
				new ReadFileAction().Execute(base64);

				Assert.Equal(path, write.Outputs["file"]);
				Assert.Equal("héllo", text.Outputs["data"]);
				Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("héllo")), base64.Outputs["data"]);
			}
			finally
			{
				if (Directory.Exists(folder))
				{
					Directory.Delete(folder, true);
				}
			}
		}

		[Fact]
		public void AppendAddsToACreatedFileAndHexDataIsDecoded()
		{
			string folder = NewFolder();
			Directory.CreateDirectory(folder);
			try
			{
				string path = Path.Combine(folder, "log.txt");
				new FileCreateOperation().Execute(new OperationContext().With("file", path).With("data", "ab").With("mode", "truncate").With("force", "false").With("encoding", "utf-8"));
				new WriteFileAction().Execute(new OperationContext().With("file", path).With("data", "0x6364").With("mode", "append").With("force", "false").With("encoding", "HEX"));

				Assert.Equal("abcd", File.ReadAllText(path));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ReadingAMissingFileIsAFileReadError()
		{
			OperationContext context = new OperationContext().With("file", Path.Combine(NewFolder(), "missing.txt")).With("encoding", "utf-8");

			ProviderException error = Assert.Throws<ProviderException>(() => new ReadFileAction().Execute(context));
			Assert.Equal("file:read", error.GetErrorCode());
		}

		[Fact]
		public void WritingIntoAMissingFolderWithoutForceFails()
		{
			string path = Path.Combine(NewFolder(), "data.txt");
			OperationContext context = new OperationContext().With("file", path).With("data", "x").With("mode", "truncate").With("force", "false").With("encoding", "utf-8");

			Assert.Throws<ProviderException>(() => new WriteFileAction().Execute(context));
			Assert.False(File.Exists(path));
		}

		[Fact]
		public void AFolderIsMovedWithItsFilesAndTheSourceRemoved()
		{
			string folder = NewFolder();
			try
			{
				string source = Path.Combine(folder, "in");
				Directory.CreateDirectory(Path.Combine(source, "sub"));
				File.WriteAllText(Path.Combine(source, "a.txt"), "a");
				File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "b");
				string destination = Path.Combine(folder, "out", "moved");

				new MoveAction().Execute(new OperationContext().With("source", source).With("destination", destination).With("force", "true"));

				Assert.False(Directory.Exists(source));
				Assert.Equal("a", File.ReadAllText(Path.Combine(destination, "a.txt")));
				Assert.Equal("b", File.ReadAllText(Path.Combine(destination, "sub", "b.txt")));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void MovingAMissingSourceFails()
		{
			string folder = NewFolder();
			OperationContext context = new OperationContext().With("source", Path.Combine(folder, "none.txt")).With("destination", Path.Combine(folder, "x.txt")).With("force", "false");

			Assert.Throws<ProviderException>(() => new MoveAction().Execute(context));
		}

		[Fact]
		public void AFolderIsMadeWithItsParentsOnlyWhenForced()
		{
			string folder = NewFolder();
			try
			{
				string path = Path.Combine(folder, "a", "b");
				Assert.Throws<ProviderException>(() => new CreateDirectoryAction().Execute(new OperationContext().With("path", path).With("force", "false")));
				Assert.False(Directory.Exists(path));

				OperationContext forced = new OperationContext().With("path", path).With("force", "true");
				new CreateDirectoryAction().Execute(forced);

				Assert.True(Directory.Exists(path));
				Assert.Equal(path, forced.Outputs["path"]);
			}
			finally
			{
				if (Directory.Exists(folder))
				{
					Directory.Delete(folder, true);
				}
			}
		}

		[Fact]
		public void LinesAreReadOneByOneWithTheirNumbers()
		{
			string folder = NewFolder();
			Directory.CreateDirectory(folder);
			try
			{
				string path = Path.Combine(folder, "lines.txt");
				File.WriteAllText(path, "first;second;third");
				OperationContext context = new OperationContext().With("file", path).With("encoding", "utf-8").With("separator", ";");

				new ReadLineAction().Execute(context);

				Assert.Equal("third", context.Outputs["data"]);
				Assert.Equal("3", context.Outputs["line"]);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AFolderIsCopiedWithTheFilesOfItsMaskAndThenDeleted()
		{
			string folder = NewFolder();
			try
			{
				string source = Path.Combine(folder, "in");
				Directory.CreateDirectory(Path.Combine(source, "sub"));
				File.WriteAllText(Path.Combine(source, "a.txt"), "a");
				File.WriteAllText(Path.Combine(source, "b.csv"), "b");
				File.WriteAllText(Path.Combine(source, "sub", "c.txt"), "c");
				string destination = Path.Combine(folder, "copy");
				Directory.CreateDirectory(destination);

				new FileCopyOperation().Execute(new OperationContext().With("source", source).With("destination", destination).With("force", "false").With("recurse", "true").With("mask", "*.txt"));
				new FileCopyOperation().Execute(new OperationContext().With("source", Path.Combine(source, "b.csv")).With("destination", Path.Combine(destination, "sub")).With("force", "false"));
				new FileDeleteOperation().Execute(new OperationContext().With("file", source));

				Assert.True(File.Exists(Path.Combine(destination, "a.txt")));
				Assert.False(File.Exists(Path.Combine(destination, "b.csv")));
				Assert.Equal("c", File.ReadAllText(Path.Combine(destination, "sub", "c.txt")));
				Assert.Equal("b", File.ReadAllText(Path.Combine(destination, "sub", "b.csv")));
				Assert.False(Directory.Exists(source));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void DeletingAMissingFileFails()
		{
			OperationContext context = new OperationContext().With("file", Path.Combine(NewFolder(), "none.txt"));

			Assert.Throws<ProviderException>(() => new FileDeleteOperation().Execute(context));
		}

		[Fact]
		public void AFolderIsListedFilesFirstWithTheLastEntrysDetails()
		{
			string folder = NewFolder();
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			try
			{
				File.WriteAllText(Path.Combine(folder, "a.txt"), "abc");
				OperationContext context = new OperationContext().With("path", folder).With("recurse", "false");

				new ListDirectoryAction().Execute(context);

				Assert.Equal(new[] { Path.Combine(folder, "a.txt"), Path.Combine(folder, "sub") }, context.Logs);
				Assert.Equal("sub", context.Outputs["name"]);
				Assert.Equal("true", context.Outputs["isdir"]);
				Assert.Equal("0", context.Outputs["size"]);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ListingAFileIsRefused()
		{
			string folder = NewFolder();
			Directory.CreateDirectory(folder);
			try
			{
				string path = Path.Combine(folder, "a.txt");
				File.WriteAllText(path, "x");

				Assert.Throws<ProviderException>(() => new ListDirectoryAction().Execute(new OperationContext().With("path", path)));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
