/*
 * Buffers bytes received from a socket in a circular array and hands them to the connection host
 * as lines, delimited records or fixed-size chunks. Sends go through an optional stream filter or
 * the WriteThrough path. Incoming bytes arrive through OnDataReceived or Write, which advance
 * writeEnd and call PumpReceive. Pump then cuts complete records starting at readStart and passes
 * each to DeliverData until nothing more is complete. Each read-mode setter takes the lock on
 * base.B and re-runs the pump when pumping is enabled, so bytes already buffered are split again
 * under the new rules. The base versions of IsReady, OnConnect, OnDetach, StartReceiving and
 * WriteThrough throw NotSupportedException.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Collections;

namespace SqlFunctions
{
	internal abstract class BufferedSocket : ChannelBase, IChannel
	{
		protected ConnectionHost host;
		protected Socket socket;
		protected Socket pendingSocket;
		protected bool operationReady;
		protected int sequenceNumber;
		/// <summary>
		/// Circular receive buffer. GetFreeSpace keeps one slot empty, so readStart == writeEnd
		/// means empty and 65536 bytes are usable at this size.
		/// </summary>
		protected byte[] receiveBuffer = new byte[65537];

		/// <summary>
		/// When set, reads copy into this array instead of allocating a new one, and the real
		/// length is stored in host.bfy.
		/// </summary>
		protected byte[] directBuffer;
		/// <summary>
		/// readStart marks the first unconsumed byte, readCursor how far the current scan has
		/// reached, and writeEnd where the next received byte goes. All three wrap modulo
		/// receiveBuffer.Length.
		/// </summary>
		protected int readStart;
		protected int readCursor;
		protected int writeEnd;
		/// <summary>
		/// State 1 is tested as connected. State 2 is set when a receive reports no bytes, and Pump
		/// then drains the buffer and closes.
		/// </summary>
		protected int state;
		protected bool dataAvailable;
		protected bool closing;
		protected Thread ioThread;
		protected CngException pendingError;
		protected bool autoClose;
		protected bool closePending;
		protected bool keepAlive;
		private int connectMode;
		private bool suspended;
		private bool passive;
		private bool lineMode;
		private int maxReadLength;
		private bool keepOpen;
		protected long bytesInWindow;
		protected long bytesReceived;
		private long rateLimit;
		private long measureStart;
		protected long windowStart;
		private bool pumping;
		private bool deferredClose;
		private bool throttled;
		protected bool bufferInUse;
		protected bool isDetached;
		protected StreamFilter filter;
		protected byte[] filterBuffer;
		private Hashtable filterContext;
		protected bool blockingMode = true;
		protected bool pumpEnabled = true;
		protected bool autoFlush = true;
		private int readChunkSize = 2048;
		/// <summary>
		/// Holds the terminator of the last delivered line, or -1. A 13 here lets Pump skip a
		/// following 10, so a CR LF pair yields a single line.
		/// </summary>
		private int lastLineTerminator = -1;
		private byte[] searchPattern = ChannelBase.N;

		public BufferedSocket(ConnectionHost connectionHost, Socket newSocket, object owner) : base(owner)
		{
			host = connectionHost;
			pendingSocket = newSocket;
		}

		public override void Dispose(bool disposing)
		{
			host = null;
			pendingSocket = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Tears down the current connection first, then stages the new socket. Sends fail with
		/// 1117 while socket stays null.
		/// </summary>
		public void SetSocket(object newSocket)
		{
			ChangeConnection(false, false);
			socket = null;
			pendingSocket = (Socket)newSocket;
		}

		public object GetSocket()
		{
			return socket;
		}

		public void SetPumpEnabled(bool enabled)
		{
			lock (base.B)
			{
				pumpEnabled = enabled;

				if (enabled)
					PumpReceive();
			}
		}

		public bool IsSuspended()
		{
			return suspended;
		}

		public void SetSuspended(bool value)
		{
			suspended = value;
		}

		public bool IsPassive()
		{
			return passive;
		}

		public void SetPassive(bool value)
		{
			passive = value;
		}

		public bool IsLineMode()
		{
			return lineMode;
		}

		public void SetLineMode(bool value)
		{
			lock (base.B)
			{
				lineMode = value;

				if (pumpEnabled)
					PumpReceive();
			}
		}

		public byte[] GetSearchPattern()
		{
			lock (base.B)
			{
				return searchPattern;
			}
		}

		public void SetSearchPattern(byte[] pattern)
		{
			lock (base.B)
			{
				searchPattern = pattern;

				if (pumpEnabled)
					PumpReceive();
			}
		}

		public int GetReadChunkSize()
		{
			lock (base.B)
			{
				return readChunkSize;
			}
		}

		public void SetReadChunkSize(int size)
		{
			lock (base.B)
			{
				// Growing unwraps the held bytes to the start of a size+1 array and keeps the scan
				// offset. E.g. length 65537, readStart 65000, writeEnd 200: held = 737, so
				// writeEnd becomes 737. Smaller sizes keep the current array.
				if (size >= receiveBuffer.Length)
				{
					int held = WrapIndex(writeEnd, -readStart);
					int cursor = WrapIndex(readCursor, -readStart);
					byte[] grown = new byte[size + 1];
					CopyFromBuffer(grown, held);
					receiveBuffer = grown;
					readStart = 0;
					readCursor = cursor;
					writeEnd = held;
				}

				readChunkSize = size;

				if (pumpEnabled)
					PumpReceive();
			}
		}

		public int GetMaxReadLength()
		{
			lock (base.B)
			{
				return maxReadLength;
			}
		}

		public void SetMaxReadLength(int length)
		{
			lock (base.B)
			{
				maxReadLength = length;

				if (pumpEnabled)
					PumpReceive();
			}
		}

		public bool IsAutoClose()
		{
			return autoClose;
		}

		public void SetAutoClose(bool value)
		{
			closePending = false;
			autoClose = value;
		}

		public bool IsKeepAlive()
		{
			return keepAlive;
		}

		public void SetKeepAlive(bool value)
		{
			keepAlive = value;
		}

		public int GetSequenceNumber()
		{
			return sequenceNumber;
		}

		public bool IsKeepOpen()
		{
			return keepOpen;
		}

		public void SetKeepOpen(bool value)
		{
			keepOpen = value;
		}

		public long GetRateLimit()
		{
			return rateLimit;
		}

		public void SetRateLimit(long limit)
		{
			rateLimit = limit;
		}

		public bool IsAutoFlush()
		{
			return autoFlush;
		}

		public void SetAutoFlush(bool value)
		{
			autoFlush = value;
		}

		/// <summary>
		/// Refreshes the saved context from a live filter. After detachment it returns the context
		/// captured when the filter was dropped.
		/// </summary>
		public Hashtable GetContext()
		{
			if (filter != null)
				filterContext = filter.FR();

			return filterContext;
		}

		public void PumpReceive()
		{
			Pump(true);
		}

		public void ChangeConnection(bool connect, bool blocking)
		{
			if (connect)
			{
				// connectMode 0 marks a blocking connect; OnClosed and HandleError also take extra
				// steps in that mode.
				connectMode = blocking ? 0 : 1;
				operationReady = false;

				try
				{
					OnConnect();

					if (connectMode == 0)
					{
						// A blocking connect polls the host until state becomes 1. A socket
						// cleared in the meantime is reported as a dropped connection.
						while (!IsConnectedState())
						{
							if (socket == null)
								throw new CngException(1120, "Connection dropped by remote host.");

							((JsonReaderBase)host).b();
						}
					}
				}
				catch (CngException x)
				{
					// Evaluated before DetachFilter, so the close notice is sent only when the
					// stream had already ended with unread data.
					bool abort = state == 2 && HasPendingData();
					DetachFilter();

					if (abort)
						NotifyClosed(pendingError);

					throw x;
				}
			}
			else
			{
				if (socket == null)
					return;

				DetachFilter();
				NotifyClosed(pendingError);
			}
		}

		public void Send(byte[] data)
		{
			SendChecked(data, 0, data.Length);
		}

		public void SendChecked(byte[] data, int offset, int count)
		{
			lock (base.B)
			{
				if (socket == null)
					throw new CngException(1117, "Action impossible while not connected.");
			}

			// Sends with the channel's blockingMode. SendRaw instead always passes blocking true
			// and skips the not-connected check.
			SendInternal(data, offset, count, 1, blockingMode);
		}

		public void SendRaw(byte[] data, int offset, int count, int flags)
		{
			SendInternal(data, offset, count, flags, true);
		}

		public void SendInternal(byte[] data, int offset, int count, int flags, bool blocking)
		{
			lock (base.B)
			{
				// A non-blocking send needs operationReady. Each send clears the flag, so a second
				// non-blocking send fails with 135 until the flag is set again.
				if (!operationReady && !blocking)
				{
					OnWouldBlock();
					throw new CngException(135, "Operation would block.");
				}

				operationReady = false;
			}

			// Outgoing bytes are reported with 0; the receive paths report with 1.
			host.L(0, data, offset, count);

			if (filter != null)
				filter.Jy(data, offset, count, flags);
			else
				WriteThrough(data, offset, count, flags, blocking);
		}

		/// <summary>
		/// Copies count bytes starting at readStart into target, splitting a wrapped span. E.g.
		/// length 10, readStart 8, count 5 copies 2 bytes from the end, then 3 from index 0.
		/// </summary>
		protected void CopyFromBuffer(byte[] target, int count)
		{
			if (writeEnd > readStart)
			{
				Array.Copy(receiveBuffer, readStart, target, 0, count);
			}
			else if (readStart + count <= receiveBuffer.Length)
			{
				Array.Copy(receiveBuffer, readStart, target, 0, count);
			}
			else
			{
				Array.Copy(receiveBuffer, readStart, target, 0, receiveBuffer.Length - readStart);
				int rest = count - (receiveBuffer.Length - readStart);
				Array.Copy(receiveBuffer, 0, target, receiveBuffer.Length - readStart, rest);
			}
		}

		/// <summary>
		/// Returns the bytes before a pattern match and moves readCursor past it. Without a match
		/// it returns a limit-sized chunk once the scan reaches the limit (found stays false), or
		/// null while more data is needed.
		/// </summary>
		protected byte[] ReadPattern(byte[] pattern, ref bool found)
		{
			int index = readCursor;
			int step = 0;
			int length = pattern.Length;
			byte[] result = null;
			int limit = GetReadChunkSize();

			if (GetMaxReadLength() > 0)
				limit = Math.Min(GetMaxReadLength(), limit);

			while ((index = FindReadIndex(readCursor, step, length)) != -1)
			{
				readCursor = index;

				// The limit is measured from readStart, so a record longer than the limit is
				// delivered in limit-sized pieces.
				if (limit > 0 && WrapIndex(readCursor, -readStart) == limit)
				{
					if (directBuffer != null)
					{
						result = directBuffer;
						host.bfy = limit;
					}
					else
					{
						result = new byte[limit];
					}

					CopyFromBuffer(result, limit);
					break;
				}

				int position = readCursor;
				int matched;

				for (matched = 0; matched < length && receiveBuffer[position] == pattern[matched]; position = WrapIndex(position, 1), matched++)
					;

				if (matched == length)
				{
					// position is one past the match, so subtracting the pattern length drops the
					// delimiter. E.g. a 2-byte pattern at offset 3 gives position 5 and count 3,
					// while readCursor = position still consumes the delimiter.
					int count = WrapIndex(position, -readStart) - length;

					if (directBuffer != null)
					{
						result = directBuffer;
						host.bfy = count;
					}
					else
					{
						result = new byte[count];
					}

					CopyFromBuffer(result, count);
					readCursor = position;
					found = true;
					break;
				}

				// The first pass tests readCursor itself; later passes advance one byte.
				step = 1;
			}

			return result;
		}

		/// <summary>
		/// Returns -1 when fewer than needed bytes lie between the index and writeEnd, so a
		/// comparison never runs past the received data.
		/// </summary>
		protected int FindReadIndex(int start, int offset, int needed)
		{
			int index = WrapIndex(start, offset);

			if (WrapIndex(writeEnd, -index) < needed)
				return -1;

			return index;
		}

		/// <summary>
		/// Adds or subtracts the length only once, so offsets must stay within one buffer length.
		/// E.g. length 10, start 8, offset 4 gives 2.
		/// </summary>
		protected int WrapIndex(int start, int offset)
		{
			int index = start + offset;

			if (index < 0)
				index += receiveBuffer.Length;
			else if (index >= receiveBuffer.Length)
				index -= receiveBuffer.Length;

			return index;
		}

		/// <summary>
		/// Returns the bytes before the first CR or LF, without the terminator, or null when no
		/// terminator is buffered.
		/// </summary>
		protected byte[] ReadLine()
		{
			int index = readCursor;
			int step = 0;
			byte[] line = null;

			for (; (index = FindReadIndex(readCursor, step, 1)) != -1; step = 1)
			{
				readCursor = index;
				int ch = receiveBuffer[readCursor];

				if (ch == 10 || ch == 13)
				{
					readCursor = WrapIndex(readCursor, 1);
					// readCursor is already past the terminator, hence the -1.
					int length = WrapIndex(readCursor, -readStart) - 1;

					if (directBuffer != null)
					{
						line = directBuffer;
						host.bfy = length;
					}
					else
					{
						line = new byte[length];
					}

					CopyFromBuffer(line, length);
					lastLineTerminator = ch;
					break;
				}
			}

			return line;
		}

		/// <summary>
		/// Returns a full limit-sized chunk when that many bytes are buffered. Otherwise it returns
		/// everything buffered, but only when no search pattern is set; with a pattern, partial
		/// data waits for its delimiter.
		/// </summary>
		protected byte[] ReadAvailable()
		{
			int limit = GetReadChunkSize();

			if (GetMaxReadLength() > 0)
				limit = Math.Min(GetMaxReadLength(), limit);

			if (WrapIndex(writeEnd, -readStart) >= limit)
			{
				byte[] chunk;

				if (directBuffer != null)
				{
					chunk = directBuffer;
					host.bfy = limit;
				}
				else
				{
					chunk = new byte[limit];
				}

				CopyFromBuffer(chunk, limit);
				readCursor = WrapIndex(readStart, limit);
				return chunk;
			}

			if (searchPattern.Length == 0)
			{
				int count = WrapIndex(writeEnd, -readStart);
				byte[] rest;

				if (directBuffer != null)
				{
					rest = directBuffer;
					host.bfy = count;
				}
				else
				{
					rest = new byte[count];
				}

				CopyFromBuffer(rest, count);
				readCursor = writeEnd;
				return rest;
			}

			return null;
		}

		/// <summary>
		/// Counts only contiguous space after writeEnd. E.g. length 10: with readStart 0 and
		/// writeEnd 4, there are 6 slots to the end minus the reserved one, giving 5; with
		/// readStart 7 and writeEnd 2, it gives 4.
		/// </summary>
		protected int GetFreeSpace()
		{
			int free;

			if (writeEnd >= readStart)
			{
				free = receiveBuffer.Length - writeEnd;

				if (readStart == 0)
					free--;
			}
			else
			{
				free = readStart - writeEnd - 1;
			}

			return free;
		}

		protected bool HasPendingData()
		{
			return readStart != writeEnd;
		}

		protected bool IsConnectedState()
		{
			lock (base.B)
				return state == 1;
		}

		protected void DetachFilter()
		{
			lock (base.B)
			{
				if (filter != null)
				{
					if (state != 0 && state != 2)
						filter.FJ();

					filterContext = filter.FR();
					filter = null;
					filterBuffer = null;
					isDetached = bufferInUse = false;
				}

				// OnDetach runs even when no filter was attached.
				OnDetach();
			}
		}

		protected void OnClosed()
		{
			if (connectMode == 0)
				ArrayUtility.n(base.B);

			host.k(0);
			SetError(null);

			if (socket != null)
				ReleaseSocket();
		}

		protected void HandleError(CngException error)
		{
			// Only the first error of a blocking connection is kept on host.coo.
			if (connectMode == 0 && host.coo == null)
				host.coo = error;

			SetError(error);
			ArrayUtility.n(base.B);
		}

		protected void ThrottleWait()
		{
			long rate = MeasureRate();

			// A negative rate means no limit is set, so there is nothing to wait for.
			if (rate < 0)
				return;

			while (rate > rateLimit)
			{
				((JsonReaderBase)host).b();
				rate = MeasureRate();
			}
		}

		protected void OnDataReceived(int count)
		{
			try
			{
				if (count > 0)
				{
					bytesReceived += count;

					if (filter != null)
					{
						// bufferInUse means the bytes landed directly in receiveBuffer at
						// readStart rather than in filterBuffer.
						if (bufferInUse)
						{
							filter.yK(receiveBuffer, readStart, count);
							bufferInUse = false;
						}
						else
						{
							filter.yK(filterBuffer, 0, count);
						}

						// Filtered input is not appended here, so writeEnd does not move for it.
						count = 0;
					}

					// Set by Abort or ReleaseFilter. The last filterBuffer contents move into the
					// ring and the filter state is cleared.
					if (isDetached)
					{
						if (filterBuffer != null)
							Array.Copy(filterBuffer, 0, receiveBuffer, writeEnd, count);
						else
							count = 0;

						isDetached = false;
						filterContext = null;
						filter = null;
						filterBuffer = null;
					}

					if (filter == null)
						host.L(1, receiveBuffer, writeEnd, count);

					writeEnd = WrapIndex(writeEnd, count);
					dataAvailable = true;
				}
				else if (state != 0)
				{
					// A count of zero or less ends the stream. Pump then drains what remains and
					// notifies the host.
					state = 2;
				}

				PumpReceive();
			}
			catch (Exception x)
			{
				ReportError(x as CngException ?? new CngException(x));
			}
		}

		private void Pump(bool checkClosed)
		{
			if (checkClosed && state == 0)
				return;

			// Pump never re-enters itself, and it runs only on host.axz when that thread is set.
			// Otherwise it calls ArrayUtility.n on the lock object and returns.
			if (pumping || host.axz != null && Thread.CurrentThread != host.axz)
			{
				ArrayUtility.n(base.B);
				return;
			}

			pumping = true;

			try
			{
				object current = socket;

				// The loop stops once a delivery callback changes socket, for example through
				// SetSocket.
				while (current == socket)
				{
					// A pending terminator is resolved first. With no data yet the loop stops, so
					// an LF that arrives in the next receive is still skipped.
					if (lastLineTerminator != -1)
					{
						if (!HasPendingData())
							break;

						if (lastLineTerminator == 13 && receiveBuffer[readCursor] == 10)
							readStart = readCursor = FindReadIndex(readCursor, 1, 0);

						lastLineTerminator = -1;
					}

					if (!pumpEnabled)
						break;

					byte[] data;

					// Line mode is tried first, then the search pattern, then ReadAvailable. Each
					// delivery sets readStart to readCursor to consume the bytes, then restarts
					// the loop.
					if (HasPendingData())
					{
						if (IsLineMode())
						{
							data = ReadLine();

							if (data != null)
							{
								readStart = readCursor;
								host.k(data == directBuffer ? host.bfy : data.Length);
								DeliverData(data, true);
								continue;
							}
						}

						if (searchPattern.Length != 0)
						{
							bool found = false;
							data = ReadPattern(searchPattern, ref found);

							if (data != null)
							{
								readStart = readCursor;
								host.k(data == directBuffer ? host.bfy : data.Length);
								DeliverData(data, found);
								continue;
							}
						}

						data = ReadAvailable();

						if (data != null)
						{
							readStart = readCursor;
							host.k(data == directBuffer ? host.bfy : data.Length);
							DeliverData(data, false);
							continue;
						}
					}

					// Pump is reached only through PumpReceive, so checkClosed is true. When
					// nothing is complete on an ended stream, the leftover partial bytes are
					// discarded.
					if (!checkClosed || state != 2)
						break;

					readStart = readCursor = writeEnd;
					break;
				}
			}
			finally
			{
				pumping = false;

				// An auto-close requested while data was pending takes effect once the buffer
				// drains.
				if (autoClose && closePending && !HasPendingData())
				{
					closePending = false;
					ChangeConnection(false, false);
				}
			}

			if (checkClosed && state == 2 && !HasPendingData())
			{
				DetachFilter();
				NotifyClosed(pendingError);
				pendingError = null;
			}

			// A channel that is still connected asks for more data after each pump.
			if (checkClosed && state == 1)
				StartReceiving();
		}

		/// <summary>
		/// Restarts the window after more than 60000 clock units and computes bytes per 1000 units.
		/// E.g. 5000 bytes over 2000 units gives 2500. Returns -1 without a limit and 0 when no
		/// time has elapsed.
		/// </summary>
		private long MeasureRate()
		{
			long now;
			long rate;

			lock (base.B)
			{
				now = ArrayHelper.b();

				if (now - windowStart > 60000)
				{
					measureStart = now;
					windowStart = now;
					bytesInWindow = 0;
				}

				if (rateLimit <= 0)
				{
					rate = -1;
				}
				else if (now - measureStart <= 0)
				{
					rate = 0;
				}
				else
				{
					if (bytesInWindow < 0)
						bytesInWindow = 0;

					rate = (long)(bytesInWindow / ((now - measureStart) / 1000d));
				}
			}

			return rate;
		}

		protected virtual bool IsReady()
		{
			throw new NotSupportedException();
		}

		protected virtual void OnConnect()
		{
			throw new NotSupportedException();
		}

		protected virtual void OnDetach()
		{
			throw new NotSupportedException();
		}

		public virtual void StartReceiving()
		{
			throw new NotSupportedException();
		}

		public virtual void WriteThrough(byte[] data, int offset, int count, int flags, bool blocking)
		{
			throw new NotSupportedException();
		}

		public virtual void SetError(CngException error)
		{
			host.mK(error);
		}

		public virtual void NotifyClosed(CngException error)
		{
			if (host != null)
				host.mP(error);
		}

		public virtual void DeliverData(byte[] data, bool complete)
		{
			host.T(data, complete);
		}

		public virtual void ReportError(CngException error)
		{
			host.mc(error);
		}

		public virtual void ReleaseSocket()
		{
			host.Go();
		}

		public virtual void OnWouldBlock()
		{
			host.Gl();
		}

		public virtual void SendWithCode(int code, byte[] data)
		{
			host.hN(code, data);
		}

		/// <summary>
		/// Stores only the contiguous free space and returns the count taken, so the caller must
		/// resend the rest. E.g. 25 bytes offered with 10 free stores 10 and returns 10.
		/// </summary>
		public int Write(byte[] data, int offset, int count)
		{
			int written = Math.Min(count, GetFreeSpace());
			Array.Copy(data, offset, receiveBuffer, writeEnd, written);
			host.L(1, data, offset, written);
			writeEnd = WrapIndex(writeEnd, written);
			PumpReceive();
			return written;
		}

		/// <summary>
		/// Records sequence after writing, so SendSequenced reuses it as the code passed to
		/// host.hN.
		/// </summary>
		public void SendWithCount(byte[] data, int offset, int count, int flags, int sequence)
		{
			WriteThrough(data, offset, count, flags, true);
			sequenceNumber = sequence;
		}

		public void SendSequenced(byte[] data)
		{
			SendWithCode(sequenceNumber, data);
		}

		public void OnFilterError(CngException error)
		{
		}

		public void OnFilterClosed()
		{
		}

		/// <summary>
		/// Marks the filter as detached, so the next OnDataReceived moves filterBuffer into the
		/// ring. With close and deferredClose both set, state 2 makes Pump close once the buffer is
		/// drained.
		/// </summary>
		public void Abort(bool close)
		{
			lock (base.B)
			{
				isDetached = true;
				bufferInUse = false;

				if (filter != null)
				{
					filterContext = filter.FR();
					filter = null;
				}

				ArrayUtility.n(base.B);
			}

			if (close && deferredClose)
				state = 2;
		}

		public void Poll()
		{
			((JsonReaderBase)host).b();
		}

		public StreamFilter GetFilter()
		{
			return filter;
		}

		public void SetDeferredClose(bool value)
		{
			deferredClose = value;
		}

		public bool IsDeferredClose()
		{
			return deferredClose;
		}

		public void SetThrottled(bool value)
		{
			throttled = value;
		}

		public bool IsThrottled()
		{
			return throttled;
		}

		/// <summary>
		/// bufferInUse is true only before any data has arrived, which tells OnDataReceived to feed
		/// the filter from receiveBuffer. If data has already arrived, receiving restarts with
		/// pumping cleared.
		/// </summary>
		public void AttachFilter(StreamFilter newFilter)
		{
			socket.Blocking = true;
			filterBuffer = new byte[20480];
			bufferInUse = dataAvailable == false;
			isDetached = false;
			filter = newFilter;
			filter.KD(this);
			
			if (dataAvailable == true)
			{
				pumping = false;
				StartReceiving();
			}
		}

		public void ReleaseFilter()
		{
			lock (base.B)
			{
				if (filter != null)
				{
					// When throttled, the filter is asked to finish and the host is polled until
					// something else clears filter.
					if (throttled)
					{
						filter.FJ();
					}
					else
					{
						filterContext = filter.FR();
						filter = null;
						isDetached = true;
						bufferInUse = false;
					}
				}

				while (filter != null)
					((JsonReaderBase)host).b();
			}

			// Restores the blocking mode that AttachFilter overrode.
			if (socket != null)
				socket.Blocking = blockingMode;
		}

		public bool HasDataAvailable()
		{
			return dataAvailable;
		}

		public void SetDataAvailable(bool value)
		{
			dataAvailable = value;
		}
	}
}
