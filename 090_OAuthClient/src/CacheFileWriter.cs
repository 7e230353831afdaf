/*
 * Collects every byte written into an in-memory buffer and writes the whole buffer to filePath
 * through the file service only when Close runs, opened with mode "wf". A null filePath makes
 * Close discard the data, and a MIRORELException from the file service surfaces as an IOException
 * carrying its message.
 */
using MelmeTro;
using System.IO;

namespace OAuthClient
{
	internal sealed class CacheFileWriter : OutputStreamBase
	{
		private MemoryBuffer buffer;
		private string label;
		private ExecutionContext2 context;
		private string filePath;
		public CacheFileWriter(string filePath, ExecutionContext2 context)
		{
			this.buffer = new MemoryBuffer();
			this.context = context;
			this.filePath = filePath;
		}
		public string GetFilePath()
		{
			return this.filePath;
		}
		public string GetLabel()
		{
			return this.label;
		}
		public void SetFilePath(string path)
		{
			this.filePath = path;
		}
		public void SetLabel(string value)
		{
			this.label = value;
		}
		/// <summary>
		/// Nothing reaches the file before this call, so a writer that is never closed leaves the
		/// file untouched.
		/// </summary>
		public override void Close()
		{
			byte[] data = this.buffer.S();
			if (this.filePath != null)
			{
				MIRORELFileService fileService = (MIRORELFileService)this.context.EA("file.service");
				try
				{
					BinaryValue stream = (BinaryValue)fileService.OpenWrite(this.filePath, "wf", true);
					stream.k(data, 0, data.Length);
					stream.Close();
				}
				catch (MIRORELException ex)
				{
					throw new IOException(ex.GetMessage());
				}
			}
		}
		public override void Write(byte[] data)
		{
			this.buffer.S(data);
		}
		public override void WriteByte(int value)
		{
			this.buffer.g(value);
		}
	}
}
