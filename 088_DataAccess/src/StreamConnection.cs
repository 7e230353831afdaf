/*
 * Sends command text and bytes over the socket, or into a result stream when one is given, and
 * waits for single response lines. Received bytes collect in readBuffer until the line terminator
 * appears; the text before it becomes pendingLine, which ends WaitForResponse. Uploads read a
 * source stream or file in chunks the size of the send buffer and pass them through WriteChunk.
 * Downloads write to a local stream or to a target file opened by OpenTargetFile. Byte counts and
 * chunks are reported through overridable event methods, and ProgressTracker turns a byte count
 * into a percentage.
 */
namespace DataAccess
{
	using System;
	
	/// <summary>A connection that sends commands and data to the remote side and
	/// reads its response lines, moving data between the socket, local files
	/// and streams.
	/// </summary>
	internal class StreamConnection:ChannelBase
	{
		/// <summary>
		/// The last complete response line. It is cleared before each wait and set by
		/// ReadAndSplitLine or OnDataReceived, which is what ends the wait loop.
		/// </summary>
		protected internal string pendingLine;
		protected internal DataStream sourceStream;
		/// <summary>
		/// Chosen in OpenTargetFile when the file cannot be opened: 0 throws, 1 interrupts the
		/// connection, and any other value ignores the error.
		/// </summary>
		protected internal int errorAction;
		protected internal DataStream localStream;
		private FileWriter2 outputFile;
		protected internal int expectedLength;
		internal long bytesSent;
		internal int mode;
		
		internal StreamConnection(object userref, object parentLock):this(userref, null, parentLock)
		{
		}
		
		/// <summary>
		/// Received bytes that do not yet form a full line; ReadAndSplitLine removes each line
		/// together with its terminator.
		/// </summary>
		protected internal ByteBuilder readBuffer = new ByteBuilder();
		protected internal string sourcePath = "";
		protected internal string targetPath = "";
		protected internal ProgressTracker[] progressTrackers = new ProgressTracker[]{new ProgressTracker(), new ProgressTracker()};
		
		/// <summary> Constructs a connection.</summary>
		/// <param name="userref">the owner of the connection.
		/// </param>
		internal StreamConnection(object userref, System.Net.Sockets.Socket tcpSocket, object parentLock):base(userref, tcpSocket, parentLock)
		{
			// Connections start with a timeout of 60 and in synchronous mode.
			setTimeout(60);
			setSynchronous(true);
		}
		
		internal override void SetConnectionModeState()
		{
			// Uses the log level when it is nonzero. Otherwise the state becomes 2 when getState
			// equals mode, and 1 when it does not.
			connectionState = getLogLevel();
			if (connectionState == 0)
			{
				connectionState = (getState() == mode?2:1);
			}
		}
		
		public virtual int GetExpectedLength()
		{
			return expectedLength;
		}
		public virtual void SetExpectedLength(int expectedLength)
		{
			this.expectedLength = expectedLength;
		}
		
		public virtual string GetTargetPath()
		{
			return targetPath;
		}
		public virtual void SetTargetPath(string name)
		{
			// A non-empty path clears localStream, because WriteToStreams prefers the stream over
			// the file and the path would otherwise be ignored.
			targetPath = StringUtil2.trim(name);
			if (targetPath.Length != 0)
			{
				localStream = null;
			}
		}
		
		public DataStream GetLocalStream()
		{
			return localStream;
		}
		
		public void SetLocalStream(DataStream outputStream)
		{
			this.localStream = outputStream;
		}
		
		public void SetSourcePath(string name)
		{
			// A non-empty path clears sourceStream, so TransferFrom opens the file instead.
			sourcePath = StringUtil2.trim(name);
			if (sourcePath.Length != 0)
			{
				sourceStream = null;
			}
		}
		
		public virtual void SetSourceStream(DataStream stream)
		{
			sourceStream = stream;
		}
		
		internal override void EnsureIdle()
		{
			base.EnsureIdle();
			transferState = 1;
		}
		
		internal void SendAndWait(byte[] resp)
		{
			send(resp, 1);
			WaitForResponse();
		}

		internal void SendCommandLine(string resp, string alias)
		{
			SendLineWithText(resp, null, alias);
		}

		/// <summary>
		/// A non-empty alias is added after resp with a space, and resp2 is appended without one.
		/// SendCommandLine passes its second argument as resp2. A null resp sends nothing and only
		/// waits for a response.
		/// </summary>
		internal void SendLineWithText(string resp, string alias, string resp2)
		{
			if (resp != null)
			{
				if (alias != null && alias.Length > 0)
				{
					resp = resp + " " + alias;
				}
				SendText(resp + resp2);
			}
			WaitForResponse();
		}


		internal void SendStringWithFlags(System.String commandString, int flags)
		{
			send(TextEncoder.getBytes(commandString), flags);
		}
		
		internal void SendText(string commandString)
		{
			SendStringTo(commandString, null);
		}
		
		internal void SendStringTo(System.String commandString, DataStream responseFileStream)
		{
			SendBytesTo(TextEncoder.getBytes(commandString), 1, responseFileStream);
		}
		
		internal void SendBytesDirect(byte[] resp)
		{
			send(resp, 1);
		}
		
		internal override void send(byte[] resp, int sendMode)
		{
			WriteChunk(resp, 0, resp.Length, sendMode, null);
		}
		
		internal void SendBytesTo(byte[] resp, int sendMode, DataStream stream)
		{
			WriteChunk(resp, 0, resp.Length, sendMode, stream);
		}
		
		internal void WriteChunk(byte[] data, int offset, int length, int sendMode, DataStream resultFileStream)
		{
			if (resultFileStream != null)
			{
				try
				{
					resultFileStream.write(data, offset, length);
					// Send mode 1 does not raise onBytesSent, so command text written with it is
					// not counted in bytesSent.
					if (sendMode != 1)
					{
						onBytesSent(length, data);
					}
				}
				catch (System.IO.IOException ie)
				{
					throw new EdiException(304, ie.Message);
				}
			}
			else
			{
				sendToClientNB(data, offset, length, sendMode);
			}
		}
		
		internal virtual void FinishTransfer()
		{
			object oLock = this.syncRoot;
			lock (oLock)
			{
				// Returns while a response is still awaited. Otherwise it drops buffered input and
				// runs process under syncRoot.
				if (isWaiting())
					return ;
				setWaiting(false);
				readBuffer.clear();
				this.process(true, true);
			}
		}
		
		protected internal static System.String ExtractHeaders(System.String resultData)
		{
			if (resultData == null || resultData.Length == 0)
				return "";
			// Adds a blank line so that IndexOf always finds one, and returns up to and including
			// the CRLF before it. For example, "A: 1\r\nB: 2" gives "A: 1\r\nB: 2\r\n".
			string newData = resultData.EndsWith("\r", System.StringComparison.Ordinal) ? resultData + "\n\r\n" : resultData + "\r\n\r\n";
			
			int prodIndex = newData.IndexOf("\r\n\r\n", System.StringComparison.Ordinal);
			return StringUtil2.substring(newData, 0, prodIndex + 2);
		}
		
		internal byte[] ComputeCramMd5Response(byte[] source, string user, string password)
		{
			HexCodec cBuf = new HexCodec(null, syncRoot);
			
			// The challenge is decoded with the codec in format 1. The HMAC-MD5 digest of the
			// result, keyed with the password, becomes lowercase hex, and "user digest" is encoded
			// again with convert(2).
			cBuf.setFormat(1);
			cBuf.setLineBreaks(false);
			cBuf.setEncodedData(source);
			cBuf.convert(1);
			try
			{
				System.Security.Cryptography.KeyedHashAlgorithm hash = CryptoFactory.createKeyedHash("hmacmd5");
				CryptoFactory.setKey(hash, StringUtil2.stringToByteArray(password));
				// hash it
				byte[] digest = hash.ComputeHash(cBuf.getDecodedData());
				// convert to a lowercase hex string
				System.String RAWDigest = "";
				for (int d = 0; d < digest.Length; d++)
				{
					// convert + ve byte to hex
					string hexValue = StringUtil2.ByteToString(digest[d] & 0x00ff).ToLower(System.Globalization.CultureInfo.InvariantCulture);
					// add 0 for hex values of 0,1,2,3 ..0A,0B,0C,0D,0E,0F
					RAWDigest += (hexValue.Length == 1?"0" + hexValue:hexValue);
				}
				// send user + " " + raw_digest
				cBuf.setDecodedData(StringUtil2.stringToByteArray(user + " " + RAWDigest));
				cBuf.convert(2);
			}
			catch (System.Security.Cryptography.CryptographicException e)
			{
				throw new EdiException(e.Message);
			}
			
			return cBuf.getEncodedData();
		}
		
		protected internal bool HasTarget()
		{
			return localStream != null || targetPath.Length != 0;
		}
		
		protected internal long GetSourceLength()
		{
			if (sourceStream != null)
			{
				try
				{
					try
					{
						// Returns the bytes left after the current position. For a MemoryStream
						// that reports length 0 at position 0, it returns the count written
						// instead. If an IOException occurs, it also falls back to that count.
						System.IO.Stream dataStream = sourceStream.UnderlyingStream;
						// stream size is zero while reading from a MemoryStream:
						// return what was written instead
						if (dataStream.Length == 0 && dataStream.Position == 0 && dataStream is System.IO.MemoryStream && sourceStream.getBytesWritten() > 0)
						{
							return (sourceStream.getBytesWritten());
						}
						return (dataStream.Length - dataStream.Position);
					}
					catch (System.IO.IOException ie)
					{
						/* as ignorable as it can get */
					}
					
					// at least return what was written so far
					return (sourceStream.getBytesWritten());
				}
				catch (System.Exception)
				{
					// Any other failure while measuring the stream gives 0. A source path that
					// does not exist throws 303, and having neither a stream nor a path gives 0.
					return (0);
				}
			}
			else if (sourcePath != null && sourcePath.Length > 0)
			{
				TempFile file = new TempFile(sourcePath);
				if (!file.exists())
				{
					throw new EdiException(303, "Specified file does not exist.");
				}
				return (file.length());
			}
			return (0);
		}
		
		protected internal virtual void OpenTargetFile(long transferfinal)
		{
			try
			{
				// An offset of 0 deletes any existing file and starts fresh. A positive offset
				// sets the file to that length and seeks to its end, so the transfer resumes
				// there.
				if (transferfinal == 0)
				{
					// delete an existing file when starting from zero
					TempFile f = new TempFile(targetPath);
					if (f.exists())
						f.delete();
				}
				outputFile = new FileWriter2(targetPath, "w");
				outputFile.setLength(transferfinal);
				if (transferfinal > 0)
					outputFile.seek(transferfinal);
			}
			catch (System.IO.IOException ce)
			{
				EdiException ee = new EdiException(304, "Cannot open/write file \"" + targetPath + "\".");
				switch (errorAction)
				{
					
					case 0: 
						throw ee;
					
					case 1: 
						sendSockConnInterrupt(ee);
						break;
					}
			}
		}
		protected internal void WriteDataAndTrailer(byte[] data, byte[] terminator)
		{
			WriteToStreams(data, 0, data.Length, terminator);
		}
		
		protected internal void WriteToStreams(byte[] data, int start, int end, byte[] terminator)
		{
			if (localStream != null)
			{
				try
				{
					// When a local stream is set it takes precedence over the target file. A
					// non-empty terminator writes an extra line after the data. A write failure
					// closes both outputs and throws 304.
					localStream.write(data, start, end);
					if (terminator.Length != 0)
					{
						localStream.writeLine(terminator);
					}
				}
				catch (System.IO.IOException ce)
				{
					this.CloseStreams();
					throw new EdiException(304, "Cannot write to local stream.");
				}
			}
			else if (outputFile != null)
			{
				try
				{
					outputFile.write(data, start, end);
					if (terminator.Length != 0)
					{
						outputFile.writeLn(terminator);
					}
				}
				catch (System.IO.IOException ce)
				{
					this.CloseStreams();
					throw new EdiException(304, "Cannot write file \"" + targetPath + "\".");
				}
			}
		}
		
		protected internal void CloseStreams()
		{
			// A caller's local stream is closed and dropped only when auto-close is on. The target
			// file is always closed and its reference cleared.
			if (localStream != null && getAutoClose())
			{
				try
				{
					localStream.closeAll();
				}
				catch (System.IO.IOException ce)
				{
					/* as ignorable as it can get */
				}
				finally
				{
					localStream = null;
				}
			}
			if (outputFile != null)
			{
				try
				{
					outputFile.close();
				}
				catch (System.IO.IOException ce)
				{
					/* as ignorable as it can get */
				}
				finally
				{
					outputFile = null;
				}
			}
		}
		protected internal void TransferFrom(string localFilename, int sendMode, int encoding, bool sendline, DataStream responseFileStream)
		{
			// A source stream set by the caller wins; without one, the named file is opened.
			if (sourceStream == null)
			{
				OpenAndTransfer(localFilename, sendMode, encoding, sendline, responseFileStream);
			}
			else
			{
				TransferStream(sourceStream, sendMode, encoding, sendline, responseFileStream);
			}
		}
		
		protected internal void OpenAndTransfer(string localFilename, int sendMode, int encoding, bool sendline, DataStream responseFileStream)
		{
			DataStream localInput = null;
			try
			{
				localInput = new BufferedWriter(new FileReadStream2(localFilename));
				if (encoding == 1)
				{
					// Encoding 1 wraps the file input in a DecodingStream before it is sent.
					localInput = new DecodingStream(localInput);
				}
				TransferStream(localInput, sendMode, encoding, sendline, responseFileStream);
				return ;
			}
			catch (System.IO.IOException ie)
			{
				throw new EdiException(303, "Cannot open file \"" + localFilename + "\".");
			}
			finally
			{
				try
				{
					localInput.closeAll();
				}
				catch (System.Exception ignore)
				{
				}
			}
		}
		
		protected internal void TransferStream(DataStream localInput, int sendMode, int encoding, bool sendline, DataStream responseFileStream)
		{
			try
			{
				pumpData(localInput, sendMode, responseFileStream);
			}
			finally
			{
				// The input is closed when it was opened here from a file, or when auto-close is
				// on. A caller's stream is otherwise left open.
				if (sourceStream == null || getAutoClose())
				{
					try
					{
						localInput.closeAll();
					}
					catch (System.Exception ignore)
					{
					}
				}
			}
		}
		private void pumpData(DataStream localInput, int sendMode, DataStream responseFileStream)
		{
			// A send buffer size of 0 falls back to a 65536-byte chunk.
			byte[] data = new byte[(getSendBufferSize() == 0?65536:getSendBufferSize())];
			while (true)
			{
				int n;
				try
				{
					n = localInput.read(data, 0, data.Length);
				}
				catch (System.IO.IOException ie)
				{
					throw new EdiException(305, ie.Message);
				}
				
				// A read of -1 marks the end of input; each chunk before that is passed on with
				// its actual length.
				if (n == - 1)
					break;
				this.WriteChunk(data, 0, n, sendMode, responseFileStream);
				
			}
		}
		
		internal bool TryReadLine()
		{
			return ReadAndSplitLine(true);
		}

		internal bool ReadAndSplitLine(bool append)
		{
			int n = - 1;
			int skip_amount = 0;
			// With an empty terminator no line is ever found and the method returns false. For
			// example, with "\r\n" and a buffer of "OK\r\nNEXT", n is 2, pendingLine is "OK", 4
			// bytes are skipped and "NEXT" stays in the buffer.
			byte[] d = getLineTerminator();
			if (d.Length != 0)
			{
				n = readBuffer.indexOf(d);
				skip_amount = d.Length;
			}
			if (n != - 1 & append)
			{
				byte[] buf = readBuffer.toArray();
				pendingLine = DecodeLine(buf, 0, n);
				readBuffer.skip(0, n + skip_amount);
			}
			return !(n == - 1);
		}
		
		internal virtual void WaitForResponse()
		{
			flush();
			pendingLine = null;
			// A line already buffered from earlier input is returned without waiting.
			if (readBuffer.U() > 0 && TryReadLine())
				return ;
			
			setWaiting(true);
			CheckReceiveTimeouts(0);
			while (pendingLine == null)
			{
				if (!isWaiting())
				{
					// If waiting is cleared without a line arriving, the stored interruption is
					// thrown, or EdiException 32000 when there is none.
					throw interrupting != null?interrupting:new EdiException(32000, "Connection closed.");
				}
				doEvents();
			}
		}
		
		internal virtual void ReceiveResponseLocked()
		{
			lock (syncRoot)
			{
				this.flush();
				pendingLine = null;
				if (readBuffer.U() > 0 && TryReadLine())
					return ;
				setWaiting(true);
				// Runs a single event pass under the lock, so pendingLine may still be null on
				// return.
				doEvents();
				setWaiting(false);
			}
		}
		
		protected internal virtual string DecodeLine(byte[] source, int start, int count)
		{
			return StringUtil2.asciiToString(source, start, count);
		}
		
		public override void OnDataReceived(byte[] inputData, bool hasCompleteInput)
		{
			// With an empty buffer and complete input, the whole input becomes the line. Otherwise
			// the input is buffered, and complete input gets a terminator appended so that it can
			// be split.
			if (readBuffer.U() == 0 & hasCompleteInput)
			{
				pendingLine = DecodeLine(inputData, 0, inputData.Length);
			}
			else
			{
				readBuffer.Add(inputData);
				if (hasCompleteInput)
					readBuffer.append(StringUtil2.copyOf(getLineTerminator()));
				if (!TryReadLine())
					return ;
			}
			// Clearing the waiting flag ends the loop in WaitForResponse.
			setWaiting(false);
		}
		
		public override void onBytesSent(int count, byte[] data)
		{
			// After an interruption, sent bytes are no longer counted or reported.
			if (interrupting == null)
			{
				bytesSent += count;
				OnChunkReceived(0, bytesSent, data);
			}
		}
		
		public override void OnStatusMessage(int logLevel, string events)
		{
		}

		public virtual void OnStatus(int code, string message)
		{
		}
		
		public virtual void OnStarted(int direction)
		{
		}
		
		public virtual void ReportChunk(int what, long count, byte[] buf, int off, int len)
		{
			// Only the slice from off for len bytes is copied and passed on.
			OnChunkReceived(what, count, StringUtil2.copyRange(buf, off, len));
		}
		
		public virtual void OnChunkReceived(int action, System.Int64 count, byte[] data)
		{
		}
		
		public virtual void OnFinished(int direction)
		{
		}
		
		protected internal static byte[] spaceBytes = StringUtil2.toAsciiBytes(" ");
		protected internal static byte[] dashBytes = StringUtil2.toAsciiBytes("-");
	}
	
	/// <summary> Keeps the total size of a transfer and the percentage done.</summary>
	internal partial class ProgressTracker
	{
		internal long totalBytes;
		public void SetTotalBytes(long total)
		{
			totalBytes = total;
		}
		internal int UpdatePercent(long bytesTransferred)
		{
			if (totalBytes > 0 && bytesTransferred > 0)
			{
				// For example, a total of 200 with 50 transferred gives 25. If either value is not
				// positive, the last percentage is kept.
				progressPercent = (int)((System.Int64) (100 * bytesTransferred) / totalBytes);
			}
			return progressPercent;
		}
		/// <summary>
		/// Stays -1 until a percentage has been computed.
		/// </summary>
		private int progressPercent = - 1;
	}
}
