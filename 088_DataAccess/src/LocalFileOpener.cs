using System.Collections.Generic;
using System.IO;

namespace DataAccess
{
	/// <summary>
	/// One file of an SFTP transfer (SftpFileSystem's download and upload loops; 089's FileTransfer at the same places, which
	/// 089 lacks too; each member is one SftpFileSystem calls): the remote path and handle, the local file or
	/// stream, the offsets read/written and requested, the byte counts, the remote times, and gms, its requests in flight.
	/// </summary>
	internal sealed class LocalFileOpener
	{
		/// <summary>The file's requests in flight and its step (0 stat, 2 stat sent, 3 open, 4 open sent, 5 data, 6/8 close,
		/// 7/9 close sent, 10 failed, 1 done: the states SftpFileSystem's loops set).</summary>
		internal sealed class RequestWindow
		{
			private readonly List<int> pending = new List<int>();
			private int state;
			private int limit = 1;

			// The attributes of the stat reply (state 2), read when the open reply comes (state 4).
			public SftpFileAttributes G;

			public int M() { return state; }

			public void l(int value) { state = value; }

			// The most requests in flight (maxOutstandingPackets; lowered to the count in flight after a write error).
			public void k(int value) { limit = value; }

			// Whether no more requests may be sent now.
			public bool f() { return pending.Count >= limit; }

			// A request sent with this id.
			public void f(int requestId) { pending.Add(requestId); }

			// The reply to this id came.
			public void M(int requestId) { pending.Remove(requestId); }

			public int n() { return pending.Count; }

			// The oldest id in flight (the loops answer the file whose id is lowest).
			public int E()
			{
				int lowest = int.MaxValue;
				foreach (int id in pending) { if (id < lowest) lowest = id; }
				return lowest;
			}
		}

		public readonly RequestWindow gms = new RequestWindow();

		// The most bytes to download (0: all), SftpFileSystem's transferLimit.
		public long O;

		private string remotePath;
		private byte[] handle;
		private string localPath = "";
		private DataStream output;
		private DataStream input;
		private bool closeStreams;
		private bool closed;
		private long doneOffset;
		private long requestedOffset;
		private long received;
		private long sent;
		private long size;
		private long modifiedTime;
		private long accessTime;
		private long changeTime;
		private DateFormatter deadline;

		public LocalFileOpener(string remotePath, byte[] handle)
		{
			this.remotePath = remotePath ?? "";
			this.handle = handle;
		}

		/// <summary>Opens a local file for reading from offset; size[0] gets its length (the upload's input).</summary>
		public static DataStream f(string path, long[] size, long offset)
		{
			TempFile file = new TempFile(path);
			if (!file.w())
			{
				throw new EdiException(305, "Could not open file \"" + path + "\".");
			}
			try
			{
				DataStream stream = new FileReadStream2(path);
				size[0] = file.a();
				if (offset > 0L)
				{
					stream.uy(offset);
				}
				return stream;
			}
			catch (IOException ex)
			{
				throw new EdiException(303, "Cannot open LocalFile: " + EdiException.J(ex));
			}
		}

		// The remote path (b sets it), the local path (h sets it).
		public string a() { return remotePath; }
		public void b(string path) { remotePath = path ?? ""; }
		public string U() { return localPath; }
		public void h(string path) { localPath = path ?? ""; }

		// The remote handle: Y(handle) takes the open reply's, M() gives it to the read, write and close requests.
		public byte[] M() { return handle; }
		public void Y(byte[] value) { handle = value; }

		/// <summary>Creates the local file to download into (appended to when the download resumes at an offset).</summary>
		public void C(string path, bool overwrite)
		{
			localPath = path ?? "";
			if (!overwrite && doneOffset == 0L && new TempFile(localPath).w())
			{
				throw new EdiException(1102, "Cannot download file: LocalFile exists and Overwrite is set to false.");
			}
			try
			{
				output = new FileByteStream(localPath, doneOffset > 0L);
				closeStreams = true;
			}
			catch (IOException ex)
			{
				throw new EdiException(306, "Cannot create file: " + EdiException.J(ex));
			}
		}

		// The download's stream, closed at the end when closeAfter (SftpFileSystem passes the autoClose setting).
		public void i(DataStream stream, bool closeAfter) { output = stream; closeStreams = closeAfter; }
		public DataStream i() { return output; }

		// The upload's source.
		public void M(string path, DataStream stream, bool closeAfter) { localPath = path ?? ""; input = stream; closeStreams = closeAfter; }
		public DataStream T() { return input; }

		/// <summary>Ends the local side: flushes the download's stream, closes the streams it owns.</summary>
		public void Y()
		{
			if (closed)
			{
				return;
			}
			closed = true;
			try
			{
				if (output != null)
				{
					output.LB();
					if (closeStreams) output.uZ();
				}
				if (input != null && closeStreams)
				{
					input.uZ();
				}
			}
			catch (IOException ex)
			{
				throw new EdiException(304, "Cannot write LocalFile: " + EdiException.J(ex));
			}
		}

		public bool l() { return closed; }

		// The offset done (read or written: J) and the offset requested up to (f).
		public long J() { return doneOffset; }
		public void E(long offset) { doneOffset = offset; }
		public long f() { return requestedOffset; }
		public void V(long offset) { requestedOffset = offset; }

		// Bytes received (w) and sent (h).
		public void U(int count) { received += count; }
		public long w() { return received; }
		public void x(long count) { sent += count; }
		public long h() { return sent; }

		// The size (S) and the remote times SetLocalFileTimes takes: modified (b), access (R), change (g).
		public void g(long value) { size = value; }
		public long S() { return size; }
		public void R(long value) { modifiedTime = value; }
		public long b() { return modifiedTime; }
		public void w(long value) { accessTime = value; }
		public long R() { return accessTime; }
		public void n(long value) { changeTime = value; }
		public long g() { return changeTime; }

		// When a real-time upload gives up waiting for more data.
		public DateFormatter D() { return deadline; }
		public void p(DateFormatter value) { deadline = value; }
	}
}
