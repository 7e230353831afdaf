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
			private readonly Dictionary<string, object> objects = new Dictionary<string, object> { { "file.service", new FileSystemOpener() } };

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
			public void WriteLog(string name, string message) { }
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
	}
}
