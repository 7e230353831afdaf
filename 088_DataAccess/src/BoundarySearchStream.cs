/*
 * Wraps a source stream in a 20000-byte buffer and splits its bytes at a given boundary byte
 * sequence. Reads return data up to the next boundary, then -2 once as the boundary bytes are
 * skipped, then -1 at the end of the source. LocateBoundary rescans after every refill or boundary
 * change, keeping _BoundaryAt and _Limit in step with _Offset and _BufSize. Source errors are
 * stored and thrown on the next read.
 */
using System;
using System.IO;
#nullable disable
namespace DataAccess
{

	/// <summary>
	/// Buffered boundary search input stream
	/// </summary>
	internal sealed class BoundarySearchStream : DataStream
	{
		/// <summary>
		/// Creates a new buffered input stream that searches for a boundary
		/// in the source data stream.
		/// </summary>
		internal BoundarySearchStream(DataStream d, byte[] b)
		{
			dataSrc = d;
			_Boundary = b;
		}

		/// <summary>
		/// Locates the boundary we are filtering for.
		/// </summary>
		private void LocateBoundary()
		{
			// Past _Limit there is no room left for a whole boundary. With 20000 bytes buffered
			// and a 10-byte boundary, _Limit is 19991, so reading stops there and the buffer is
			// refilled before a possibly split boundary is passed.
			_Limit = _BufSize - _Boundary.Length + 1;
			int boundaryPos = _Offset;

			while (true)
			{
				boundaryPos = ByteBuilder.x(_Buffer, _Boundary, boundaryPos, _BufSize);

				// In strict mode a match counts only if the next byte is '-', CR, LF, space or
				// tab, or if the match ends the buffered data.
				if (!_FilterMIME || -1 == boundaryPos || _BufSize <= boundaryPos + _Boundary.Length)
					break;

				byte trailingChar = _Buffer[boundaryPos + _Boundary.Length];

				if (trailingChar == '-' || trailingChar == 0xD || trailingChar == 0xA || trailingChar == 0x20 || trailingChar == 0x9)
					break;

				// A rejected match is skipped whole and the search resumes after it.
				boundaryPos += _Boundary.Length;
			}

			// No match becomes _BufSize + 1, which the read offset never reaches within the
			// current data.
			_BoundaryAt = (-1 == boundaryPos) ? (_BufSize + 1) : boundaryPos;
		}

		/// <summary>
		/// Enable MIME filtering
		/// </summary>
		public void SetStrictBoundary(bool b)
			{ _FilterMIME = b; }

		/// <summary>
		/// Sets the current boundary. Buffer is automatically re-scanned
		/// for a boundary.
		/// </summary>
		public void SetBoundary(byte[] c)
		{
			_HitBoundary = false;
			_Boundary = c;

			// Refilling first when fewer bytes than the boundary's length remain unread gives the
			// search room to match.
			if (_Offset + c.Length > _BufSize)
				Cycle();

			LocateBoundary();
		}

		/// <summary>
		/// Cycles the stream.
		/// </summary>
		private void Cycle()
		{
			int remain = _BufSize - _Offset;
			ArrayUtil.C(_Buffer, _Offset, _Buffer, 0, remain);
			_Limit -= _Offset;
			_Offset = 0;

			try
			{
				int bytes = dataSrc.ReadRange(_Buffer, remain, _BufLimit - remain);

				// A -1 from the source marks its end; later reads drain the buffer without
				// boundary checks.
				if (!(_StreamOpen = !(-1 == bytes)))
					bytes = 0;
				_BufSize = remain + bytes;
				_RunAfter += bytes;
			}
			catch (System.IO.IOException e)
			{
				// The error is deferred and thrown by the next ReadByte or ReadRange.
				pendingError = e;
			}
		}

		/// <summary>
		/// Increases the buffer size and refills the buffer.
		/// </summary>
		private void Grow(int n)
		{
			int remain = _BufSize - _Offset;
			byte[] obuf = _Buffer;
			// The new buffer is sized to hold the requested count plus one boundary, and _BufLimit
			// follows it.
			_Buffer = new byte[_BufLimit = n];
			ArrayUtil.C(obuf, _Offset, _Buffer, 0, remain);
			_Offset = 0;

			try
			{
				int bytes = dataSrc.ReadRange(_Buffer, remain, n - remain);

				if (!(_StreamOpen = !(-1 == bytes)))
					bytes = 0;
				_BufSize = remain + bytes;
				_RunAfter += bytes;
			}
			catch (System.IO.IOException e)
			{
				pendingError = e;
			}
		}

		/// <summary>
		/// Returns the next sequential byte. Method can return -2
		/// to designate a hit on the specified matching boundary.
		/// </summary>
		public override int ReadByte()
		{
			if (pendingError != null) throw pendingError;

			if (!_StreamOpen)
			{
				if (_Offset >= _BufSize)
					return -1;
				else
					return _Buffer[_Offset++];
			}

			if (_Offset == _BoundaryAt)
			{
				// The boundary bytes are consumed without being returned, and -2 reports the hit.
				_Offset += _Boundary.Length;
				LocateBoundary();
				_HitBoundary = true;
				return -2;
			}
			
			if (_Offset == _Limit)
			{
				Cycle();
				LocateBoundary();
				return ReadByte();
			}

			return _Buffer[_Offset++];
		}

		/// <summary>
		/// Reads a stream of data into the specified buffer.
		/// </summary>
		public override int Read(byte[] buf, int offset, int count) { return ReadRange(buf, offset, count); }

		public override int ReadRange(byte[] buf, int offset, int count)
		{
			if (pendingError != null) throw pendingError;

			if (!_StreamOpen)
			{
				int amt = (count < (_BufSize - _Offset)) ? count : (_BufSize - _Offset);

				if (0 == amt)
					return -1;

				ArrayUtil.C(_Buffer, _Offset, buf, offset, amt);
				_Offset += amt;
				return amt;
			}

			if (_Offset == _BoundaryAt)
			{
				_Offset += _Boundary.Length;
				LocateBoundary();
				_HitBoundary = true;
				return -2;
			}

			// A boundary inside the requested span cuts the read short, so the caller gets only
			// the bytes before it.
			if ((_Offset + count >= _BoundaryAt) && (_BoundaryAt < _BufSize))
			{
				int amt = _BoundaryAt - _Offset;
				ArrayUtil.C(_Buffer, _Offset, buf, offset, amt);
				_Offset = _BoundaryAt;
				return amt;
			}

			// Grow is called when the request plus one boundary does not fit in the buffered data.
			if (_Offset + count + _Boundary.Length > _BufSize)
			{
				Grow(count+_Boundary.Length);
				LocateBoundary();
				return ReadRange(buf, offset, count);
			}

			if (_Offset + count > _Limit)
			{
				Cycle();
				LocateBoundary();
				return ReadRange(buf, offset, count);
			}

			ArrayUtil.C(_Buffer, _Offset, buf, offset, count);
			_Offset += count;
			return count;
		}

		public string ReadAllText(TextDecoder d)
		{
			byte[] buf = new byte[20000];
			ByteBuilder accrue = new ByteBuilder();
			try
			{
				int n;
				// The loop ends on -1 (end of source) or -2 (boundary), so only the text before
				// the next boundary is decoded.
				while ((n = Read(buf)) >= 0)
					accrue.S(buf, 0, n);

				return d.i(accrue.g());
			}
			catch (System.IO.IOException e)
			{
				throw new EdiException(e);
			}
		}

		public byte[] ReadAllBytes()
		{
			byte[] buf = new byte[20000];
			ByteBuilder accrue = new ByteBuilder();
			try
			{
				int n;
				while ((n = Read(buf)) >= 0)
					accrue.S(buf, 0, n);

				return accrue.g();
			}
			catch (System.IO.IOException e)
			{
				throw new EdiException(e);
			}
		}

		internal long GetPosition()
		{
			// This is the bytes taken from the source minus those still unread. With 20000 bytes
			// pulled and _Offset 150 in a full buffer, the position is 150.
			return _RunAfter - (_BufSize - _Offset);
		}

		internal long GetTotalRead()
		{
			return _RunAfter;
		}

		internal bool ReadUntilBoundary()
		{
			byte[] buf = new byte[20000];
			int rVal;
			try
			{
				int n;
				do
				{
					n = Read(buf);
					rVal = n;
				}
				while (n >= 0);
			}
			catch (System.IO.IOException)
			{
				throw new EdiException(305, "Could not read file.");
			}

			// True only when reading stopped at a boundary rather than at the end of the source.
			return -2 == rVal;
		}

		private DataStream dataSrc;

		public override void Close()
		{
			dataSrc.Close();
		}

		private byte[] _Boundary;

		private byte[] _Buffer = new byte[20000];

		private int _BufLimit = 20000;

		private int _RunAfter;

		private int _Offset, _BufSize;

		/// <summary>
		/// Starts past the initial buffer's capacity, so no boundary is seen before the first
		/// LocateBoundary.
		/// </summary>
		private int _BoundaryAt = 20001;

		private int _Limit;

		internal System.IO.IOException pendingError;

		private bool _HitBoundary;

		private bool _StreamOpen = true;

		private bool _FilterMIME;
	}
}
