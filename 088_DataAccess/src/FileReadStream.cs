using System;
using System.IO;
namespace DataAccess
{
	
	/// <summary>Provide read access to a file.</summary>
	internal sealed class FileReadStream:StreamWrapper
	{
		/// <summary>
		/// Opens the path returned by file.Xtu() through the string constructor.
		/// </summary>
		internal FileReadStream(ContentInspector file):this(file.Xtu())
		{
		}
		/// <summary>Open the file with the given name for reading.</summary>
		internal FileReadStream(System.String path)
		{
			try
			{
				// Opened read-only, letting other readers share the file.
				this.BaseStream = ContentInspector.R(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			}
			catch (System.Exception e)
			{
				// Every open failure becomes an IOException, keeping the cause as the inner
				// exception.
				throw new System.IO.IOException(e.Message, e);
			}
		}
	}
}
