using System;
using System.IO;
namespace DataAccess
{
	
	/// <summary>Provide write access to a file.</summary>
	internal sealed class FileWriteStream:StreamWrapper
	{
		/// <summary>Open the file with the given name for writing.</summary>
		internal FileWriteStream(System.String path):this(path, false)
		{
		}
		/// <summary>Open the file with the given name for writing, optionally appending.</summary>
		internal FileWriteStream(System.String path, bool append):this(path, append, System.IO.FileShare.None)
		{
		}
		/// <summary>Open the file with the given name for writing, optionally appending, with the given sharing.</summary>
		internal FileWriteStream(System.String path, bool append, System.IO.FileShare share)
		{
			try
			{
				// append opens at the end of an existing file; otherwise the file is created or
				// truncated to zero.
				this.BaseStream = ContentInspector.R(path, append?System.IO.FileMode.Append:System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception h)
			{
				// Every open failure becomes an IOException, keeping the cause as the inner
				// exception.
				throw new System.IO.IOException(h.Message, h);
			}
		}
	}
}
