/*
 * Tracks one file as it moves between streams. OpenFile chooses where received data goes, and
 * Attach chooses where outgoing data comes from and sets the progress total. WriteChunk and
 * ReadChunk move bytes and add them to BytesTransferred, which GetPercent passes to the
 * ProgressTracker base. IsWriting and IsReading record whether this object opened the stream
 * itself from a path. PresenceStatus holds one presence entry, compared with others by its owner's
 * address.
 */
using System;
using System.IO;

namespace DataAccess
{
	internal sealed class FileTransfer : ProgressTracker
	{
		internal DataStream Output;
		internal bool IsWriting;
		internal DataStream Input;
		internal bool IsReading;
		internal long BytesTransferred;
		internal int Offset;
		internal int BlockSize;
		internal bool IsComplete;
		internal string Comment = "";
		internal string ContentType = "";
		internal string FileName = "";
		internal string ModifiedDate = "";
		internal FileTransfer(int blockSize)
		{
			BlockSize = blockSize;
		}
		/// <summary>
		/// A stream supplied by the caller takes priority and is used as given. Otherwise a file
		/// named FileName is created under directory. If either the directory or FileName is empty,
		/// Output is left unchanged.
		/// </summary>
		public void OpenFile(string directory, DataStream stream, bool overwrite)
		{
			if (stream != null)
			{
				IsWriting = false;
				Output = stream;
				return;
			}
			if (directory != null && directory.Length > 0 && this.FileName != null && this.FileName.Length > 0)
			{
				IsWriting = true;
				// A trailing slash is added so the path joins correctly; for example, "in" and
				// "a.txt" give "in/a.txt".
				if (!directory.EndsWith("/", StringComparison.Ordinal))
				{
					directory += "/";
				}
				// When overwrite is false and TempFile(...).w() is true, code 613 is thrown before
				// any stream is opened.
				if (!overwrite && new TempFile(directory + this.FileName).w())
				{
					throw new EdiException(613, "LocalFile exists and Overwrite is set to False.");
				}
				try
				{
					Output = (DataStream)(Stream)new BufferedStream(new FileByteStream(directory + this.FileName));
				}
				catch (IOException ex)
				{
					throw new EdiException(ex);
				}
			}
		}
		/// <summary>
		/// A supplied stream takes name as its file name, or "unnamedfile" when name is empty.
		/// Otherwise, a path opens a file whose own name and last write time fill FileName and
		/// ModifiedDate. With neither, Input keeps any earlier value, and if there is one, it still
		/// sets the total.
		/// </summary>
		public void Attach(string path, DataStream stream, string name)
		{
			if (stream != null)
			{
				IsReading = false;
				this.Input = stream;
				if (name != null && name.Length > 0)
				{
					this.FileName = name;
				}
				else
				{
					this.FileName = "unnamedfile";
				}
			}
			else if (path != null && path.Length > 0)
			{
				IsReading = true;
				this.Input = (DataStream)(Stream)new BufferedWriter(new FileReadStream2(path));
				FileInfo info = new FileInfo(path);
				this.FileName = info.Name;
				this.ModifiedDate = DateFormatter.E(info.LastWriteTime, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
			}
			if (this.Input != null)
			{
				SetTotalBytes(this.Input.uP());
			}
		}
		public void WriteChunk(byte[] chunk)
		{
			// Null or empty chunks change nothing. Bytes are counted even when there is no Output,
			// so progress still advances.
			if (chunk != null && chunk.Length != 0)
			{
				BytesTransferred += chunk.Length;
				if (Output != null)
				{
					Output.vr(chunk);
				}
			}
		}
		public int ReadChunk(byte[] buffer)
		{
			int count = this.Input.rG(buffer);
			// A count of zero or less is returned but not added to the total.
			if (count > 0)
			{
				BytesTransferred += count;
			}
			return count;
		}
		/// <summary>
		/// With all false, only streams this object opened from a path are passed to uZ; with all
		/// true, streams supplied by the caller are included too.
		/// </summary>
		public void FlushStreams(bool all)
		{
			if (Output != null && (IsWriting || all))
			{
				Output.uZ();
			}
			if (this.Input != null && (IsReading || all))
			{
				this.Input.uZ();
			}
		}
		/// <summary>
		/// IOException is swallowed, but other exceptions propagate.
		/// </summary>
		public void TryFlush(bool all)
		{
			try
			{
				FlushStreams(all);
			}
			catch (IOException)
			{
			}
		}
		public int GetPercent()
		{
			return this.UpdatePercent(BytesTransferred);
		}
	}
	internal sealed class PresenceStatus : BaseCommand
	{
		internal Jid Owner;
		internal int Priority;
		internal XmppClient listener;
		internal string Show = "";
		internal string Type = "";
		internal string Status = "";
		internal string Reason = "";
		internal string Description = "Available.";
		public PresenceStatus(XmppClient client)
		{
			Status = "";
			Owner = null;
			this.Type = "";
			this.Show = "";
			Priority = 0;
			this.listener = client;
		}
		public PresenceStatus() : this((XmppClient)null)
		{
		}
		/// <summary>
		/// Matches another PresenceStatus or a Jid through Jid.Equals on Owner, so Owner must be
		/// set before this is called.
		/// </summary>
		public override bool Equals(object other)
		{
			if (other is PresenceStatus)
			{
				return Owner.Equals(((PresenceStatus)other).Owner);
			}
			return other is Jid && Owner.Equals(other);
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares Owner and listener with the
		/// original.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
